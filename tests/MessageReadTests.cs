/*
 * Tests how EsedbMailboxLoader reads messages from in-memory DataSets built through TestDb. Legacy
 * and Modern lay out the 2003-2010 and 2013-2019 tables, Row fills them from name/value pairs, and
 * U, Ft, Records and Lzfu encode the column values. Each test opens a loader over its DataSet and
 * runs PopulateMessageFromDatabase (through Populate), ImportMessage or SaveMimeFile on a
 * MailBoxMessageHeader. It then asserts the header fields, bodies and attachment files that come
 * back. xunit makes a new instance for each test and disposes it afterwards, so the dump paths
 * registered by Populate are deleted after every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using a;
using vsplclsapi;
using Xunit;
using static a.ConversionHelpers;

namespace Esedb.Mailbox.Tests
{
    /// <summary>
    /// Issue 11: read a message (PopulateMessageFromDatabase for 2003/2007 and 2010, ImportMessage
    /// for 2013-2019), save its attachments into TempDirectory, and save it as .eml (SaveMimeFile).
    /// </summary>
    public class MessageReadTests : IDisposable
    {
        /// <summary>
        /// Fixed UTC instants 90 minutes apart. Ft stores them as FILETIMEs, and the tests compare
        /// them either as local-time strings (legacy tables) or through plain DateTime.ToString()
        /// (2013-2019 property bytes).
        /// </summary>
        private static readonly DateTime Start = new DateTime(2021, 3, 4, 9, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime End = new DateTime(2021, 3, 4, 10, 30, 0, DateTimeKind.Utc);
        /// <summary>
        /// Full paths of the dump files Populate expects the loader to write; filled per test
        /// instance and emptied only by deletion in Dispose.
        /// </summary>
        private readonly List<string> dumps = new List<string>();

        // ExportTableToFile (six arguments) writes abh()+po()+xc()+table+xl()+id+abi(), a path
        // relative to the current directory (under xunit.console the test assembly's folder,
        // tests/bin/Release/net48), beside the folder abh()+po() it creates; both are removed here.
        public void Dispose()
        {
            // File.Delete does not throw for a path that does not exist, so a dump the loader
            // never wrote is harmless here.
            dumps.ForEach(File.Delete);
            string folder = Path.GetFullPath(abh() + po());
            // The folder is removed only when empty, which keeps any other entries and avoids the
            // exception a non-recursive Directory.Delete raises on a non-empty folder.
            if (Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
            {
                Directory.Delete(folder);
            }
        }

        [Fact]
        public void PopulateMessageFromDatabase_ReadsMimeRecipientsHtmlBodyAndDumpsTheRecord()
        {
            // The To header carries a quoted display name and a bare address, and there is no Bcc
            // header, which the assertions below rely on.
            string mime = "From: carol@z.org\r\nTo: \"Ann Lee\" <ann@x.org>, bob@y.org\r\nCc: dan@w.org\r\nSubject: Hello\r\n\r\nHi Ann";
            DataTable table = Legacy(out DataSet ds);
            // The row's key column holds TestDb.Hex of the same text the header carries as
            // message_header_id; that is how the loader is expected to find the row.
            Row(table, tv(), TestDb.Hex("4D534731"), kb(), mime, kq(), U("<p>Hello Ann</p>"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // message_bcc is preset so the test can show that a MIME message without Bcc leaves it
            // untouched.
            var header = new MailBoxMessageHeader { message_header_id = "4D534731", message_type = ju(), message_bcc = "kept" };

            string dump = Populate(loader, header);

            // The two To addresses come back joined by a bare comma, with no space, and the quoted
            // display name is kept.
            Assert.Equal("\"Ann Lee\" <ann@x.org>,bob@y.org", header.message_to);
            Assert.Equal("dan@w.org", header.message_cc);
            Assert.Equal("kept", header.message_bcc);
            // The stored MIME text is expected to be written verbatim to the file named by
            // message_emlPath.
            Assert.Equal(mime, File.ReadAllText(header.message_emlPath));
            Assert.Equal("Hello", header.messageInfo.MimeMessage.MainEntity.Subject);
            Assert.Equal("<p>Hello Ann</p>", header.messageInfo.html_body);
            // One line per column, "{0}{1}" = name and value; binary columns as their UTF-8 text.
            string nl = Environment.NewLine;
            // Columns appear in the order Row added them, each line ending with
            // Environment.NewLine, including the last.
            Assert.Equal(tv() + "MSG1" + nl + kb() + mime + nl + kq() + "<p>Hello Ann</p>" + nl, File.ReadAllText(dump));
        }

        [Fact]
        public void PopulateMessageFromDatabase_SavesEachAttachmentIntoTempDirectory()
        {
            // A 4096-byte page size; the row content is the same as in the 8192-byte tests.
            DataTable table = Legacy(out DataSet ds, 4096);
            // Tokens are cut to their first 16 characters; shorter ones are dropped.
            Row(table, tv(), TestDb.Hex("4D534732"), ks(), "see files", kt(), "4154544130303031,4154544130303032FF,41");
            // Attachments sit in the same table as the message, keyed by their own ids. Of the
            // three tokens listed above, the 16-character one is kept, the 18-character one is cut
            // back to "4154544130303032", and the 2-character one is dropped. That leaves exactly
            // the two ids asserted below.
            Row(table, tv(), TestDb.Hex("4154544130303031"), mp(), "report.txt", tp(), U("quarterly figures"));
            Row(table, tv(), TestDb.Hex("4154544130303032"), mp(), "photo.png", tp(), new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            EsedbMailboxLoader loader = TestDb.Open(ds);
            var header = new MailBoxMessageHeader { message_header_id = "4D534732", message_type = ju() };

            Populate(loader, header);

            List<clsAttachment> files = header.messageInfo.message_attachments;
            // Attachments are expected in the order the message listed them.
            Assert.Equal(new[] { "4154544130303031", "4154544130303032" }, files.Select(f => f.attachment_id));
            Assert.Equal(new[] { "report.txt", "photo.png" }, files.Select(f => f.attachment_filename));
            // The saved path is TempDirectory joined with the stored file name, with no id prefix
            // when the name is unique.
            Assert.Equal(Path.Combine(loader.TempDirectory, "report.txt"), files[0].attachment_filepath);
            Assert.Equal("quarterly figures", File.ReadAllText(files[0].attachment_filepath));
            // Binary content must be written byte for byte, not through a text encoding.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(files[1].attachment_filepath));
        }

        [Fact]
        public void PopulateMessageFromDatabase_BodyIsHtmlElseRtfElseTextElseShortBody()
        {
            DataTable table = Legacy(out DataSet ds);
            // B1 has both a compressed-RTF column and a text column, B2 only text, and B3 no body
            // column at all.
            Row(table, tv(), TestDb.Hex("B1"), kr(), Lzfu(" Hello Ann}"), ks(), "plain");
            Row(table, tv(), TestDb.Hex("B2"), ks(), "plain words");
            // With no body column, the header's short_body is expected to become txt_body.
            Row(table, tv(), TestDb.Hex("B3"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            var rtf = new MailBoxMessageHeader { message_header_id = "B1", message_type = ju() };
            var text = new MailBoxMessageHeader { message_header_id = "B2", message_type = ju() };
            var none = new MailBoxMessageHeader { message_header_id = "B3", message_type = ju(), short_body = "short one" };

            // All three headers go through one loader, so each read must find its own row by id.
            Array.ForEach(new[] { rtf, text, none }, h => Populate(loader, h));

            // The reference copies "{\rtf1\ansi" out of the preset dictionary.
            Assert.Equal(@"{\rtf1\ansi Hello Ann}", rtf.messageInfo.rtf_body);
            // B1 keeps its text body as well, so an RTF body does not clear txt_body.
            Assert.Equal("plain", rtf.messageInfo.txt_body);
            Assert.Equal("plain words", text.messageInfo.txt_body);
            Assert.Equal("short one", none.messageInfo.txt_body);
        }

        [Fact]
        public void PopulateMessageFromDatabase_RecipientsComeFromTheFirstRecipientColumnWithMatches()
        {
            // The address pattern is the key abr() itself, so the matches are its spellings.
            DataTable table = Legacy(out DataSet ds);
            // C1 has both kc() and km(). The first column with matches wins, and the expected
            // message_to holds two of the three spellings joined by ge().
            Row(table, tv(), TestDb.Hex("C1"), kc(), U("ABR" + kd() + "abr" + ke() + "ABR"), km(), U("Abr"));
            // C2 has no kc() column, so km() is the first recipient column with a match.
            Row(table, tv(), TestDb.Hex("C2"), km(), U("Abr"), kn(), U("aBr"));
            // C3's kc() and km() hold only "none", which has no match, so the search falls through
            // to kn().
            Row(table, tv(), TestDb.Hex("C3"), kc(), U("none"), km(), U("none"), kn(), U("aBr"));
            // C4 has no recipient columns, so the preset message_to "kept" must survive.
            Row(table, tv(), TestDb.Hex("C4"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            string[] ids = { "C1", "C2", "C3", "C4" };
            var headers = ids.Select(id => new MailBoxMessageHeader { message_header_id = id, message_type = ju(), message_to = "kept" }).ToList();

            headers.ForEach(h => Populate(loader, h));

            Assert.Equal(new[] { "ABR" + ge() + "abr", "Abr", "aBr", "kept" }, headers.Select(h => h.message_to));
            // No MIME column is present, so no .eml is written and message_emlPath stays null.
            Assert.Null(headers[0].message_emlPath);
        }

        [Fact]
        public void PopulateMessageFromDatabase_2010LayoutFindsTheTableByItsId()
        {
            // With a table named xp() ListTables sets LogDirectory = abo(), and the message table
            // is then found by the id ListTables made of its name: "0A" + "00000000000001".
            DataTable table = Legacy(out DataSet ds, 16384, pm() + xl() + "-0A-00000000000001");
            // Adds the table named xp() that makes ListTables switch to the 2010 layout described
            // above.
            TestDb.Table(ds, xp(), xj());
            Row(table, tv(), TestDb.Hex("D1"), ks(), "from 2010", kt(), "4154544130303031");
            Row(table, tv(), TestDb.Hex("4154544130303031"), mp(), "a.txt", tp(), U("2010 data"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            var header = new MailBoxMessageHeader { message_header_id = "D1", message_type = ju() };

            // The folder names the table by its id, while the dump path uses the real table name,
            // because the dump is named after the table actually read.
            Populate(loader, header, "0A00000000000001", pm() + xl() + "-0A-00000000000001");

            // Checks the LogDirectory value ListTables sets when it sees the 2010 layout.
            Assert.Equal(abo(), loader.LogDirectory);
            Assert.Equal("from 2010", header.messageInfo.txt_body);
            Assert.Equal("2010 data", File.ReadAllText(header.messageInfo.message_attachments[0].attachment_filepath));
        }

        [Fact]
        public void PopulateMessageFromDatabase_FillsAppointmentTaskAndContactFieldsByType()
        {
            DataTable table = Legacy(out DataSet ds);
            // FILETIME values are stored as longs, which Row turns into 64-bit columns; the test
            // expects them shown as local-time strings.
            Row(table, tv(), TestDb.Hex("E1"), la(), "W. Europe", lg(), "Room 7", lj(), "busy", lm(), Ft(Start), ly(), Ft(End));
            // The task row has a subject column li(), and the expected task_subject comes from it
            // rather than from the header's "ignored" subject.
            Row(table, tv(), TestDb.Hex("E2"), mg(), "Owner Ann", mi(), "Blue", mj(), Ft(Start), ly(), Ft(End), li(), "Write report");
            // The contact row has no email1 column but has a recipient column kc() whose match
            // "abr" becomes email1.
            Row(table, tv(), TestDb.Hex("E3"), kc(), U("abr"), mp(), "Jane Roe", mq(), "Jane", nd(), "jane@home", ox(), "Roe Ltd", oi(), "Leeds", ni(), Ft(Start));
            // No display-as column: the first column with a value still wins for email1, email3 and the postal code.
            Row(table, tv(), TestDb.Hex("E4"), mv(), "max@work", nh(), "max@club", ol(), "LS1");
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // Appointments take their subject from the header, as the asserted "Planning" shows.
            var appointment = new MailBoxMessageHeader { message_header_id = "E1", message_type = jy(), message_subject = "Planning" };
            var task = new MailBoxMessageHeader { message_header_id = "E2", message_type = jz(), message_subject = "ignored" };
            var contact = new MailBoxMessageHeader { message_header_id = "E3", message_type = jw() };
            var plain = new MailBoxMessageHeader { message_header_id = "E4", message_type = jw() };

            Array.ForEach(new[] { appointment, task, contact, plain }, h => Populate(loader, h));

            // Each field takes the first of its columns with a value; FILETIMEs show in local time.
            clsAppointment c = appointment.messageInfo.calendar;
            Assert.Equal(new[] { "W. Europe", "Room 7", "busy", "Planning", Local(Start), Local(End) },
                new[] { c.appointment_timezone, c.appointment_location, c.appointment_showas, c.appointment_subject, c.appointment_start, c.appointment_end });
            clsTask t = task.messageInfo.task;
            Assert.Equal(new[] { "Owner Ann", "Blue", Local(Start), Local(End), "Write report" },
                new[] { t.task_owner, t.task_category, t.task_start, t.task_due, t.task_subject });
            clsContact p = contact.messageInfo.contact;
            // email1 has no column value and falls back to the first recipient gathered.
            Assert.Equal(new[] { "Jane Roe", "Jane", "abr", "jane@home", "Roe Ltd", "Leeds", Local(Start) },
                new[] { p.fullname, p.display_as, p.email1, p.email2, p.company_name, p.business_city, p.birthday });
            p = plain.messageInfo.contact;
            Assert.Equal(new[] { "max@work", "max@club", "LS1" }, new[] { p.email1, p.email3, p.business_postal_code });
            // Only contact-type headers get a clsContact; the task's stays null.
            Assert.Null(task.messageInfo.contact);
        }

        [Fact]
        public void ImportMessage_ReadsHtmlBodyAndSavesTheListedAttachments()
        {
            // The message table is keyed by a 32-bit id, and attachments live in a separate table
            // named with the same "101".
            DataSet ds = Modern(out DataTable messages, out DataTable attachments);
            // Entry id 7 matches the header id "7" as decimal text. Records lists two attachments,
            // so Records gives "0000", count "02", then two records of "000000" plus the 16-hex
            // id: 3 + 2 x 11 = 25 bytes.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 7, qf(), qh(), qg(), U("<b>Hi Bob</b>"), qk(), Records("4154543030303031", "4154543030303032"));
            Row(attachments, tk(), TestDb.Hex("4154543030303031"), tl(), "memo.txt", tm(), U("memo text"));
            Row(attachments, tk(), TestDb.Hex("4154543030303032"), tl(), "data.bin", tm(), new byte[] { 1, 2, 3 });
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // Attachments are listed and saved here with message_hasattachment set to qj().
            var header = new MailBoxMessageHeader { message_header_id = "7", message_type = ju(), message_hasattachment = qj() };

            // table_name "101" selects the tables Modern created with that suffix.
            loader.ImportMessage(header, new MailboxFolder { table_name = "101" });

            Assert.Equal("<b>Hi Bob</b>", header.messageInfo.html_body);
            List<clsAttachment> files = header.messageInfo.message_attachments;
            Assert.Equal(new[] { "4154543030303031", "4154543030303032" }, files.Select(f => f.attachment_id));
            Assert.Equal(Path.Combine(loader.TempDirectory, "memo.txt"), files[0].attachment_filepath);
            Assert.Equal("memo text", File.ReadAllText(files[0].attachment_filepath));
            // The second attachment is checked by its expected path directly, to show the stored
            // name is used unchanged.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(loader.TempDirectory, "data.bin")));
        }

        [Fact]
        public void ImportMessage_BodyFollowsTheBodyType()
        {
            DataSet ds = Modern(out DataTable messages, out DataTable attachments);
            // Row 1 sets qf() to qi() and holds compressed RTF in qg(); row 2 has only qg() text
            // and no qf() value.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 1, qf(), qi(), qg(), Lzfu(" from 2013}"));
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 2, qg(), U("just text"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            var rtf = new MailBoxMessageHeader { message_header_id = "1", message_type = ju() };
            // message_hasattachment is set, but the row has no qk() list, and message_attachments
            // is expected to stay null.
            var text = new MailBoxMessageHeader { message_header_id = "2", message_type = ju(), message_hasattachment = qj() };

            loader.ImportMessage(rtf, new MailboxFolder { table_name = "101" });
            loader.ImportMessage(text, new MailboxFolder { table_name = "101" });

            Assert.Equal(@"{\rtf1\ansi from 2013}", rtf.messageInfo.rtf_body);
            // With an RTF body type, the raw qg() bytes are not also offered as txt_body.
            Assert.Null(rtf.messageInfo.txt_body);
            Assert.Equal("just text", text.messageInfo.txt_body);
            Assert.Null(text.messageInfo.message_attachments);
        }

        [Fact]
        public void ImportMessage_FillsAppointmentTaskAndContactFromThePropertyColumn()
        {
            DataSet ds = Modern(out DataTable messages, out DataTable attachments);
            // The separator placed between the marked fields in the property bytes below.
            string sep = qp();
            // Each field sits between its own marker pair, and the test expects the text between
            // them as the field value.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 1, qn(), U("qqROOM 7qr" + sep + "qt2021-03-04 09:00qu" + sep + "qt2021-03-04 10:30qx" + sep + "gqW. EUROPEqs"));
            // Without date markers, the FILETIMEs of the message's year in the raw bytes give the range.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 2, qn(), U("qqHALLqr ").Concat(BitConverter.GetBytes(Ft(End))).Concat(BitConverter.GetBytes(Ft(Start))).ToArray());
            // A task with start, due and timezone markers; the values are plain words, not dates.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 3, qn(), U("qtMONDAYqu" + sep + "qtFRIDAYqx" + sep + "gqUTCqs"));
            // A contact blob whose name, phone, first and last name, and job title are each framed
            // by markers.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 4, qn(), U("DISPLAY" + hk() + re() + ij() + hk() + "JOHN SMITH" + sep
                + rd() + " rsJOHNrt 555 1234ru rwSMITHrx sfENGINEERsg"));
            // A task without date markers: its FILETIMEs may lie anywhere, and one from another year is left out.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 5, qn(), new[] { Start, End, new DateTime(2024, 1, 1) }
                .SelectMany(d => BitConverter.GetBytes(Ft(d))).Concat(new byte[40]).ToArray());
            // Every header below is read through the same folder and loader.
            EsedbMailboxLoader loader = TestDb.Open(ds);
            var folder = new MailboxFolder { table_name = "101" };
            var marked = new MailBoxMessageHeader { message_header_id = "1", message_type = jy(), message_subject = "Planning" };
            // The scanned appointment's message_date year, 2021, selects which FILETIMEs in its
            // raw bytes count. Its bytes hold End before Start, yet start and end are expected in
            // time order.
            var scanned = new MailBoxMessageHeader { message_header_id = "2", message_type = ql(), message_date = "2021-06-01 12:00:00" };
            var task = new MailBoxMessageHeader { message_header_id = "3", message_type = jz(), message_subject = "Report", message_from = "Ann" };
            var contact = new MailBoxMessageHeader { message_header_id = "4", message_type = jw(), message_subject = "John" };
            // The scanned task's bytes hold Start, End and a 2024 FILETIME, followed by 40 zero
            // bytes. Only the two 2021 values are expected to appear.
            var scannedTask = new MailBoxMessageHeader { message_header_id = "5", message_type = jz(), message_date = "2021-06-01 12:00:00" };

            Array.ForEach(new[] { marked, scanned, task, contact, scannedTask }, h => loader.ImportMessage(h, folder));

            clsAppointment c = marked.messageInfo.calendar;
            // The import is also expected to rewrite the appointment's message_type to qm().
            Assert.Equal(new[] { "ROOM 7", "2021-03-04 09:00", "2021-03-04 10:30", "W. EUROPE", "Planning", qm() },
                new[] { c.appointment_location, c.appointment_start, c.appointment_end, c.appointment_timezone, c.appointment_subject, marked.message_type });
            c = scanned.messageInfo.calendar;
            // Scanned times are compared through DateTime.ToString() of the UTC values, with no
            // local conversion, unlike the legacy tables.
            Assert.Equal(new[] { "HALL", Start.ToString(), End.ToString() }, new[] { c.appointment_location, c.appointment_start, c.appointment_end });
            clsTask t = task.messageInfo.task;
            // The task's subject and owner come from the header's message_subject and
            // message_from.
            Assert.Equal(new[] { "MONDAY", "FRIDAY", "UTC", "Report", "Ann" }, new[] { t.task_start, t.task_due, t.task_timezone, t.task_subject, t.task_owner });
            t = scannedTask.messageInfo.task;
            Assert.Equal(new[] { Start.ToString(), End.ToString() }, new[] { t.task_start, t.task_due });
            clsContact p = contact.messageInfo.contact;
            // fullname and display_as both come from the blob, while subject comes from the
            // header's "John".
            Assert.Equal(new[] { "JOHN SMITH", "JOHN SMITH", "John", "JOHN", "SMITH", "555 1234", "ENGINEER" },
                new[] { p.fullname, p.display_as, p.subject, p.first_name, p.last_name, p.home_phone, p.job_title });
        }

        [Fact]
        public void Attachments_OutsideTempDirectoryAreRefusedExistingFilesOverwrittenAndSameNamesKept()
        {
            // A rooted path under a separate TestDb temp folder, used as an attachment name.
            string outside = Path.Combine(TestDb.TempFolder(), "abs.txt");
            DataSet ds = Modern(out DataTable messages, out DataTable attachments);
            // Four records, one for each name case exercised below.
            Row(messages, Props.ROW_MESSAGE_ENTRYID, 9, qk(), Records("4154543030303031", "4154543030303032", "4154543030303033", "4154543030303034"));
            // A relative name that climbs out of TempDirectory.
            Row(attachments, tk(), TestDb.Hex("4154543030303031"), tl(), "../escape.txt", tm(), U("up"));
            Row(attachments, tk(), TestDb.Hex("4154543030303032"), tl(), outside, tm(), U("rooted"));
            Row(attachments, tk(), TestDb.Hex("4154543030303033"), tl(), "notes.txt", tm(), U("new notes"));
            // Two attachments share "notes.txt", so the second must not replace the first.
            Row(attachments, tk(), TestDb.Hex("4154543030303034"), tl(), "notes.txt", tm(), U("more notes"));
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // Creates TempDirectory with an existing, longer notes.txt. Equality with the shorter
            // "new notes" below then proves the old file was fully replaced, not partly
            // overwritten.
            Directory.CreateDirectory(loader.TempDirectory);
            File.WriteAllText(Path.Combine(loader.TempDirectory, "notes.txt"), "old notes that were longer");
            var header = new MailBoxMessageHeader { message_header_id = "9", message_type = ju(), message_hasattachment = qj() };

            loader.ImportMessage(header, new MailboxFolder { table_name = "101" });

            List<clsAttachment> files = header.messageInfo.message_attachments;
            // The path is recorded even where nothing was written.
            // A second attachment of the same name is kept beside the first, under its id.
            Assert.Equal(new[] { Path.Combine(loader.TempDirectory, "../escape.txt"), outside, Path.Combine(loader.TempDirectory, "notes.txt"),
                Path.Combine(loader.TempDirectory, "4154543030303034_notes.txt") }, files.Select(f => f.attachment_filepath));
            // The climbing name must not have produced a file in TempDirectory's parent.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(loader.TempDirectory), "escape.txt")));
            // The rooted name must not have produced a file at its absolute location.
            Assert.False(File.Exists(outside));
            Assert.Equal("new notes", File.ReadAllText(files[2].attachment_filepath));
            // The duplicate is saved under its id prefix, "4154543030303034_notes.txt".
            Assert.Equal("more notes", File.ReadAllText(files[3].attachment_filepath));
        }

        [Fact]
        public void SaveMimeFile_WritesTheHeaderFieldsAsAnRfc5322File()
        {
            // A DataSet with no tables, since SaveMimeFile here uses only the header's fields.
            EsedbMailboxLoader loader = TestDb.Open(TestDb.New(8192));
            // To holds a name and address joined by ga() and gc(), plus a second bare address
            // after ge(). Cc has an extra part after a second gb().
            var header = new MailBoxMessageHeader { message_to = "ANN" + ga() + "ANNE@X.ORG" + gc() + ge() + "BOB@Y.ORG", message_from = "ZOE" + ga() + "ZOE",
                message_cc = "DAN" + gb() + "DAN@W.ORG" + gb() + "EXTRA", message_bcc = "EVE@V.ORG", message_date = "2021-03-04 10:05:00", message_subject = "Quarterly report" };

            string path = loader.SaveMimeFile(header);

            // ga() and gc() become the name and address marks gb() and gd(); gd() then becomes gf().
            Assert.Equal(Path.Combine(loader.OutputDirectory, fz()), path);
            // SaveMimeFile rewrites message_to on the header itself, not just in the file.
            Assert.Equal("ANN" + gb() + "ANNE@X.ORG" + gd() + ge() + "BOB@Y.ORG", header.message_to);
            // Header lines are split on CRLF, the line ending the file is expected to use.
            string[] lines = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal("From: ZOE", lines[0]);
            Assert.Equal("To: \"ANN\" <ANNE@X.ORG" + gf() + ">, BOB@Y.ORG", lines[1]);
            // Only the name and address survive from Cc; the part after the second gb() is not
            // written.
            Assert.Equal("Cc: \"DAN\" <DAN@W.ORG>", lines[2]);
            Assert.Equal("Bcc: EVE@V.ORG", lines[3]);
            // Only the date and time prefix is pinned; the text after the time is not checked.
            Assert.StartsWith("Date: Thu, 04 Mar 2021 10:05:00 ", lines[4]);
            // Subject is followed by the empty line ending the header block and an empty body, so
            // the last CRLF pair leaves two empty strings.
            Assert.Equal(new[] { "Subject: Quarterly report", "", "" }, lines.Skip(5));
        }

        [Fact]
        public void SaveMimeFile_WritesBackTheMessageFileReadEarlier()
        {
            // The stored MIME has an encoded-word subject and a custom header, so a rebuilt header
            // would differ from it.
            string mime = "To: ann@x.org\r\nSubject: =?utf-8?B?SMOkbGxv?=\r\nX-Kept: as it was\r\n\r\nBody line\r\n";
            Row(Legacy(out DataSet ds), tv(), TestDb.Hex("F1"), kb(), mime);
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // message_subject differs from the stored MIME, which shows SaveMimeFile writes the
            // stored message rather than the header fields.
            var header = new MailBoxMessageHeader { message_header_id = "F1", message_type = ju(), message_subject = "not used" };
            Populate(loader, header);

            string path = loader.SaveMimeFile(header);

            // The file must match the stored message byte for byte, in ASCII.
            Assert.Equal(Encoding.ASCII.GetBytes(mime), File.ReadAllBytes(path));
            // The parsed subject is expected in decoded form on header.mimeheader.
            Assert.Equal("H\u00e4llo", header.mimeheader.MainEntity.Subject);
        }

        private string Populate(EsedbMailboxLoader loader, MailBoxMessageHeader header, string folderTable = "101", string table = null)
        {
            // Builds the dump path as in the Dispose comment; by default it is
            // abh()+po()+xc()+pm()+"101"+xl()+id+abi().
            string dump = Path.GetFullPath(abh() + po() + xc() + (table ?? pm() + folderTable) + xl() + header.message_header_id + abi());
            // Registered before the call, so Dispose removes the dump even when
            // PopulateMessageFromDatabase throws.
            dumps.Add(dump);
            // Removes any leftover dump so a file from an earlier run cannot satisfy the
            // assertions.
            File.Delete(dump);
            // The third argument is passed as null in every test.
            loader.PopulateMessageFromDatabase(header, new MailboxFolder { table_name = folderTable }, null);
            return dump;
        }

        // A 2003-2010 message table: messages and attachments share the id column behind index pn().
        private static DataTable Legacy(out DataSet ds, int pageSize = 8192, string name = null)
        {
            // Every legacy test uses this one table, and the page size defaults to 8192.
            ds = TestDb.New(pageSize);
            // The default name pm()+"101" matches the folder table_name "101" that Populate passes
            // by default.
            DataTable table = TestDb.Table(ds, name ?? pm() + "101");
            // Index pn() is built over the column tv(), which every Row call in these tests sets
            // to the hex id.
            TestDb.Index(table, pn(), tv());
            return table;
        }

        // A 2013-2019 mailbox "101": messages keyed by a 32-bit id (qe() is the integer index), attachments by 16-hex ids.
        private static DataSet Modern(out DataTable messages, out DataTable attachments)
        {
            // The 2013-2019 layout uses a 32768-byte page size.
            DataSet ds = TestDb.New(32768);
            // Messages go in qd()+"101", with qf() passed as an extra table argument.
            messages = TestDb.Table(ds, qd() + "101", qf());
            TestDb.Index(messages, qe(), Props.ROW_MESSAGE_ENTRYID);
            // Attachments go in tj()+"101", keyed through an index over tk().
            attachments = TestDb.Table(ds, tj() + "101", tl());
            TestDb.Index(attachments, tk(), tk());
            return ds;
        }

        // Adds a row from name/value pairs; a missing column is added with the value's type
        // (string: text, byte[]: binary, int: 32-bit, long: 64-bit, read back as decimal text).
        private static void Row(DataTable table, params object[] pairs)
        {
            // The row is added before any column exists, so rows added earlier hold DBNull in
            // columns created later.
            DataRow row = table.Rows.Add();
            // Steps two at a time through name/value pairs; an odd count throws on pairs[i + 1].
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (!table.Columns.Contains((string)pairs[i]))
                {
                    // The column type is the value's runtime type, so a value's first use fixes
                    // its column's type for the whole table.
                    TestDb.Column(table, (string)pairs[i], pairs[i + 1].GetType());
                }
                // Both the name and the value are cast or boxed as given; a non-string name throws
                // InvalidCastException.
                row[(string)pairs[i]] = pairs[i + 1];
            }
        }

        // The 2013-2019 attachment list: a two-digit count at hex offset 4, then one record per
        // attachment, six hex digits and the 16-hex attachment id.
        private static byte[] Records(params string[] ids) => TestDb.Hex("0000" + ids.Length.ToString("00") + string.Concat(ids.Select(id => "000000" + id)));

        /// <summary>
        /// UTF-8 bytes for the binary body, recipient and property columns.
        /// </summary>
        private static byte[] U(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>
        /// ToFileTimeUtc gives 100-nanosecond ticks since 1601-01-01 UTC, the FILETIME form the
        /// loader is expected to read.
        /// </summary>
        private static long Ft(DateTime utc) => utc.ToFileTimeUtc();

        /// <summary>
        /// Converts with the machine's local zone and default format, so the expected strings
        /// depend on the environment running the tests.
        /// </summary>
        private static string Local(DateTime utc) => utc.ToLocalTime().ToString();

        // A compressed-RTF (LZFu) blob: one reference to "{\rtf1\ansi" at offset 0 of the preset
        // dictionary (11 bytes), then the tail as literals, then a two-byte end mark.
        private static byte[] Lzfu(string tail)
        {
            // The first token is the two-byte dictionary reference; every following token is a
            // single literal byte.
            List<byte[]> tokens = new List<byte[]> { new byte[] { 0x00, 0x09 } };
            tokens.AddRange(Encoding.ASCII.GetBytes(tail).Select(b => new[] { b }));
            List<byte> body = new List<byte>();
            // Tokens go in groups of eight, each preceded by a control byte. Only the first group
            // flags its first token as a reference (bit 0). For " Hello Ann}" there are 12 tokens:
            // control 1 plus 9 bytes, then control 0 plus 4 bytes.
            for (int i = 0; i < tokens.Count; i += 8)
            {
                body.Add((byte)(i == 0 ? 1 : 0));
                tokens.Skip(i).Take(8).ToList().ForEach(t => body.AddRange(t));
            }
            // With the end mark, the " Hello Ann}" body is 17 bytes, so the header below gives a
            // compressed size of 29 and a raw size of 22.
            body.AddRange(new byte[] { 0x00, 0x00 });
            // Header: compressed size, raw size, magic "LZFu", CRC (not checked).
            return new[] { body.Count + 12, 11 + tail.Length, 0x75465A4C, 0 }.SelectMany(BitConverter.GetBytes).Concat(body).ToArray();
        }
    }
}
