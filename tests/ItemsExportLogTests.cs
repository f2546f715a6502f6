/*
 * Checks routines that work on single values rather than on a folder tree. ToMapiCalendar and
 * ToMapiTask turn a MailBoxMessageHeader into Aspose MAPI items, ExportTableToFile writes a table
 * as delimited text, MailboxDecoder unpacks compressed RTF, and DocumentTextConverter turns RTF or
 * HTML into lines. WriteLog writes to a log file and to status controls, and ExtractBetween,
 * SanitizeFileName and Chunk are traced case by case. Tests that touch disk work in folders from
 * TestDb.TempFolder, and the WriteLog tests close each loader's LogWriter themselves.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using a;
using Aspose.Email.Mapi;
using vsplclsapi;
using Xunit;

namespace Esedb.Mailbox.Tests
{
    public class ItemsExportLogTests
    {
        /// <summary>
        /// Expected text is built with Environment.NewLine, so the checks follow the platform's
        /// line end.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        // A header whose To list holds a bracketed entry (ga()/gc() rewritten to gb()/gd()), a plain
        // address, and an entry with nothing before its '<'; two attachment files and a missing one.
        private static MailBoxMessageHeader Header(out string folder)
        {
            folder = TestDb.TempFolder();
            File.WriteAllBytes(Path.Combine(folder, "one.bin"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(folder, "two.txt"), Encoding.ASCII.GetBytes("two"));
            MailBoxMessageHeader header = new MailBoxMessageHeader { message_subject = "Task subject", messageInfo = new ESEmessageInfo() };
            header.message_to = "Alice" + ConversionHelpers.ga() + "<alice@x.org" + ConversionHelpers.gc()
                + ",bob@y.org,<" + ConversionHelpers.ga() + "carol@z.org" + ConversionHelpers.gc();
            string dir = folder;
            // gone.doc has no file on disk.
            header.messageInfo.message_attachments = new[] { "one.bin", "gone.doc", "two.txt" }
                .Select(n => new clsAttachment { attachment_filename = n, attachment_filepath = Path.Combine(dir, n) }).ToList();
            return header;
        }

        private static void AssertRecipientsAndAttachments(MapiRecipientCollection recipients, MapiAttachmentCollection attachments)
        {
            string gb = ConversionHelpers.gb();
            Assert.Equal(new[] { "alice@x.org", "bob@y.org", gb + "carol@z.org" }, recipients.Select(r => r.EmailAddress));
            Assert.Equal(new[] { "Alice" + gb, "bob@y.org", gb + "carol@z.org" }, recipients.Select(r => r.DisplayName));
            // Every recipient is added as a To recipient.
            Assert.All(recipients, r => Assert.Equal(MapiRecipientType.MAPI_TO, r.RecipientType));
            // The missing gone.doc is skipped, and the other files keep their order.
            Assert.Equal(new[] { "one.bin", "two.txt" }, attachments.Select(x => x.LongFileName));
            // Attachment bytes are read from the files, so the folder must exist while the item is
            // built.
            Assert.Equal(new byte[] { 1, 2, 3 }, attachments[0].BinaryData);
            Assert.Equal("two", Encoding.ASCII.GetString(attachments[1].BinaryData));
        }

        [Fact]
        public void ToMapiCalendar_FillsItemFromHeader()
        {
            string folder;
            MailBoxMessageHeader header = Header(out folder);
            header.messageInfo.calendar = new clsAppointment
            {
                appointment_start = "2021-03-04 09:30:00", appointment_end = "2021-03-04 11:15:00",
                appointment_location = "Room 7", appointment_showas = ConversionHelpers.gg(), appointment_subject = "Review",
            };
            // With html_body empty, the RTF body is used and the body type is Rtf.
            header.messageInfo.html_body = "";
            header.messageInfo.rtf_body = @"{\rtf1 agenda}";
            MapiCalendar item = new EsedbMailboxLoader().ToMapiCalendar(header);
            AssertRecipientsAndAttachments(item.Recipients, item.Attachments);
            Assert.Equal(new DateTime(2021, 3, 4, 9, 30, 0), item.StartDate);
            Assert.Equal(new DateTime(2021, 3, 4, 11, 15, 0), item.EndDate);
            Assert.Equal("Room 7", item.Location);
            Assert.Equal(MapiCalendarBusyStatus.Busy, item.BusyStatus);
            Assert.Equal("Review", item.Subject);
            Assert.Equal(Tuple.Create(@"{\rtf1 agenda}", BodyContentType.Rtf), Tuple.Create(item.Body, item.BodyType));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ToMapiCalendar_BusyStatusBodyOrderAndMissingCalendar()
        {
            EsedbMailboxLoader loader = new EsedbMailboxLoader();
            // gg() with a character appended gives Free, not Busy, so a show-as value has to match
            // as a whole.
            var expected = new[]
            {
                Tuple.Create(ConversionHelpers.gh(), MapiCalendarBusyStatus.OutOfOffice),
                Tuple.Create(ConversionHelpers.gi(), MapiCalendarBusyStatus.Tentative),
                Tuple.Create(ConversionHelpers.gg() + "x", MapiCalendarBusyStatus.Free),
            };
            foreach (var pair in expected)
            {
                MailBoxMessageHeader header = new MailBoxMessageHeader();
                header.messageInfo = new ESEmessageInfo { html_body = "<p>h</p>", txt_body = "t", calendar = new clsAppointment { appointment_showas = pair.Item1 } };
                MapiCalendar item = loader.ToMapiCalendar(header);
                Assert.Equal(pair.Item2, item.BusyStatus);
                // With both an HTML and a text body, HTML is chosen.
                Assert.Equal(Tuple.Create("<p>h</p>", BodyContentType.Html), Tuple.Create(item.Body, item.BodyType));
            }

            // No calendar part: an empty item, and the To list is neither read nor rewritten.
            MailBoxMessageHeader plain = new MailBoxMessageHeader { message_to = "a" + ConversionHelpers.ga() + "<b", messageInfo = new ESEmessageInfo { txt_body = "t" } };
            MapiCalendar empty = loader.ToMapiCalendar(plain);
            Assert.Empty(empty.Recipients);
            Assert.Null(empty.Body);
            Assert.Equal("a" + ConversionHelpers.ga() + "<b", plain.message_to);
            // A null header gives an empty item rather than an exception.
            Assert.Empty(loader.ToMapiCalendar(null).Recipients);
        }

        [Fact]
        public void ToMapiTask_FillsItemFromHeader()
        {
            string folder;
            MailBoxMessageHeader header = Header(out folder);
            // task_subject is not used: Subject comes from the header's message_subject.
            header.messageInfo.task = new clsTask
            {
                task_reminder = "2022-05-01 08:00:00", task_start = "2022-05-02 09:00:00", task_due = "2022-05-09 17:00:00",
                task_owner = "Dana", task_subject = "not used",
            };
            header.messageInfo.html_body = "<b>do it</b>";
            // HTML is chosen over RTF when both are present.
            header.messageInfo.rtf_body = @"{\rtf1 do it}";
            MapiTask item = new EsedbMailboxLoader().ToMapiTask(header);
            AssertRecipientsAndAttachments(item.Recipients, item.Attachments);
            Assert.Equal(new DateTime(2022, 5, 1, 8, 0, 0), item.ReminderTime);
            Assert.Equal(new DateTime(2022, 5, 2, 9, 0, 0), item.StartDate);
            Assert.Equal(new DateTime(2022, 5, 9, 17, 0, 0), item.DueDate);
            Assert.Equal("Task subject", item.Subject);
            Assert.Equal("Dana", item.Users.Owner);
            Assert.Equal(Tuple.Create("<b>do it</b>", BodyContentType.Html), Tuple.Create(item.Body, item.BodyType));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ToMapiTask_PlainTextBodyAndMissingTask()
        {
            EsedbMailboxLoader loader = new EsedbMailboxLoader();
            MailBoxMessageHeader header = new MailBoxMessageHeader { message_subject = "s" };
            // With the HTML and RTF bodies empty, the text body is used as PlainText.
            header.messageInfo = new ESEmessageInfo { task = new clsTask(), html_body = "", rtf_body = "", txt_body = "just text" };
            MapiTask item = loader.ToMapiTask(header);
            Assert.Equal(Tuple.Create("just text", BodyContentType.PlainText), Tuple.Create(item.Body, item.BodyType));

            // Without a task part the item stays empty even though message_to is now set: no
            // recipients, subject or body.
            header.messageInfo.task = null;
            header.message_to = "x@y.org";
            MapiTask empty = loader.ToMapiTask(header);
            Assert.Equal(Tuple.Create(0, (string)null, (string)null), Tuple.Create(empty.Recipients.Count, empty.Subject, empty.Body));
            Assert.Null(loader.ToMapiTask(null).Subject);
        }

        [Fact]
        public void ExportTableToFile_WritesHeaderAndRowsAndAppends()
        {
            DataSet data = TestDb.New(8192);
            DataTable table = TestDb.Table(data, ConversionHelpers.xg(), ConversionHelpers.tv());
            // This is a second text column, marked LongText with code page 1200, next to the tv()
            // column TestDb.Table made.
            TestDb.Column(table, ConversionHelpers.tw(), typeof(string), "LongText", 1200);
            string[] names = { ConversionHelpers.tx(), ConversionHelpers.ty(), ConversionHelpers.tz(), ConversionHelpers.ua(), ConversionHelpers.ub(),
                ConversionHelpers.uc(), ConversionHelpers.ud(), ConversionHelpers.ue(), ConversionHelpers.uf(), ConversionHelpers.ug(),
                ConversionHelpers.uh(), ConversionHelpers.ui(), ConversionHelpers.uj() };
            // There is one column per CLR type, in the order of names, and only the third (the
            // second long) is marked LongLong.
            Type[] types = { typeof(bool), typeof(long), typeof(long), typeof(double), typeof(float), typeof(int), typeof(short),
                typeof(byte), typeof(DateTime), typeof(ushort), typeof(uint), typeof(Guid), typeof(byte[]) };
            for (int i = 0; i < names.Length; i++)
            {
                TestDb.Column(table, names[i], types[i], i == 2 ? "LongLong" : null);
            }
            DateTime when = new DateTime(2020, 1, 2, 3, 4, 5);
            Guid guid = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            // Values are given in column order, and the non-ASCII text must come out unchanged in
            // the file.
            table.Rows.Add("Caf\u00e9", "Gr\u00fc\u00dfe", true, 1234567890123L, -42L, 2.5, 0.25f, -7, (short)300, (byte)200,
                when, (ushort)65000, 4000000000u, guid, new byte[] { 0x0A, 0x1B });
            // This row is left all DBNull, to show what each type writes when empty.
            table.Rows.Add(table.NewRow());
            EsedbMailboxLoader loader = TestDb.Open(data);

            // The target is relative (abh() + folder + xc() + table + abk()), so run in a temp folder.
            string before = Environment.CurrentDirectory, cwd = TestDb.TempFolder();
            string[] lines;
            try
            {
                // CurrentDirectory is process-wide, so the finally block puts it back even when an
                // assertion fails.
                Environment.CurrentDirectory = cwd;
                loader.ExportTableToFile(loader.Session, loader.DatabaseId, ConversionHelpers.xg(), "-t12");
                // After the second run the expected lines hold the header and both rows twice, so
                // an export appends rather than replaces.
                loader.ExportTableToFile(loader.Session, loader.DatabaseId, ConversionHelpers.xg(), "-t12");
                // The export creates the folder abh() + "-t12" itself.
                Assert.True(Directory.Exists(Path.Combine(cwd, ConversionHelpers.abh() + "-t12")));
                lines = File.ReadAllLines(Path.Combine(cwd, ConversionHelpers.abh() + "-t12" + ConversionHelpers.xc() + ConversionHelpers.xg() + ConversionHelpers.abk()));
            }
            finally
            {
                Environment.CurrentDirectory = before;
                Directory.Delete(cwd, true);
            }

            string ge = ConversionHelpers.ge();
            string head = string.Join(ge, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Numbers, the float and the date follow string.Format in the current culture. bool
            // writes True, the GUID uses its default form, and bytes come out as upper-case hex
            // with no separator.
            string full = string.Join(ge, "Caf\u00e9", "Gr\u00fc\u00dfe", "True", "1234567890123", "-42", string.Format("{0}", 2.5), string.Format("{0}", 0.25f),
                "-7", "300", "200", string.Format("{0}", when), "65000", "4000000000", guid.ToString(), "0A1B");
            // In the empty row, the text, byte, date, unsigned, GUID and binary columns write
            // nothing, the bit column writes False and the other numeric columns write 0.
            string nulls = string.Join(ge, "", "", "False", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "");
            // Columns are joined with ge(), and each run adds a header line and two rows.
            Assert.Equal(new[] { head, full, nulls, head, full, nulls }, lines);
        }

        // The 16-byte header: compressed size, raw size, magic, CRC (unchecked), then the payload.
        private static byte[] Packet(uint rawSize, uint magic, params byte[] payload)
        {
            // The CRC field is left zero.
            byte[] data = new byte[16 + payload.Length];
            // The compressed size counts everything after its own four bytes: an 11-byte payload
            // gives 27 bytes in all and a size of 23.
            BitConverter.GetBytes((uint)(data.Length - 4)).CopyTo(data, 0);
            BitConverter.GetBytes(rawSize).CopyTo(data, 4);
            BitConverter.GetBytes(magic).CopyTo(data, 8);
            payload.CopyTo(data, 16);
            return data;
        }

        /// <summary>
        /// Decode decompresses LZFu packets, returns MELA ones as stored, and gives an empty string
        /// for any other value, as the tests below expect.
        /// </summary>
        private const uint LZFu = 0x75465A4C;
        private const uint MELA = 0x414C454D;

        // Flags 0x11: a reference to the preset ("{\rtf1" at 0, length 6), literals " ab", a
        // reference to the 'a' just written (207 + 7 = 0xD6, length 6) that overlaps its own
        // output, then '}', 'x' and 'y'.
        private static readonly byte[] Lzfu = { 0x11, 0x00, 0x04, 0x20, 0x61, 0x62, 0x0D, 0x64, 0x7D, 0x78, 0x79 };

        [Fact]
        public void Decode_CompressedRtf_LiteralsAndReferences()
        {
            // A raw size of 16 ends the output at '}', so the trailing x and y are not written.
            Assert.Equal(@"{\rtf1 abababab}", new MailboxDecoder().Decode(Packet(16, LZFu, Lzfu)));
        }

        [Fact]
        public void Decode_StoredUnknownAndOversizedHeaders()
        {
            MailboxDecoder decoder = new MailboxDecoder();
            // MELA: everything after the header, whatever the size field says.
            Assert.Equal(@"{\rtf1 stored}", decoder.Decode(Packet(3, MELA, Encoding.ASCII.GetBytes(@"{\rtf1 stored}"))));
            Assert.Equal("", decoder.Decode(Packet(9, 0x12345678, Encoding.ASCII.GetBytes(@"{\rtf1 stored}"))));
            // A size far beyond the payload is capped at nine bytes a payload byte; the rest stays zero.
            string capped = decoder.Decode(Packet(0x7FFFFFFF, LZFu, Lzfu));
            // Lzfu has 11 bytes, so the output is 99 characters: the 18 decoded ones, then zeros.
            Assert.Equal(Lzfu.Length * 9, capped.Length);
            Assert.Equal(@"{\rtf1 abababab}xy", capped.TrimEnd('\0'));
            // A stream cut short ends with the output gathered: two literals, then a reference lacking its second byte.
            Assert.Equal("ab", decoder.Decode(Packet(100, LZFu, 0x04, 0x61, 0x62, 0x00)).TrimEnd('\0'));
            // A size with the top bit set turns negative and gives no output.
            Assert.Equal("", decoder.Decode(Packet(0x80000000, LZFu, Lzfu)));
        }

        [Fact]
        public void ConvertDocumentToText_Rtf_KeepsBlankLinesDropsFiltered()
        {
            // The font table's text and the line holding fl() are left out. \par\par keeps an
            // empty line between the other two, and every line ends with NL.
            string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}First line\par\par Noise " + ConversionHelpers.fl() + @" here\par Last line}";
            Assert.Equal("First line" + NL + NL + "Last line" + NL, DocumentTextConverter.ConvertDocumentToText(rtf));
        }

        [Fact]
        public void ConvertDocumentToText_HtmlAndEmpty()
        {
            // &amp; is decoded, and the Beta paragraph, which holds fl(), is dropped. The expected
            // text has one empty line between Alpha and Gamma.
            string html = "<html><body><p>Alpha</p><br><p>Beta " + ConversionHelpers.fl() + "</p><p>Gamma &amp; Delta</p></body></html>";
            Assert.Equal("Alpha" + NL + NL + "Gamma & Delta" + NL, DocumentTextConverter.ConvertDocumentToText(html));
            // Empty and null input both give an empty string.
            Assert.Equal("", DocumentTextConverter.ConvertDocumentToText(""));
            Assert.Equal("", DocumentTextConverter.ConvertDocumentToText(null));
        }

        private static string[] ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the loader's LogWriter still holds
            // it for writing. Splitting on NL leaves an empty last entry after the final line end.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Split(new[] { NL }, StringSplitOptions.None);
            }
        }

        [Fact]
        public void WriteLog_FreshFileAndStatusLabels()
        {
            EsedbMailboxLoader loader = new EsedbMailboxLoader { LogFilePath = Path.Combine(TestDb.TempFolder(), "run.log"), StatusLabel = new Label() };
            loader.StatusStripLabel = new ToolStripStatusLabel();
            // None of these forty old lines is expected afterwards, so the first WriteLog starts
            // the file anew.
            File.WriteAllText(loader.LogFilePath, string.Concat(Enumerable.Repeat("old entry" + NL, 40)));
            DateTime start = DateTime.Now.AddSeconds(-1);
            loader.WriteLog("Opening " + ConversionHelpers.ri() + "db");
            loader.WriteLog("Tables " + ConversionHelpers.rp() + "7");

            // A fresh file: the time, then each entry with a rule and a blank line; nothing of the old file.
            string[] lines = ReadShared(loader.LogFilePath);
            // The first line is the time the log was started, parsed back and checked to fall
            // within the test's run.
            Assert.InRange(DateTime.Parse(lines[0]), start, DateTime.Now.AddSeconds(1));
            string rule = Props.STACK_TRACE;
            // Each entry keeps its ri() or rp() in the file and is followed by the
            // Props.STACK_TRACE rule and an empty line.
            Assert.Equal(new[] { "Opening " + ConversionHelpers.ri() + "db", rule, "", "Tables " + ConversionHelpers.rp() + "7", rule, "", "" },
                lines.Skip(1));
            // Both labels show only the last entry, with rp() taken out.
            Assert.Equal("Tables 7", loader.StatusLabel.Text);
            Assert.Equal("Tables 7", loader.StatusStripLabel.Text);
            loader.LogWriter.Close();
        }

        [Fact]
        public void WriteLog_ListViewTakesStatusWithAlternateGreenRows()
        {
            EsedbMailboxLoader loader = new EsedbMailboxLoader { LogFilePath = Path.Combine(TestDb.TempFolder(), "run.log"), ItemListView = new ListView() };
            loader.StatusLabel = new Label { Text = "untouched" };
            loader.WriteLog("one " + ConversionHelpers.ri());
            loader.WriteLog("two");
            loader.WriteLog(ConversionHelpers.rp() + "three");
            ListView.ListViewItemCollection items = loader.ItemListView.Items;
            // Entries go to the list view with ri() and rp() taken out.
            Assert.Equal(new[] { "one ", "two", "three" }, items.Cast<ListViewItem>().Select(i => i.Text));
            // Only the first and third rows are expected in green.
            Assert.Equal(Color.Green, items[0].ForeColor);
            Assert.NotEqual(Color.Green, items[1].ForeColor);
            Assert.Equal(Color.Green, items[2].ForeColor);
            // With a list view set, the status label is left as it was.
            Assert.Equal("untouched", loader.StatusLabel.Text);
            loader.LogWriter.Close();
        }

        [Fact]
        public void WriteLog_FromWorkerThread_GoesThroughControlThread()
        {
            // One loader writes to a list view and the other to labels, so the worker reaches both
            // kinds of control.
            EsedbMailboxLoader lister = new EsedbMailboxLoader { LogFilePath = Path.Combine(TestDb.TempFolder(), "a.log"), ItemListView = new ListView() };
            EsedbMailboxLoader labeller = new EsedbMailboxLoader { LogFilePath = Path.Combine(TestDb.TempFolder(), "b.log"), StatusLabel = new Label() };
            labeller.StatusStripLabel = new ToolStripStatusLabel();
            Assert.NotEqual(IntPtr.Zero, lister.ItemListView.Handle);
            Assert.NotEqual(IntPtr.Zero, labeller.StatusLabel.Handle);
            // Handles made on this thread: the worker's calls go through Invoke, pumped here.
            Thread worker = new Thread(() =>
            {
                lister.WriteLog("first" + ConversionHelpers.ri());
                lister.WriteLog("second");
                labeller.WriteLog("label " + ConversionHelpers.rp() + "text");
            });
            worker.IsBackground = true;
            worker.Start();
            DateTime limit = DateTime.Now.AddSeconds(20);
            // DoEvents runs the Invoke calls the worker queued; without it the worker would wait
            // for ever. The 20-second limit turns that wait into a failed IsAlive check.
            while (worker.IsAlive && DateTime.Now < limit)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.False(worker.IsAlive);
            ListView.ListViewItemCollection items = lister.ItemListView.Items;
            Assert.Equal(new[] { "first", "second" }, items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal(Color.Green, items[0].ForeColor);
            Assert.NotEqual(Color.Green, items[1].ForeColor);
            Assert.Equal("label text", labeller.StatusLabel.Text);
            Assert.Equal("label text", labeller.StatusStripLabel.Text);
            lister.LogWriter.Close();
            labeller.LogWriter.Close();
        }

        [Fact]
        public void ExtractBetween_AndAt()
        {
            EsedbMailboxLoader loader = new EsedbMailboxLoader();
            string text = "To: a@b\r\nCc: c@d\r\nTo: e@f\r\n";
            // The first "To:" is used and the result is trimmed, so " a@b" before the first line
            // end comes out as "a@b".
            Assert.Equal("a@b", loader.ExtractBetween(text, "To:", "\r\n"));
            Assert.Equal("c@d", loader.ExtractBetween(text, "Cc:", "\r\n"));
            // An empty start marker reads from the beginning of the text.
            Assert.Equal("To: a@b", loader.ExtractBetween(text, "", "\r\n"));
            // An empty end marker reads to the end of the text, and the trailing line end is
            // trimmed off.
            Assert.Equal("e@f", loader.ExtractBetween(text, "Cc: c@d\r\nTo:", ""));
            // A missing start or end marker gives an empty string.
            Assert.Equal("", loader.ExtractBetween(text, "Bcc:", "\r\n"));
            Assert.Equal("", loader.ExtractBetween(text, "To:", "|"));

            int end;
            // end is the index where the end marker was found: "To: a@b" fills indices 0 to 6, so
            // the "\r\n" starts at 7.
            Assert.Equal("a@b", loader.ExtractBetweenAt(text, "To:", "\r\n", 0, out end));
            Assert.Equal(7, end);
            // Searching from 7 skips the first To: and finds the second, whose "\r\n" sits at 25,
            // the text length of 27 less 2.
            Assert.Equal("e@f", loader.ExtractBetweenAt(text, "To:", "\r\n", end, out end));
            Assert.Equal(text.Length - 2, end);
            // There is no Cc: after 25, so the result is empty and end is reset to 0.
            Assert.Equal("", loader.ExtractBetweenAt(text, "Cc:", "\r\n", end, out end));
            Assert.Equal(0, end);
            // With an empty end marker, end is the text length.
            Assert.Equal("e@f", loader.ExtractBetweenAt(text, "Cc: c@d\r\nTo:", "", 0, out end));
            Assert.Equal(text.Length, end);
            Assert.Equal("", loader.ExtractBetweenAt(text, "To:", "|", 0, out end));
            Assert.Equal(0, end);
        }

        [Fact]
        public void SanitizeFileName_AndChunk()
        {
            string xo = ConversionHelpers.xo();
            // Each invalid character is replaced on its own, so "\0/" gives two xo() in a row.
            Assert.Equal("in" + xo + "box" + xo + xo + "x", new EsedbMailboxLoader().SanitizeFileName("in/box\0/x"));

            // Only whole chunks are returned: "abcdefghij" in threes gives three chunks and drops
            // "j", and "ab" gives none.
            Assert.Equal(new[] { "abc", "def", "ghi" }, StringExtensions.Chunk("abcdefghij", 3));
            Assert.Empty(StringExtensions.Chunk("ab", 3));
            // Empty or null text and a size of 0 each throw ArgumentException.
            Assert.Throws<ArgumentException>(() => StringExtensions.Chunk("", 2));
            Assert.Throws<ArgumentException>(() => StringExtensions.Chunk(null, 2));
            Assert.Throws<ArgumentException>(() => StringExtensions.Chunk("abc", 0));
        }
    }
}
