/*
 * Tests an opened EsedbMailboxLoader: key refusal in TryOpen, table listing with rebuilt ids and
 * log lines, layout flags chosen from table names, header parsing by the external tool, column
 * lookup, keyed and ranged row reads, text formatting per column type, root object lookup, mailbox
 * names and closing. Each fact builds its own DataSet, saves it to fresh temp folders and opens it
 * through TestDb.Open, which attaches the file and runs ListTables before the test sees the
 * loader. The private helpers read a column's text out of returned records, and OpenRows with
 * RowColumns gives the row-reading facts one shared three-column, three-index table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using a;
using Esedb.Mailbox;
using Microsoft.Isam.Esent.Interop;
using vsplclsapi;
using Xunit;

namespace Esedb.Mailbox.Tests
{
    public class OpenAndTablesTests
    {
        /// <summary>
        /// A record holds one hashtable per requested column, so this returns the first value
        /// stored under the column, or null when no hashtable has it; for example, rows {wu():
        /// "0B"}, {number: "2"}, {text: "row1"} give "row1" for "text".
        /// </summary>
        private static string Get(Esedb_Data_Rows record, string column)
        {
            foreach (Hashtable row in record.Rows)
            {
                if (row.ContainsKey(column))
                {
                    return (string)row[column];
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the records' order, with a null entry for each record lacking the column.
        /// </summary>
        private static List<string> Values(List<Esedb_Data_Rows> records, string column)
        {
            return records.Select(r => Get(r, column)).ToList();
        }

        /// <summary>
        /// Repeats tu() count times, giving an empty string for zero; the expected table ids use
        /// twelve copies.
        /// </summary>
        private static string Pad(int count)
        {
            return string.Concat(Enumerable.Repeat(ConversionHelpers.tu(), count));
        }

        /// <summary>A table "rows" with a binary key, a 32-bit key and a text value, in the given key order.</summary>
        private static EsedbMailboxLoader OpenRows(params string[] keys)
        {
            // Page size 8192 makes TestDb.Open set SystemPath to fr().
            DataSet ds = TestDb.New(8192);
            DataTable table = TestDb.Table(ds, "rows");
            TestDb.Column(table, ConversionHelpers.wu(), typeof(byte[]));
            TestDb.Column(table, "number", typeof(int));
            TestDb.Column(table, "text", typeof(string));
            // Both tk() and zw() index the wu() binary column, and qe() indexes number, so one
            // table serves the exact-match, ranged, filtered and numeric reads.
            TestDb.Index(table, ConversionHelpers.tk(), ConversionHelpers.wu());
            TestDb.Index(table, ConversionHelpers.zw(), ConversionHelpers.wu());
            TestDb.Index(table, ConversionHelpers.qe(), "number");
            // Row i gets the bytes of keys[i], number i + 1 and text "row" + i, so OpenRows("03",
            // "0B", "0B", "01") gives row0 to row3 with numbers 1 to 4.
            for (int i = 0; i < keys.Length; i++)
            {
                table.Rows.Add(TestDb.Hex(keys[i]), i + 1, "row" + i);
            }
            return TestDb.Open(ds);
        }

        /// <summary>
        /// Returns null when the table is unknown, as the column lookup fact shows.
        /// </summary>
        private static List<ColumnInfo> RowColumns(EsedbMailboxLoader loader, params string[] names)
        {
            return loader.GetTableColumnInfos("rows", names);
        }

        [Fact]
        public void TryOpen_RefusesEveryOtherKey_AndLeavesTheLoaderAsItWas()
        {
            // This loader has a saved database and a page size but has never been opened.
            EsedbMailboxLoader fresh = new EsedbMailboxLoader();
            fresh.DatabasePath = TestDb.Save(TestDb.New(8192));
            fresh.PageSize = 8192;
            fresh.LogFilePath = Path.Combine(TestDb.TempFolder(), "loader.log");
            // A wrong key, an empty key and a null key must each be refused.
            Assert.All(new[] { "wrong key", "", null }, key => Assert.False(fresh.TryOpen(key)));
            // After the refusals no handle, table list, error or layout path is set, only
            // DatabasePath keeps its value, and no log file has been created.
            Assert.False(fresh.IsOpen);
            Assert.Null(fresh.Session);
            Assert.Null(fresh.Instance);
            Assert.Null(fresh.Tables);
            Assert.Null(fresh.LastError);
            Assert.Null(fresh.SourcePath);
            Assert.Null(fresh.SystemPath);
            Assert.Null(fresh.LogDirectory);
            Assert.NotNull(fresh.DatabasePath);
            Assert.False(File.Exists(fresh.LogFilePath));

            // A refused key on an open loader must not close it or replace its Session.
            EsedbMailboxLoader open = TestDb.Open(TestDb.New(8192));
            Session session = open.Session;
            Assert.False(open.TryOpen("wrong key"));
            Assert.True(open.IsOpen);
            Assert.Same(session, open.Session);
            Assert.NotNull(open.DatabasePath);
        }

        [Fact]
        public void ListTables_ListsEveryTableWithRebuiltIds_AndWritesAStatusLinePerTable()
        {
            DataSet ds = TestDb.New(8192);
            string plain = "plain";
            // The names pair first parts with xl(): a short one, one behind a pm() prefix with a
            // middle number, one followed by extra hex text, and a four-digit one.
            string shortId = "7-" + ConversionHelpers.xl();
            string middleId = ConversionHelpers.pm() + "-42-" + ConversionHelpers.xl();
            string widened = "3-" + ConversionHelpers.xl() + "0123456789AB";
            string longFirst = "1234-" + ConversionHelpers.xl();
            string[] names = { plain, shortId, middleId, widened, longFirst };
            foreach (string name in names)
            {
                TestDb.Table(ds, name, "c");
            }
            EsedbMailboxLoader loader = TestDb.Open(ds);

            // The listed tables start with a vq() entry ahead of the tables added here, which keep
            // their order.
            Assert.Equal(new[] { ConversionHelpers.vq() }.Concat(names), loader.Tables.Select(t => t.Table_Name));
            // Worked ids: "7-" + xl() loses the dash and gains twelve tu() copies, the pm() prefix
            // is dropped from the middle id, the widened id gains one leading tu(), and "1234"
            // takes no padding; the plain name and vq() get no id.
            Assert.Equal(new string[]
            {
                null, null,
                "7" + Pad(12) + ConversionHelpers.xl(),
                "42" + Pad(12) + ConversionHelpers.xl(),
                ConversionHelpers.tu() + "3" + ConversionHelpers.xl() + "0123456789AB",
                "1234" + ConversionHelpers.xl(),
            }, loader.Tables.Select(t => t.table_id));
            // None of the looked-for tables exists, so the defaults set by TestDb.Open stay.
            Assert.Equal(ConversionHelpers.fp(), loader.LogDirectory);
            Assert.Equal(ConversionHelpers.fr(), loader.SystemPath);

            // The loader's writer still holds the log open.
            string[] log;
            using (StreamReader reader = new StreamReader(new FileStream(loader.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Splitting on Environment.NewLine can leave an empty last entry; the checks below
                // count only lines that match.
                log = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            }
            // The abm() line is written once per listing, and each added table gets one abq() line
            // in table order, with none for the vq() entry.
            Assert.Equal(1, log.Count(l => l == ConversionHelpers.abm()));
            Assert.Equal(names.Select(n => ConversionHelpers.abq() + n), log.Where(l => l.StartsWith(ConversionHelpers.abq())));

            // With a ListView assigned, a second listing rebuilds Tables to the same count instead
            // of appending, and the view receives the same lines as items.
            loader.ItemListView = new ListView();
            loader.ListTables();
            Assert.Equal(names.Length + 1, loader.Tables.Count);
            Assert.Equal(new[] { ConversionHelpers.abm() }.Concat(names.Select(n => ConversionHelpers.abq() + n)),
                loader.ItemListView.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void ListTables_SetsTheLayoutFlags_OnlyForTheTablesItLooksFor()
        {
            // A name that only begins with xp() does not set the flags, so the match is on the
            // whole name.
            DataSet near = TestDb.New(8192);
            TestDb.Table(near, ConversionHelpers.xp() + "s", "c");
            EsedbMailboxLoader nearLoader = TestDb.Open(near);
            Assert.Equal(ConversionHelpers.fp(), nearLoader.LogDirectory);
            Assert.Equal(ConversionHelpers.fr(), nearLoader.SystemPath);

            DataSet found = TestDb.New(8192);
            TestDb.Table(found, ConversionHelpers.xp(), "c");
            // The upper-cased abp() sits inside a longer name, so this table is found by
            // containment; together with the exact xp() table it switches both paths although the
            // page size is 8192.
            TestDb.Table(found, "x" + ConversionHelpers.abp().ToUpper() + "1", "c");
            EsedbMailboxLoader loader = TestDb.Open(found);
            Assert.Equal(ConversionHelpers.abo(), loader.LogDirectory);
            Assert.Equal(ConversionHelpers.fs(), loader.SystemPath);
            // Three counts the vq() entry plus the two added tables.
            Assert.Equal(3, loader.Tables.Count);
        }

        [Fact]
        public void RunExternalTool_TakesSourcePathFromTheHeaderDump_AndLeavesPageSize()
        {
            DataSet ds = TestDb.New(8192);
            // The header dump is expected to carry this format version into SourcePath.
            ds.ExtendedProperties["FormatVersion"] = "0x620,17";
            EsedbMailboxLoader loader = TestDb.Open(ds);
            // Set away from the file's 8192 so that any change by the tool would show.
            loader.PageSize = 4096;
            loader.RunExternalTool();
            // HEADER_EFFS (tn()) is in neither line, so the whole trimmed line is taken: the page
            // size line does not parse and PageSize stays.
            Assert.Equal(Props.PYG_SCHEMA_VER + ": 0x620,17", loader.SourcePath);
            Assert.Equal(4096, loader.PageSize);
        }

        [Fact]
        public void RunExternalTool_ToolFailingOrNotStarting_LeavesPageSizeAndSourcePath()
        {
            EsedbMailboxLoader loader = TestDb.Open(TestDb.New(8192));
            loader.SourcePath = "before";
            // With the database file missing the call returns without throwing and changes neither
            // value.
            loader.DatabasePath = Path.Combine(TestDb.TempFolder(), "missing.edb");
            loader.RunExternalTool();
            Assert.Equal("before", loader.SourcePath);
            Assert.Equal(8192, loader.PageSize);

            // A real file again, so only the missing tool can stop the run.
            loader.DatabasePath = TestDb.Save(TestDb.New(8192));
            // The tool can't be found: Mono looks in the current directory (the runner's output
            // folder, where esentutl.exe is built) and then PATH, so both point at an empty folder.
            string path = Environment.GetEnvironmentVariable("PATH");
            string current = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable("PATH", TestDb.TempFolder());
            Environment.CurrentDirectory = TestDb.TempFolder();
            try
            {
                loader.RunExternalTool();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.CurrentDirectory = current;
            }
            Assert.Equal("before", loader.SourcePath);
            Assert.Equal(8192, loader.PageSize);
        }

        [Fact]
        public void GetTableColumnInfos_KeepsTheNamedColumnsInTableOrder()
        {
            EsedbMailboxLoader loader = OpenRows("01");
            // "missing" is not in the table and "NUMBER" differs only in case, so both are
            // dropped; the result follows the table's column order, not the requested order.
            List<ColumnInfo> columns = loader.GetTableColumnInfos("rows", new[] { "text", "missing", "NUMBER", ConversionHelpers.wu() });
            Assert.Equal(new[] { ConversionHelpers.wu(), "text" }, columns.Select(c => c.Name));
            // A byte[] column reads as Binary and a string column as Text.
            Assert.Equal(new[] { JET_coltyp.Binary, JET_coltyp.Text }, columns.Select(c => c.Coltyp).ToArray());
            // An unknown table and the fi() name both give null rather than an empty list.
            Assert.Null(loader.GetTableColumnInfos("no such table", new[] { "text" }));
            Assert.Null(loader.GetTableColumnInfos(ConversionHelpers.fi(), new[] { "text" }));
        }

        [Fact]
        public void ReadTableRows_ReadsTheFirstRecordEqualToTheKey()
        {
            EsedbMailboxLoader loader = OpenRows("03", "0B", "0B", "01");
            List<ColumnInfo> columns = RowColumns(loader, ConversionHelpers.wu(), "number", "text");
            // Two rows share key 0B; the first in index order is row1, number 2.
            Esedb_Data_Rows record = loader.ReadTableRows("rows", columns, true, ConversionHelpers.tk(), "0B");
            Assert.Equal(new[] { "0B", "2", "row1" }, new[] { ConversionHelpers.wu(), "number", "text" }.Select(c => Get(record, c)));
            // One hashtable per requested column.
            Assert.Equal(3, record.Rows.Count);
            // "02" has no exact match, so the read gives null instead of the next key.
            Assert.Null(loader.ReadTableRows("rows", columns, true, ConversionHelpers.tk(), "02"));

            // The qe() index takes the key as a 32-bit number.
            Esedb_Data_Rows byNumber = loader.ReadTableRows("rows", columns, true, ConversionHelpers.qe(), "4");
            Assert.Equal("01", Get(byNumber, ConversionHelpers.wu()));
            Assert.Null(loader.ReadTableRows("rows", columns, true, ConversionHelpers.qe(), "9"));
        }

        [Fact]
        public void ReadTableRows2_ScansTheTable_OrReadsFromTheKeyToTheEndOfTheIndex()
        {
            EsedbMailboxLoader loader = OpenRows("03", "01", "04", "02");
            List<ColumnInfo> columns = RowColumns(loader, ConversionHelpers.wu(), "text");
            // With no index the rows come back in insertion order.
            List<Esedb_Data_Rows> all = loader.ReadTableRows2("rows", columns, false, ConversionHelpers.fi(), ConversionHelpers.fi());
            Assert.Equal(new[] { "row0", "row1", "row2", "row3" }, Values(all, "text"));
            Assert.Equal(new[] { "03", "01", "04", "02" }, Values(all, ConversionHelpers.wu()));

            // Index order is 01, 02, 03, 04, so reading from "02" drops only the 01 row.
            List<Esedb_Data_Rows> fromKey = loader.ReadTableRows2("rows", columns, true, ConversionHelpers.tk(), "02");
            Assert.Equal(new[] { "02", "03", "04" }, Values(fromKey, ConversionHelpers.wu()));
            // A key past the last entry gives an empty list, while an unknown table gives null.
            Assert.Empty(loader.ReadTableRows2("rows", columns, true, ConversionHelpers.tk(), "05"));
            Assert.Null(loader.ReadTableRows2("no such table", columns, false, ConversionHelpers.fi(), ConversionHelpers.fi()));
        }

        [Fact]
        public void ReadTableRows2_FolderIndexKeepsOnlyTheFolderIdsRows()
        {
            // Rows: row0 0A0C, row1 0A0B, row2 0A0A, row3 0A0B.
            EsedbMailboxLoader loader = OpenRows("0A0C", "0A0B", "0A0A", "0A0B");
            List<ColumnInfo> columns = RowColumns(loader, ConversionHelpers.wu(), "text");
            // Index order from 0A0B is row1, row3, row0; the filter drops row0, whose key differs.
            List<Esedb_Data_Rows> folder = loader.ReadTableRows2("rows", columns, true, ConversionHelpers.zw(), "0A0B");
            Assert.Equal(new[] { "row1", "row3" }, Values(folder, "text"));
            // The kept rows are matched on the column's hex text, so lower-case hex keeps none.
            Assert.Empty(loader.ReadTableRows2("rows", columns, true, ConversionHelpers.zw(), "0a0b"));
            // Without the wu() column nothing is filtered: every row from the key on is read.
            List<Esedb_Data_Rows> unfiltered = loader.ReadTableRows2("rows", RowColumns(loader, "text"), true, ConversionHelpers.zw(), "0A0B");
            // row2 (0A0A) lies before the key, and the equal keys keep insertion order.
            Assert.Equal(new[] { "row1", "row3", "row0" }, Values(unfiltered, "text"));
        }

        [Fact]
        public void ReadRowColumns_GivesEachColumnTypeItsText()
        {
            // Fixed values make the expected strings exact.
            DateTime date = new DateTime(2019, 3, 4, 5, 6, 7);
            Guid guid = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            DataSet ds = TestDb.New(8192);
            DataTable table = TestDb.Table(ds, "types");
            TestDb.Column(table, "bit", typeof(bool));
            TestDb.Column(table, "currency", typeof(long));
            // Same DataType as the currency column, so the coltyp tells the two apart.
            TestDb.Column(table, "longlong", typeof(long), "LongLong");
            TestDb.Column(table, "double", typeof(double));
            TestDb.Column(table, "single", typeof(float));
            TestDb.Column(table, "long", typeof(int));
            TestDb.Column(table, "short", typeof(short));
            TestDb.Column(table, "byte", typeof(byte));
            TestDb.Column(table, "date", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
            TestDb.Column(table, "ushort", typeof(ushort));
            TestDb.Column(table, "uint", typeof(uint));
            TestDb.Column(table, "guid", typeof(Guid));
            TestDb.Column(table, "binary", typeof(byte[]));
            TestDb.Column(table, "ascii", typeof(string));
            // Long text with code page 1200 must keep the non-Latin character.
            TestDb.Column(table, "memo", typeof(string), "LongText", 1200);
            // Binary data under fixed-size types: an empty array under Bit and one byte under
            // Long.
            TestDb.Column(table, "badbit", typeof(byte[]), "Bit");
            TestDb.Column(table, "badlong", typeof(byte[]), "Long");
            table.Rows.Add(true, 1234567890123L, -42L, 2.5, 0.25f, -7, (short)300, (byte)200, date, (ushort)65000,
                4000000000u, guid, TestDb.Hex("0AFF00"), "Caf\u00e9", "Caf\u00e9 \u4e2d", new byte[0], new byte[] { 1 });
            // The second row has every field empty.
            table.Rows.Add(table.NewRow());
            EsedbMailboxLoader loader = TestDb.Open(ds);
            string[] names = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            List<ColumnInfo> columns = loader.GetTableColumnInfos("types", names);

            List<Esedb_Data_Rows> rows = loader.ReadTableRows2("types", columns, false, ConversionHelpers.fi(), ConversionHelpers.fi());
            // The doubles, float and date use their ToString text, and the two mismatched fields
            // give abg() and an empty string.
            Assert.Equal(new[]
            {
                "True", "1234567890123", "-42", 2.5.ToString(), 0.25f.ToString(), "-7", "300", "200", date.ToString(),
                "65000", "4000000000", guid.ToString(), "0AFF00", "Caf\u00e9", "Caf\u00e9 \u4e2d", ConversionHelpers.abg(), "",
            }, names.Select(n => Get(rows[0], n)));
            // Empty fields: the signed numbers and Bit read as zero or false, the rest as no text.
            Assert.Equal(new[] { "False", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "False", "0" },
                names.Select(n => Get(rows[1], n)));

            // With SystemPath set to ft() the date column reads as the hex of the stored OLE
            // Automation date bytes instead of a formatted date.
            loader.SystemPath = ConversionHelpers.ft();
            rows = loader.ReadTableRows2("types", columns, false, ConversionHelpers.fi(), ConversionHelpers.fi());
            // Formats each BitConverter byte as two upper-case hex digits, in array order.
            string rawDate = string.Concat(BitConverter.GetBytes(date.ToOADate()).Select(b => b.ToString("X2")));
            Assert.Equal(rawDate, Get(rows[0], "date"));

            // Null table and columns give an empty list, not null.
            Assert.Empty(loader.ReadRowColumns(null, null));
        }

        [Fact]
        public void FindRootObjectId_TakesTheCandidateUnderTheMarkedParent()
        {
            DataSet ds = TestDb.New(8192);
            // The vq() table carries the vr(), vt() and tl() string columns.
            DataTable objects = TestDb.Table(ds, ConversionHelpers.vq(), ConversionHelpers.vr(), ConversionHelpers.vt(), ConversionHelpers.tl());
            // Two vu() candidates under parents P1 and P2, one vs() row under P2, and an unrelated
            // row also under P2; only the candidate sharing the vs() row's parent is expected.
            objects.Rows.Add(ConversionHelpers.vu(), "P1", "ROOT-1");
            objects.Rows.Add(ConversionHelpers.vu(), "P2", "ROOT-2");
            objects.Rows.Add(ConversionHelpers.vs(), "P2", "PARENT");
            objects.Rows.Add("other", "P2", "OTHER");
            EsedbMailboxLoader loader = TestDb.Open(ds);
            Assert.Equal("ROOT-2", loader.FindRootObjectId());

            // A Tables list without the entry: GetTableInfo opens the table by its name instead.
            loader.Tables = new List<Esedb_table_info>();
            Assert.Equal("ROOT-2", loader.FindRootObjectId());
            // A null Tables list makes the lookup fall back to vp().
            loader.Tables = null;
            Assert.Equal(ConversionHelpers.vp(), loader.FindRootObjectId());

            EsedbMailboxLoader without = TestDb.Open(TestDb.New(8192));
            // Without the vq() table the result is vp() as well.
            Assert.Equal(ConversionHelpers.vp(), without.FindRootObjectId());
        }

        [Fact]
        public void GetMailboxName_FirstMatchingId_ElseTheLayoutDefault()
        {
            EsedbMailboxLoader loader = TestDb.Open(TestDb.New(8192));
            // With no Mailboxes list the name is vv().
            Assert.Equal(ConversionHelpers.vv(), loader.GetMailboxName("M1"));
            loader.Mailboxes = new List<vsplclsapi.Mailbox>
            {
                new vsplclsapi.Mailbox { mailbox_id = "M1", mailbox_name = "Alice" },
                new vsplclsapi.Mailbox { mailbox_id = "M2", mailbox_name = "Bob" },
                new vsplclsapi.Mailbox { mailbox_id = "M2", mailbox_name = "Bob again" },
            };
            // Two entries share M2; the first in list order wins.
            Assert.Equal("Bob", loader.GetMailboxName("M2"));
            Assert.Equal(ConversionHelpers.vv(), loader.GetMailboxName("M3"));
            // After LogDirectory changes to abo(), an unknown id gives fi() instead of vv(), while
            // known ids still resolve.
            loader.LogDirectory = ConversionHelpers.abo();
            Assert.Equal(ConversionHelpers.fi(), loader.GetMailboxName("M3"));
            Assert.Equal("Alice", loader.GetMailboxName("M1"));
        }

        [Fact]
        public void CloseDatabase_ReleasesSessionAndInstance_AndAgainOrUnopenedDoesNothing()
        {
            EsedbMailboxLoader loader = TestDb.Open(TestDb.New(8192));
            // After closing, listing throws and no Session can be made on the instance, yet IsOpen
            // stays true.
            loader.CloseDatabase();
            Assert.ThrowsAny<Exception>(() => loader.ListTables());
            Assert.ThrowsAny<Exception>(() => new Session(loader.Instance));
            Assert.True(loader.IsOpen);
            // A second close must not throw.
            loader.CloseDatabase();
            Assert.True(loader.IsOpen);

            EsedbMailboxLoader unopened = new EsedbMailboxLoader();
            // Closing a loader that was never opened must not throw or set a session.
            unopened.CloseDatabase();
            Assert.False(unopened.IsOpen);
            Assert.Null(unopened.Session);
        }
    }
}
