/*
 * Builds in-memory DataSet tables in three layouts: the 2003/2007 per-folder table, the 2010
 * header table and the 2013-2019 S_MESSAGES table. Each test fills rows through Row, then opens an
 * EsedbMailboxLoader over the data with TestDb.Open. Tables and rows are all added before the
 * loader is opened. It then checks the MailBoxMessageHeader lists that GetMessageHeaders,
 * LoadMessageHeaders, ListMailboxMessages and ListFolderMessages return: ids and their order,
 * sender text, subjects, dates and attachment flags. Other tests check that rows are filtered by
 * folder id and message class, and that an empty table, a missing table or a null folder gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using a;
using Esedb.Mailbox;
using vsplclsapi;
using Xunit;

namespace Esedb.Mailbox.Tests
{
    /// <summary>Job 2.9: a folder's message list through GetMessageHeaders and the three readers.</summary>
    public class MessageListTests
    {
        /// <summary>
        /// Upper-case hex text of the folder id under test; rows store TestDb.Hex of it, and the
        /// 2013 test shows that its lower-case form matches nothing.
        /// </summary>
        private const string FolderId = "0A00000000000001";
        /// <summary>
        /// Rows stored under this id share the table with FolderId rows and must never appear in
        /// the FolderId lists.
        /// </summary>
        private const string OtherFolderId = "0B00000000000001";
        /// <summary>
        /// Sent and Created are kept distinct so that a date read from the wrong column shows up as
        /// a mismatch; both are stored as their ToFileTimeUtc tick counts.
        /// </summary>
        private static readonly DateTime Sent = new DateTime(2007, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        private static readonly DateTime Created = new DateTime(2006, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// Takes alternating column names and values, so nameValues needs an even length: an odd
        /// one makes nameValues[i + 1] throw IndexOutOfRangeException. A name missing from the
        /// table makes the DataRow indexer throw. Columns not named are left unset, which the
        /// fallback tests rely on.
        /// </summary>
        private static void Row(DataTable table, params object[] nameValues)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                row[(string)nameValues[i]] = nameValues[i + 1];
            }
            table.Rows.Add(row);
        }

        /// <summary>
        /// Byte-array columns such as sender addresses and names receive text through this helper
        /// as UTF-8 bytes.
        /// </summary>
        private static byte[] Utf8(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>
        /// Only folder_id and table_name are set. For 2003 the table_name is the per-folder table's
        /// name; for 2010 and 2013 it is the mailbox id that selects the table.
        /// </summary>
        private static MailboxFolder Folder(string folderId, string tableName) => new MailboxFolder { folder_id = folderId, table_name = tableName };

        /// <summary>
        /// Keeps the returned order, so the sequence assertions check order as well as which rows
        /// were kept.
        /// </summary>
        private static List<string> Ids(List<MailBoxMessageHeader> headers) => headers.Select(h => h.message_header_id).ToList();

        /// <summary>
        /// Adds every name as a column of the same type, using TestDb.Column.
        /// </summary>
        private static void Columns(DataTable table, Type type, params string[] names)
        {
            foreach (string name in names)
            {
                TestDb.Column(table, name, type);
            }
        }

        // 2003/2007: the per-folder table with the HEADER_2003_2007_COLUMN columns.
        private static DataTable Table2003(DataSet data, string name)
        {
            // The names handed straight to TestDb.Table are the ones the tests fill with strings.
            // The byte[], bool and long columns are added after it with explicit types, so the
            // stored values keep those types.
            DataTable table = TestDb.Table(data, name, ConversionHelpers.tw(), ConversionHelpers.tx(), ConversionHelpers.ty(),
                ConversionHelpers.ks(), ConversionHelpers.uh(), ConversionHelpers.ui(), ConversionHelpers.uj());
            Columns(table, typeof(byte[]), ConversionHelpers.tv(), ConversionHelpers.ua(), ConversionHelpers.ub(), ConversionHelpers.uc());
            Columns(table, typeof(bool), ConversionHelpers.tz());
            Columns(table, typeof(long), ConversionHelpers.mn(), ConversionHelpers.ud(), ConversionHelpers.ue(), ConversionHelpers.uf(), ConversionHelpers.ug());
            return table;
        }

        // 2010: the header table; ListTables takes its id (the mailbox id) from the 2nd and 3rd parts.
        private static DataTable Table2010(DataSet data)
        {
            // The table name ends in "-0A-00000000000001". Joining its parts "0A" and
            // "00000000000001" gives "0A00000000000001", which is the table_name the 2010 tests
            // pass. "0A00000000000002" matches no table.
            DataTable table = TestDb.Table(data, ConversionHelpers.pm() + ConversionHelpers.xl() + "-0A-00000000000001",
                Props.MESSAGE_CLASS_STR, Props.SENDER_EMAIL_ADDRESS, Props.MESSAGE_SENDER, Props.MESSAGE_SUBJECT_NW,
                Props.MESSAGE_SUBJECT, Props.NORMALIZED_SUBJECT, Props.MESSAGE_BODY, Props.EXTRACTED_TEXT);
            Columns(table, typeof(byte[]), Props.HEADER_EFBB, Props.MESSAGE_ENTRY_ID, Props.MESSAGE_SENDER_ADDRESS,
                Props.MESSAGE_SENDER_NAME, Props.FILE_UNDER);
            Columns(table, typeof(bool), Props.MESSAGE_ATTACHMENTS);
            Columns(table, typeof(long), Props.MESSAGE_CLIENT_SUBMIT_TIME, Props.MESSAGE_DELIVERY_TIME,
                Props.LAST_MODIFICATION_TIME, Props.CREATION_TIME);
            return table;
        }

        // 2013-2019: the S_MESSAGES table of a mailbox, optionally with the folder-id index.
        private static DataTable Table2013(DataSet data, string mailboxId, bool index)
        {
            // The name is S_MESSAGES plus the mailbox id, so "101" and "102" are separate tables
            // that a folder reaches through its table_name.
            DataTable table = TestDb.Table(data, Props.S_MESSAGES + mailboxId, Props.ROW_MESSAGE_CLASS, Props.ROW_MESSAGE_TRANSPORT_HEADERS);
            Columns(table, typeof(byte[]), Props.ROW_MESSAGE_FOLDER_ID, Props.ROW_MESSAGE_SENDER_EMAIL_ADDRESS, Props.ROW_MESSAGE_TO,
                Props.ROW_MESSAGE_CONTENT_HW, Props.ROW_MESSAGE_SENT_TIMELOCAL, Props.ROW_MESSAGE_SENT_TIMEGMT, Props.ROW_MESSAGE_CREATION_TIME);
            Columns(table, typeof(int), Props.ROW_MESSAGE_ENTRYID);
            Columns(table, typeof(bool), Props.ROW_MESSAGE_ATTACHMENT);
            if (index)
            {
                // The index is named Props.DAMAGED and built over the folder-id column.
                // ListFolderMessages finds nothing in a table without it, as the seek test shows.
                TestDb.Index(table, Props.DAMAGED, Props.ROW_MESSAGE_FOLDER_ID);
            }
            return table;
        }

        // MIME header text as ParseMimeHeaders splits it: name, zc(), value, jq() between headers.
        private static byte[] Mime(params string[] nameValues)
        {
            // Integer division pairs the arguments. For example, Mime("A", "1", "B", "2") gives
            // "A" + zc() + "1" + jq() + "B" + zc() + "2". An unpaired trailing name would be
            // dropped.
            return Utf8(string.Join(ConversionHelpers.jq(), Enumerable.Range(0, nameValues.Length / 2)
                .Select(i => nameValues[2 * i] + ConversionHelpers.zc() + nameValues[2 * i + 1])));
        }

        /// <summary>
        /// A single full row in the 2003 table; every checked field comes from its own column, with
        /// no fallback used.
        /// </summary>
        [Fact]
        public void GetMessageHeaders2003ReadsTheFolderTable()
        {
            DataSet data = TestDb.New(4096);
            DataTable table = Table2003(data, "Folder26");
            string senders = "alice" + ConversionHelpers.sx() + "example.com";
            Row(table, ConversionHelpers.tv(), TestDb.Hex("0A0B0C0D"), ConversionHelpers.tw(), "IPM.Note", ConversionHelpers.tx(), "Alice",
                ConversionHelpers.ty(), senders, ConversionHelpers.ks(), "See you at noon", ConversionHelpers.tz(), true,
                ConversionHelpers.mn(), Sent.ToFileTimeUtc(), ConversionHelpers.uh(), "IPM.Note", ConversionHelpers.ui(), "Lunch",
                ConversionHelpers.uj(), "Friday");
            EsedbMailboxLoader loader = TestDb.Open(data);

            // The second argument is null in every GetMessageHeaders call here; Assert.Single also
            // fails if the row were dropped or duplicated.
            MailBoxMessageHeader header = Assert.Single(loader.GetMessageHeaders(Folder(FolderId, "Folder26"), null));

            Assert.Equal("0A0B0C0D", header.message_header_id);
            Assert.Equal("IPM.Note", header.message_type);
            // The expected sender puts the tx() name first and the ty() list between ga() and
            // gc().
            Assert.Equal("Alice" + ConversionHelpers.ga() + senders + ConversionHelpers.gc(), header.message_from);
            // The subject joins the ui() and uj() values with gf() between them.
            Assert.Equal("Lunch" + ConversionHelpers.gf() + "Friday", header.message_subject);
            // The long in mn() is expected back through DateTime.FromFileTime, which gives local
            // time, and then through the current culture's ToString.
            Assert.Equal(DateTime.FromFileTime(Sent.ToFileTimeUtc()).ToString(), header.message_date);
            // The bool column comes back as its ToString text, "True" or "False".
            Assert.Equal("True", header.message_hasattachment);
            Assert.Equal("See you at noon", header.short_body);
        }

        [Fact]
        public void LoadMessageHeadersFallsBackForSenderAndDate()
        {
            DataSet data = TestDb.New(4096);
            DataTable table = Table2003(data, "Folder26");
            // long.MaxValue lies beyond the range DateTime.FromFileTime accepts, so a column
            // holding it cannot yield a date.
            long never = long.MaxValue;
            long first = Sent.ToFileTimeUtc();
            long last = Created.ToFileTimeUtc();
            string bob = "bob" + ConversionHelpers.sx() + "example.com";
            string carol = "carol" + ConversionHelpers.sx() + "example.org";
            // Empty ty(): the display text comes from ua() (tx() is dropped), the list from ub().
            // A date column formatting to empty (long.MaxValue) falls through to the next one.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("01"), ConversionHelpers.tx(), "Ignored", ConversionHelpers.ua(), Utf8("Bob"),
                ConversionHelpers.ub(), Utf8(bob), ConversionHelpers.mn(), never, ConversionHelpers.ud(), first, ConversionHelpers.uj(), "Only suffix");
            // A list without sx() is replaced by ub(), then by uc(); the date comes from the last column.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("02"), ConversionHelpers.tx(), "Carol", ConversionHelpers.ty(), "carol",
                ConversionHelpers.ub(), Utf8("nobody"), ConversionHelpers.uc(), Utf8(carol), ConversionHelpers.mn(), never, ConversionHelpers.ud(), never,
                ConversionHelpers.ue(), never, ConversionHelpers.uf(), never, ConversionHelpers.ug(), last);
            // Text already holding ga(): an invalid address with no valid candidate is replaced by the list.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("03"), ConversionHelpers.tx(), "Eve" + ConversionHelpers.ga() + "old" + ConversionHelpers.gc(),
                ConversionHelpers.ty(), "eve", ConversionHelpers.uc(), Utf8("nobody"), ConversionHelpers.mn(), first);
            // Text without ga(): a list lacking sx() is not appended.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("04"), ConversionHelpers.tx(), "Gus", ConversionHelpers.ty(), "gus",
                ConversionHelpers.uc(), Utf8("nobody"), ConversionHelpers.mn(), first);
            // Nothing between ga() and gc(), as in a bounce: the list goes in between them.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("05"), ConversionHelpers.tx(), "Bounce" + ConversionHelpers.ga() + ConversionHelpers.gc(),
                ConversionHelpers.ty(), "mailer", ConversionHelpers.uc(), Utf8("nobody"), ConversionHelpers.mn(), first);
            EsedbMailboxLoader loader = TestDb.Open(data);

            List<MailBoxMessageHeader> headers = loader.LoadMessageHeaders(Folder(FolderId, "Folder26"));

            // All five rows are kept, in insertion order, even though each of them lacks one or
            // more of the columns that the first test filled.
            Assert.Equal(new[] { "01", "02", "03", "04", "05" }, Ids(headers));
            Assert.Equal("Bob" + ConversionHelpers.ga() + bob + ConversionHelpers.gc(), headers[0].message_from);
            // In the first row mn() holds never, so the date comes from ud(), which holds first.
            Assert.Equal(DateTime.FromFileTime(first).ToString(), headers[0].message_date);
            Assert.Equal("Only suffix", headers[0].message_subject);
            Assert.Equal("Carol" + ConversionHelpers.ga() + carol + ConversionHelpers.gc(), headers[1].message_from);
            // In the second row mn() through uf() all hold never, so only ug() is left to give the
            // date.
            Assert.Equal(DateTime.FromFileTime(last).ToString(), headers[1].message_date);
            Assert.Equal("Eve" + ConversionHelpers.ga() + "nobody" + ConversionHelpers.gc(), headers[2].message_from);
            // The fourth row keeps its tx() text as it is, with no list appended.
            Assert.Equal("Gus", headers[3].message_from);
            Assert.Equal("Bounce" + ConversionHelpers.ga() + "nobody" + ConversionHelpers.gc(), headers[4].message_from);
        }

        /// <summary>
        /// Type and class are checked separately. Row 01 is dropped for its uk() type, 03 for its
        /// vn() type, and 04 for its vo() class written in upper case. Row 05 keeps vo() only as
        /// its type, so it passes with class IPM.Task. That leaves 02 and 05.
        /// </summary>
        [Fact]
        public void LoadMessageHeadersLeavesOutListedTypesAndClass()
        {
            DataSet data = TestDb.New(4096);
            DataTable table = Table2003(data, "Folder26");
            Row(table, ConversionHelpers.tv(), TestDb.Hex("01"), ConversionHelpers.tw(), ConversionHelpers.uk(), ConversionHelpers.uh(), "IPM.Note");
            Row(table, ConversionHelpers.tv(), TestDb.Hex("02"), ConversionHelpers.tw(), "IPM.Note", ConversionHelpers.uh(), "IPM.Note");
            Row(table, ConversionHelpers.tv(), TestDb.Hex("03"), ConversionHelpers.tw(), ConversionHelpers.vn(), ConversionHelpers.uh(), "IPM.Note");
            // The class is compared lower-cased.
            Row(table, ConversionHelpers.tv(), TestDb.Hex("04"), ConversionHelpers.tw(), "IPM.Note", ConversionHelpers.uh(), ConversionHelpers.vo().ToUpper());
            Row(table, ConversionHelpers.tv(), TestDb.Hex("05"), ConversionHelpers.tw(), ConversionHelpers.vo(), ConversionHelpers.uh(), "IPM.Task");
            EsedbMailboxLoader loader = TestDb.Open(data);

            Assert.Equal(new[] { "02", "05" }, Ids(loader.LoadMessageHeaders(Folder(FolderId, "Folder26"))));
        }

        [Fact]
        public void GetMessageHeaders2010ReadsTheHeaderTable()
        {
            DataSet data = TestDb.New(16384);
            DataTable table = Table2010(data);
            // HEADER_EFBB carries the folder id bytes that the row is matched against.
            // CREATION_TIME is set to 1 but is not expected anywhere, because the subject is
            // present.
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("01020304"), Props.MESSAGE_CLASS_STR, "IPM.Note",
                Props.SENDER_EMAIL_ADDRESS, "alice@example.com", Props.MESSAGE_SENDER, "Alice <alice@example.com>", Props.MESSAGE_ATTACHMENTS, false,
                Props.MESSAGE_CLIENT_SUBMIT_TIME, Sent.ToFileTimeUtc(), Props.MESSAGE_SUBJECT_NW, "Budget", Props.EXTRACTED_TEXT, "Numbers inside",
                Props.MESSAGE_BODY, "Please review", Props.CREATION_TIME, 1L);
            EsedbMailboxLoader loader = TestDb.Open(data);

            // The 2010 tree builder stores the mailbox id in table_name.
            MailBoxMessageHeader header = Assert.Single(loader.GetMessageHeaders(Folder(FolderId, "0A00000000000001"), null));

            Assert.Equal(FolderId, header.message_folder_id);
            // The header id is the hex form of MESSAGE_ENTRY_ID's bytes.
            Assert.Equal("01020304", header.message_header_id);
            Assert.Equal("IPM.Note", header.message_type);
            // The sender joins SENDER_EMAIL_ADDRESS and MESSAGE_SENDER, with SENDER_NAME_START and
            // SENDER_NAME_END around the second part.
            Assert.Equal("alice@example.com" + Props.SENDER_NAME_START + "Alice <alice@example.com>" + Props.SENDER_NAME_END, header.message_from);
            // The subject is MESSAGE_SUBJECT_NW, then HTML_LINE, then EXTRACTED_TEXT. The body
            // text goes to short_body instead.
            Assert.Equal("Budget" + Props.HTML_LINE + "Numbers inside", header.message_subject);
            Assert.Equal(DateTime.FromFileTime(Sent.ToFileTimeUtc()).ToString(), header.message_date);
            Assert.Equal("False", header.message_hasattachment);
            Assert.Equal("Please review", header.short_body);
        }

        [Fact]
        public void ListMailboxMessagesKeepsTheFolderRowsAndFillsFallbacks()
        {
            DataSet data = TestDb.New(16384);
            DataTable table = Table2010(data);
            long never = long.MaxValue;
            long modified = Created.ToFileTimeUtc();
            // Row 09 belongs to OtherFolderId; rows 10 and 11 are in the folder but carry the
            // classes MSG_NOTE and MSG_REPORT_SMIME. None of the three is expected in the result.
            Row(table, Props.HEADER_EFBB, TestDb.Hex(OtherFolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("09"), Props.MESSAGE_CLASS_STR, "IPM.Note");
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("10"), Props.MESSAGE_CLASS_STR, Props.MSG_NOTE);
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("11"), Props.MESSAGE_CLASS_STR, Props.MSG_REPORT_SMIME);
            // Sender address and name from the hex columns; date from the last of the three.
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("02"), Props.MESSAGE_CLASS_STR, "IPM.Note",
                Props.MESSAGE_SENDER_ADDRESS, Utf8("bob@example.com"), Props.MESSAGE_SENDER, "Bob", Props.MESSAGE_SENDER_NAME, Utf8("Bob <bob@example.com>"),
                Props.MESSAGE_CLIENT_SUBMIT_TIME, never, Props.MESSAGE_DELIVERY_TIME, never, Props.LAST_MODIFICATION_TIME, modified,
                Props.MESSAGE_SUBJECT, "Minutes", Props.EXTRACTED_TEXT, "Notes");
            // A class only the 2013 list leaves out is kept; a name without "<" is not appended.
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("03"), Props.MESSAGE_CLASS_STR, Props.MSG_SCHEDULE_MR,
                Props.SENDER_EMAIL_ADDRESS, "carol@example.com", Props.FILE_UNDER, Utf8("Carol Smith"), Props.MESSAGE_CLIENT_SUBMIT_TIME, modified,
                Props.NORMALIZED_SUBJECT, "Agenda");
            // No subject and no text: the raw creation time.
            Row(table, Props.HEADER_EFBB, TestDb.Hex(FolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("04"), Props.MESSAGE_CLASS_STR, "IPM.Note",
                Props.MESSAGE_CLIENT_SUBMIT_TIME, modified, Props.CREATION_TIME, modified);
            EsedbMailboxLoader loader = TestDb.Open(data);

            List<MailBoxMessageHeader> headers = loader.ListMailboxMessages(Folder(FolderId, "0A00000000000001"), null);

            // Only 02, 03 and 04 are left, in insertion order, after the folder and class
            // filtering.
            Assert.Equal(new[] { "02", "03", "04" }, Ids(headers));
            Assert.Equal("bob@example.com" + Props.SENDER_NAME_START + "Bob <bob@example.com>" + Props.SENDER_NAME_END, headers[0].message_from);
            // MESSAGE_CLIENT_SUBMIT_TIME and MESSAGE_DELIVERY_TIME both hold never, so
            // LAST_MODIFICATION_TIME gives the date.
            Assert.Equal(DateTime.FromFileTime(modified).ToString(), headers[0].message_date);
            Assert.Equal("Minutes" + Props.HTML_LINE + "Notes", headers[0].message_subject);
            // FILE_UNDER holds "Carol Smith", which has no "<", so the sender stays as the bare
            // address.
            Assert.Equal("carol@example.com", headers[1].message_from);
            // NORMALIZED_SUBJECT stands in for the missing subject, and HTML_LINE is still
            // appended even though no text follows it.
            Assert.Equal("Agenda" + Props.HTML_LINE, headers[1].message_subject);
            // modified.ToString() is the decimal tick count, not a formatted date.
            Assert.Equal(modified.ToString(), headers[2].message_subject);
        }

        [Fact]
        public void GetMessageHeaders2013ParsesTheMimeHeaders()
        {
            DataSet data = TestDb.New(32768);
            DataTable table = Table2013(data, "101", true);
            // The entry id is an int, and the two dates are 8-byte BitConverter forms of file
            // times rather than longs.
            Row(table, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, 42, Props.ROW_MESSAGE_CLASS, "IPM.Note",
                Props.ROW_MESSAGE_ATTACHMENT, true, Props.ROW_MESSAGE_SENT_TIMELOCAL, BitConverter.GetBytes(Sent.ToFileTimeUtc()),
                Props.ROW_MESSAGE_CREATION_TIME, BitConverter.GetBytes(Created.ToFileTimeUtc()),
                Props.ROW_MESSAGE_CONTENT_HW, Mime(Props.HEADER_SUBJECT, "Status update", Props.HEADER_FROM, "Alice <alice@example.com>",
                    Props.HEADER_EX, "bob@example.com", Props.HEADER_CONTENT_TYPE, "carol@example.com", Props.HEADER_CREATED_DATE, "dave@example.com"));
            EsedbMailboxLoader loader = TestDb.Open(data);
            // The 2013 tree builder stores the mailbox id in table_name.
            MailboxFolder folder = Folder(FolderId, "101");

            MailBoxMessageHeader header = Assert.Single(loader.GetMessageHeaders(folder, null));

            Assert.Equal(FolderId, header.message_folder_id);
            Assert.Equal("42", header.message_header_id);
            Assert.Equal("IPM.Note", header.message_type);
            Assert.Equal("True", header.message_hasattachment);
            Assert.Equal("Status update", header.message_subject);
            Assert.Equal("Alice <alice@example.com>", header.message_from);
            Assert.Equal("bob@example.com", header.message_to);
            Assert.Equal("carol@example.com", header.message_cc);
            Assert.Equal("dave@example.com", header.message_bcc);
            // The 2013 dates are expected through DateTime.FromFileTimeUtc, not through the
            // local-time FromFileTime used by the older layouts.
            Assert.Equal(DateTime.FromFileTimeUtc(Sent.ToFileTimeUtc()).ToString(), header.message_date);
            Assert.Equal(DateTime.FromFileTimeUtc(Created.ToFileTimeUtc()).ToString(), header.message_createddate);
            // tr()/ts() take the same reader; any other SystemPath lists nothing.
            loader.SystemPath = ConversionHelpers.ts();
            Assert.Equal("42", Assert.Single(loader.GetMessageHeaders(folder, null)).message_header_id);
            // After SystemPath is set to fp(), the same folder and table give an empty list.
            loader.SystemPath = ConversionHelpers.fp();
            Assert.Empty(loader.GetMessageHeaders(folder, null));
        }

        [Fact]
        public void ListFolderMessagesFallsBackToTheSenderColumn()
        {
            DataSet data = TestDb.New(32768);
            DataTable table = Table2013(data, "101", true);
            // No From or Subject header: From comes from AddSenderHeaders on the sender column, the
            // subject from its <title> through ExtractHeaderText, with "RE: " removed.
            string sender = ConversionHelpers.gb() + ConversionHelpers.gd() + ConversionHelpers.gm() + "alice@example.com" + ConversionHelpers.re()
                + "\0" + "<html><title>RE: Plans</title>";
            // The transport-headers value "[EXT]" comes out as a prefix on the subject that is
            // taken from the title.
            Row(table, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, 7, Props.ROW_MESSAGE_CLASS, "IPM.Note",
                Props.ROW_MESSAGE_SENDER_EMAIL_ADDRESS, Utf8(sender), Props.ROW_MESSAGE_TRANSPORT_HEADERS, "[EXT]",
                Props.ROW_MESSAGE_SENT_TIMELOCAL, TestDb.Hex("01020304"), Props.ROW_MESSAGE_SENT_TIMEGMT, BitConverter.GetBytes(Sent.ToFileTimeUtc()));
            EsedbMailboxLoader loader = TestDb.Open(data);

            MailBoxMessageHeader header = Assert.Single(loader.ListFolderMessages(Folder(FolderId, "101")));

            Assert.Equal("alice@example.com", header.message_from);
            Assert.Equal("[EXT]Plans", header.message_subject);
            // A local time that is not 8 bytes counts as missing; the GMT one is used.
            Assert.Equal(DateTime.FromFileTimeUtc(Sent.ToFileTimeUtc()).ToString(), header.message_date);
            // The row has no creation-time value, so message_createddate is the empty string
            // rather than null.
            Assert.Equal(string.Empty, header.message_createddate);
        }

        [Fact]
        public void ListFolderMessagesMergesTheToList()
        {
            DataSet data = TestDb.New(32768);
            DataTable table = Table2013(data, "101", true);
            // The To column holds an "SMTP:"-prefixed address; the merged lists below show it with
            // the prefix removed.
            byte[] smtp = Utf8("SMTP:bob@example.com");
            // A marked entry ("<" and ">") wins over plain ones.
            Row(table, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, 1, Props.ROW_MESSAGE_CLASS, "IPM.Note",
                Props.ROW_MESSAGE_TO, smtp, Props.ROW_MESSAGE_CONTENT_HW, Mime(Props.HEADER_EX, "Amy <amy@example.com>"));
            // Plain entries are joined with COMMA_STR, and the To header takes the merged list.
            Row(table, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, 2, Props.ROW_MESSAGE_CLASS, "IPM.Note",
                Props.ROW_MESSAGE_TO, smtp, Props.ROW_MESSAGE_CONTENT_HW, Mime(Props.HEADER_EX, "amy@example.com"));
            // No To header: the list holds only the recipients found, and a To header is added.
            Row(table, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, 3, Props.ROW_MESSAGE_CLASS, "IPM.Note",
                Props.ROW_MESSAGE_TO, smtp);
            EsedbMailboxLoader loader = TestDb.Open(data);

            List<MailBoxMessageHeader> headers = loader.ListFolderMessages(Folder(FolderId, "101"));

            Assert.Equal(new[] { "1", "2", "3" }, Ids(headers));
            // The last character of the appended separator is cut (ExtractAddresses, EsedbMailboxLoader.MessageLists.cs).
            Assert.Equal("Amy <amy@example.com>" + Props.COMMA_STR.Substring(0, Props.COMMA_STR.Length - 1), headers[0].message_to);
            string merged = "amy@example.com" + Props.COMMA_STR + "bob@example.com";
            Assert.Equal(merged, headers[1].message_to);
            // Header2013Info is updated as well, so the To header's stored value equals the merged
            // message_to.
            Assert.Equal(merged, headers[1].Header2013Info.Single(h => h.propertyName == Props.HEADER_EX).propertyValue);
            Assert.Equal("bob@example.com", headers[2].message_to);
            Assert.Equal(headers[2].message_to, headers[2].Header2013Info.Single(h => h.propertyName == Props.HEADER_EX).propertyValue);
        }

        [Fact]
        public void ListFolderMessagesSeeksTheFolderIndexAndLeavesOutClasses()
        {
            DataSet data = TestDb.New(32768);
            DataTable indexed = Table2013(data, "101", true);
            DataTable plain = Table2013(data, "102", false);
            // Rows 2, 3 and 4 carry classes that are left out, so only entry ids 1 (IPM.Note) and
            // 5 (IPM.Appointment) come back.
            string[] classes = { "IPM.Note", Props.MSG_SCHEDULE_MR, "IPM.Configuration.Custom", "IPM.Note.Rules.Custom", "IPM.Appointment" };
            for (int i = 0; i < classes.Length; i++)
            {
                Row(indexed, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, i + 1, Props.ROW_MESSAGE_CLASS, classes[i]);
                Row(plain, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(FolderId), Props.ROW_MESSAGE_ENTRYID, i + 1, Props.ROW_MESSAGE_CLASS, classes[i]);
            }
            // These two rows exist only in the indexed table, under other folder ids, and the seek
            // on FolderId must skip them.
            Row(indexed, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex(OtherFolderId), Props.ROW_MESSAGE_ENTRYID, 8, Props.ROW_MESSAGE_CLASS, "IPM.Note");
            Row(indexed, Props.ROW_MESSAGE_FOLDER_ID, TestDb.Hex("0900000000000001"), Props.ROW_MESSAGE_ENTRYID, 9, Props.ROW_MESSAGE_CLASS, "IPM.Note");
            EsedbMailboxLoader loader = TestDb.Open(data);

            Assert.Equal(new[] { "1", "5" }, Ids(loader.ListFolderMessages(Folder(FolderId, "101"))));
            // The key text must match the hex form exactly, and a table without the index gives nothing.
            Assert.Empty(loader.ListFolderMessages(Folder(FolderId.ToLower(), "101")));
            // Table "102" holds the same five FolderId rows but has no index, so nothing is
            // returned.
            Assert.Empty(loader.ListFolderMessages(Folder(FolderId, "102")));
        }

        [Fact]
        public void EmptyFolderAndMissingTableGiveEmptyLists()
        {
            DataSet data2003 = TestDb.New(4096);
            // The 2003 table exists but has no rows; "Folder27" names a table that does not exist;
            // a null folder gives an empty list rather than throwing.
            Table2003(data2003, "Folder26");
            EsedbMailboxLoader loader = TestDb.Open(data2003);
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "Folder26"), null));
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "Folder27"), null));
            Assert.Empty(loader.GetMessageHeaders(null, null));

            DataSet data2010 = TestDb.New(16384);
            // The only 2010 row belongs to OtherFolderId, and "0A00000000000002" names no header
            // table.
            Row(Table2010(data2010), Props.HEADER_EFBB, TestDb.Hex(OtherFolderId), Props.MESSAGE_ENTRY_ID, TestDb.Hex("09"));
            loader = TestDb.Open(data2010);
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "0A00000000000001"), null));
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "0A00000000000002"), null));

            DataSet data2013 = TestDb.New(32768);
            // The 2013 table for "101" has no rows, and no table is built for "102".
            Table2013(data2013, "101", true);
            loader = TestDb.Open(data2013);
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "101"), null));
            Assert.Empty(loader.GetMessageHeaders(Folder(FolderId, "102"), null));
        }
    }
}
