/*
 * Builds small in-memory DataSet databases through TestDb, opens an EsedbMailboxLoader over each,
 * and checks the mailbox and folder nodes it hangs under a "db" node, together with its Mailboxes
 * and MailboxFolders lists. Rows are given as '|'-separated strings that Rows splits into column
 * values, and trees are compared as the bracketed text Tree renders. Open sets the loader and root
 * fields each test uses. xUnit makes a fresh class instance for every test, so nothing carries
 * over, and Dispose closes the loader's database afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using a;
using vsplclsapi;
using Xunit;
using CH = a.ConversionHelpers;

namespace Esedb.Mailbox.Tests
{
    using Mailbox = vsplclsapi.Mailbox;

    /// <summary>
    /// Issue 9: mailboxes and folder trees in the 2003/2007, 2010 and 2013–2019 layouts, and the
    /// rules the trees rest on (hidden and lifted folders, childless folders, icons, names,
    /// mailbox detection, calls from another thread).
    /// </summary>
    public class FolderTreeTests : IDisposable
    {
        /// <summary>
        /// Rows fills values by position, so each row string below lists its values in the order of
        /// the column array it is used with.
        /// </summary>
        private static readonly string[] Mailbox2003 = { CH.mp(), CH.xj() };
        private static readonly string[] Mailbox2013 = { CH.wx(), CH.xr(), CH.wz() };
        private static readonly string[] Folder2003 = { CH.xh(), CH.xi(), CH.xj(), CH.mp(), CH.xk() };
        private static readonly string[] Folder2013 = { CH.wu(), CH.wv(), CH.wx(), CH.wy(), CH.wz() };
        /// <summary>
        /// Folders whose parent is Top hang directly below their mailbox; a folder named Lifted
        /// gets no node, and its children move up onto the mailbox.
        /// </summary>
        private static readonly string Top = CH.vw();
        private static readonly string Lifted = CH.yb();
        private const string FolderId = "1A0000000000001F";
        // A table ListTables can split: its id is FolderId and its name holds the derived "26" + xl() + "1F".
        private static readonly string FolderTable = "1A000000-0000001F-26" + CH.xl() + "1F";

        private EsedbMailboxLoader loader;
        private TreeNode root;

        public void Dispose()
        {
            // loader stays null when a test never calls Open, as the SanitizeFileName test does
            // not.
            if (loader != null)
            {
                loader.CloseDatabase();
            }
        }

        private static DataSet Db(int pageSize, string table, string[] columns, params string[] rows)
        {
            DataSet data = TestDb.New(pageSize);
            Rows(data, table, columns, rows);
            return data;
        }

        /// <summary>
        /// Each string is split on '|' into values in column order, and empty parts become empty
        /// strings. So "A5||M5|Ed|" has an empty second value and an empty fifth one; a row with
        /// more parts than columns makes Rows.Add throw.
        /// </summary>
        private static void Rows(DataSet data, string table, string[] columns, params string[] rows)
        {
            DataTable dataTable = TestDb.Table(data, table, columns);
            foreach (string row in rows)
            {
                dataTable.Rows.Add(row.Split('|'));
            }
        }

        private void Open(DataSet data)
        {
            loader = TestDb.Open(data);
            // Every expected Tree() string therefore begins with db.
            root = loader.FolderTree.Nodes.Add("db");
        }

        /// <summary>Node text with its children in brackets, depth first.</summary>
        private static string Tree(TreeNode node)
        {
            List<string> children = node.Nodes.Cast<TreeNode>().Select(Tree).ToList();
            // A leaf gives its text alone, so a db node holding Alice, which holds Inbox and
            // Other, gives "db(Alice(Inbox,Other))".
            return children.Count == 0 ? node.Text : node.Text + "(" + string.Join(",", children) + ")";
        }

        private static MailboxFolder Folder(Mailbox mailbox, string id)
        {
            // Single throws when no folder, or more than one, has the id, so each lookup also
            // checks that the id occurs once.
            return mailbox.FolderList.Single(f => f.folder_id == id);
        }

        [Fact]
        public void LoadMailboxesReadsThe2003ColumnsAndCleansAndCutsNames()
        {
            // 62 characters. The expected name replaces '/' with xo() first and only then cuts to
            // 60 characters, so the cut falls on the cleaned name.
            string longName = new string('a', 59) + "/zz";
            Open(Db(4096, CH.xp(), Mailbox2003, "Ann" + CH.xc() + "e" + CH.xb() + "Lee" + CH.xq() + "/x|M1", longName + "|M2"));
            loader.LoadMailboxes(root);
            string first = "Anne" + CH.xl() + "Lee" + CH.xo() + "x";
            string second = (new string('a', 59) + CH.xo() + "zz").Substring(0, 60);
            Assert.Equal("db(" + first + "," + second + ")", Tree(root));
            Assert.Equal(new[] { first, second }, loader.Mailboxes.Select(m => m.mailbox_name));
            Assert.Equal(new[] { "M1", "M2" }, loader.Mailboxes.Select(m => m.mailbox_id));
            // RootMailBoxNode is the very node added for that mailbox, in row order.
            Assert.Same(root.Nodes[1], loader.Mailboxes[1].RootMailBoxNode);
            // LoadMailboxes also expands the node it was given.
            Assert.True(root.IsExpanded);
        }

        [Fact]
        public void LoadMailboxesReadsThe2013ColumnsWithCounts()
        {
            DataSet data = TestDb.New(32768);
            // The table carries both column sets. The expected id M7 and count 12 come from the
            // 2013 columns, so Old and X9 are not read.
            Rows(data, CH.xp(), Mailbox2013.Concat(Mailbox2003).ToArray(), "Ann" + CH.xq() + CH.xb() + "Lee|M7|12|Old|X9");
            Open(data);
            loader.LoadMailboxes(root);
            Assert.Equal("db(Ann" + CH.xl() + "Lee)", Tree(root));
            Mailbox mailbox = loader.Mailboxes.Single();
            Assert.Equal(new[] { "M7", "12" }, new[] { mailbox.mailbox_id, mailbox.message_count });
            Assert.Same(root.Nodes[0], mailbox.RootMailBoxNode);
        }

        [Fact]
        public void BuildMailboxTreeHangsFoldersUnderMailboxesAndCachesTheList()
        {
            DataSet data = Db(8192, CH.xp(), Mailbox2003, "Alice|M1", "Bob|M2");
            Rows(data, CH.xg(), Folder2003, FolderId + "|" + Top + "|M1|" + Lifted + "|",
                "00000000000000AB|" + FolderId + "|M1|In" + CH.xa() + "box" + CH.xe() + "|",
                "S1|00000000000000AB|M1|Su/b|", "O1|" + Top + "|M1|Other|",
                "Y2|" + Top + "|M2|" + Lifted + "|", "D2|Y2|M2|Drafts|");
            // Only FolderTable exists as a folder table, so the lookup finds it for FolderId and
            // nothing for 00000000000000AB, which gets fi().
            TestDb.Table(data, FolderTable, "c");
            Open(data);
            loader.LoadMailboxes(root);
            loader.BuildMailboxTree();
            // The children of yb() are lifted onto the mailbox; other top folders get their own node.
            Assert.Equal("db(Alice(Inbox(Su" + CH.xo() + "b),Other),Bob(Drafts))", Tree(root));
            Mailbox alice = loader.Mailboxes[0];
            // The four folders are FolderId, AB, S1 and O1; the lifted row is counted though no
            // node of its own shows in the tree.
            Assert.Equal(4, alice.FolderList.Count);
            Assert.Equal(FolderTable, Folder(alice, FolderId).table_name);
            Assert.Equal(CH.fi(), Folder(alice, "00000000000000AB").table_name);
            Assert.Equal("Alice", Folder(alice, "S1").mailbox_name);
            Assert.Same(root.Nodes[0].Nodes[0], Folder(alice, "00000000000000AB").folder_node);

            // BuildMailboxTree reuses MailboxFolders instead of reading the folder table again, so
            // the edit to the cached list shows in the next build. The nodes are cleared by hand
            // first so only that build is seen.
            List<MailboxFolder> cached = loader.MailboxFolders;
            cached.RemoveAll(f => f.folder_name == "Drafts");
            loader.Mailboxes.ForEach(m => m.RootMailBoxNode.Nodes.Clear());
            loader.BuildMailboxTree();
            Assert.Same(cached, loader.MailboxFolders);
            Assert.Equal("db(Alice(Inbox(Su" + CH.xo() + "b),Other),Bob)", Tree(root));
        }

        [Fact]
        public void LoadLegacyMailboxTreeDerivesMailboxesAndLooksUpFolderTables()
        {
            // There is no mailbox table here. The F0 row, whose parent is HEADER_EFEF, becomes the
            // mailbox Alice with id M1.
            DataSet data = Db(4096, CH.xg(), Folder2003, "F0|" + Props.HEADER_EFEF + "|M1|Alice|",
                FolderId + "|" + Top + "|M1|Inbox|", "S1|" + FolderId + "|M1|Sub|");
            TestDb.Table(data, FolderTable, "c");
            Open(data);
            loader.LoadLegacyMailboxTree(root);
            // After a second call the tree still has one Alice with one Inbox, so a repeated load
            // adds no nodes twice.
            loader.LoadLegacyMailboxTree(root);
            Assert.Equal("db(Alice(Inbox(Sub)))", Tree(root));
            Mailbox mailbox = loader.Mailboxes.Single();
            Assert.Equal("M1", mailbox.mailbox_id);
            Assert.Same(root.Nodes[0], mailbox.RootMailBoxNode);
            Assert.Equal(FolderTable, Folder(mailbox, FolderId).table_name);
            Assert.Equal(CH.fi(), Folder(mailbox, "S1").table_name);
            // No mailbox list when the folders were read, and LogDirectory is fp(): vv() stands in.
            Assert.Equal(CH.vv(), Folder(mailbox, "S1").mailbox_name);
        }

        [Fact]
        public void LoadFolderTreeDerivesTableNamesWithoutLookupAndCachesTheList()
        {
            Open(Db(4096, CH.xg(), Folder2003, "F0|" + Props.HEADER_EFFE + "|M1|Alice|",
                FolderId + "|" + Top + "|M1|Inbox|", "1A000000ABC|" + FolderId + "|M1|Sub|",
                "00000000000000AB|" + FolderId + "|M1|Old|", "S9|" + Top + "|M1|Misc|"));
            loader.LoadFolderTree(root);
            Assert.Equal("db(Alice(Inbox(Sub,Old),Misc))", Tree(root));
            Mailbox mailbox = loader.Mailboxes.Single();
            // Table names come from the folder id alone, with no lookup. The 16-character FolderId
            // gives "26" + xl() + "1F", the shorter 1A000000ABC gives "26" + xl(),
            // 00000000000000AB gives xl() + "AB", and S9 gets fi().
            Assert.Equal("26" + CH.xl() + "1F", Folder(mailbox, FolderId).table_name);
            Assert.Equal("26" + CH.xl(), Folder(mailbox, "1A000000ABC").table_name);
            Assert.Equal(CH.xl() + "AB", Folder(mailbox, "00000000000000AB").table_name);
            Assert.Equal(CH.fi(), Folder(mailbox, "S9").table_name);

            // A second call rebuilds the mailboxes and their nodes from the cache, once each.
            List<MailboxFolder> cached = loader.MailboxFolders;
            cached.RemoveAll(f => f.folder_name == "Old");
            // root still holds the first call's nodes, yet Alice appears once and RootMailBoxNode
            // is root's first node.
            loader.LoadFolderTree(root);
            Assert.Same(cached, loader.MailboxFolders);
            Assert.Equal("db(Alice(Inbox(Sub),Misc))", Tree(root));
            Assert.Same(root.Nodes[0], loader.Mailboxes.Single().RootMailBoxNode);
        }

        [Fact]
        public void LoadLegacyFoldersReadsEachMailboxFolderTableById()
        {
            DataSet data = Db(16384, CH.xp(), Mailbox2003, "Alice|ABCD1234", "Bob|EF015678");
            // ListTables gives these tables the ids ABCD1234 and EF015678 (second and third parts).
            Rows(data, CH.xm() + CH.xl() + "-ABCD-1234", Folder2003, "R1|" + Top + "|ABCD1234|" + Lifted + "|",
                "I1|R1|ABCD1234|Inbox|", "C1|I1|ABCD1234|Archive|");
            // R2 has an empty name, and Sent is expected straight under Bob, so an unnamed top
            // folder is passed over like the Lifted one.
            Rows(data, CH.xm() + CH.xl() + "-EF01-5678", Folder2003, "R2|" + Top + "|EF015678||", "S2|R2|EF015678|Sent|");
            Open(data);
            loader.LoadMailboxes(root);
            loader.LoadLegacyFolders();
            Assert.Equal("db(Alice(Inbox(Archive)),Bob(Sent))", Tree(root));
            Mailbox alice = loader.Mailboxes[0];
            // FolderList keeps the table's row order, with the lifted R1 included.
            Assert.Equal(new[] { "R1", "I1", "C1" }, alice.FolderList.Select(f => f.folder_id));
            // table_name holds the mailbox id the table was matched by, not the table's full name.
            Assert.Equal("ABCD1234", Folder(alice, "C1").table_name);
            // After the loop, MailboxFolders is the same object as the last mailbox's own list.
            Assert.Same(loader.Mailboxes[1].FolderList, loader.MailboxFolders);
        }

        [Fact]
        public void LoadModernFoldersReadsOneFolderTablePerMailbox()
        {
            DataSet data = Db(32768, CH.xp(), Mailbox2013, "Alice|M1|5", "Bob|M2|0");
            // There is one table per mailbox, named xn() plus the mailbox id, and the fifth value
            // is the message count. R1's parent is the mailbox id itself, and its Lifted name
            // moves Inbox up to Alice.
            Rows(data, CH.xn() + "M1", Folder2013, "R1|M1|" + Lifted + "||0", "I1|R1|Inbox||3", "C1|I1|Archive||2",
                "O1|" + Top + "|Other||1");
            Rows(data, CH.xn() + "M2", Folder2013, "R2|" + Top + "|||0", "S2|R2|Sent||4");
            Open(data);
            loader.LoadMailboxes(root);
            loader.LoadModernFolders();
            Assert.Equal("db(Alice(Inbox(Archive),Other),Bob(Sent))", Tree(root));
            MailboxFolder archive = Folder(loader.Mailboxes[0], "C1");
            // A folder takes its count from its own row, and takes its table name and mailbox id
            // from the mailbox whose table was read.
            Assert.Equal(new[] { "2", "M1", "M1", "Alice" }, new[] { archive.message_count, archive.table_name, archive.mailbox_id, archive.mailbox_name });
            Assert.Equal("M2", Folder(loader.Mailboxes[1], "S2").table_name);
        }

        [Fact]
        public void LoadMailboxTreePutsEveryFolderOfTheTableUnderOneMailbox()
        {
            // One table holds a mailbox row and its folders. MB's parent is HEADER_EFFF, and its
            // name "Alice;" comes out as Alice.
            Open(Db(32768, CH.wt(), Folder2013, "MB|" + Props.HEADER_EFFF + "|Alice;||", "I1|" + Top + "|Inbox||3",
                "S1|I1|Sub||1", "N1|" + Top + "|Misc||0"));
            loader.LoadMailboxTree(root);
            loader.LoadMailboxTree(root);
            Assert.Equal("db(Alice(Inbox(Sub),Misc))", Tree(root));
            Mailbox mailbox = loader.Mailboxes.Single();
            Assert.Equal(CH.ww(), mailbox.mailbox_id);
            // All four rows of the table are the mailbox's folders, the mailbox row MB included.
            Assert.Equal(4, mailbox.FolderList.Count);
            Assert.Equal(new[] { "3", CH.ww() }, new[] { Folder(mailbox, "I1").message_count, Folder(mailbox, "I1").table_name });
            Assert.Same(root.Nodes[0].Nodes[0].Nodes[0], Folder(mailbox, "S1").folder_node);
        }

        [Fact]
        public void AddMailboxTakesFoldersWithARootParentAndNoRootName()
        {
            // Mailboxes come from rows whose parent is empty or a HEADER_* value and whose name is
            // none of the ROOT_MAILBOX_STR* values. A1 to A5 qualify; A6 to A8 carry root names,
            // and the parents of A9 (EFEA) and B1 (A1) are not header values.
            Open(Db(4096, CH.xg(), Folder2003, "A1|" + Props.HEADER_EFEE + "|M1|Ann;a|", "A2|" + Props.HEADER_EFFE + "|M2|B/o;b|",
                "A3|" + Props.HEADER_EFFF + "|M3|Cy|", "A4|" + Props.HEADER_EFEF + "|M4|Di|", "A5||M5|Ed|",
                "A6|" + Props.HEADER_EFFF + "|M6|" + Props.ROOT_MAILBOX_STR_ENTRY + "|", "A7|" + Props.HEADER_EFEE + "|M7|" + Props.ROOT_MAILBOX_STR + "|",
                "A8||M8|" + Props.ROOT_MAILBOX_STR_EN + "|", "A9|EFEA|M9|Fay|", "B1|A1|M1|Gus|"));
            loader.LoadLegacyMailboxTree(root);
            // ';' is dropped and '/' becomes xo(), and the order follows the rows.
            string[] names = { "Anna", "B" + CH.xo() + "ob", "Cy", "Di", "Ed" };
            Assert.Equal(names, loader.Mailboxes.Select(m => m.mailbox_name));
            Assert.Equal(new[] { "M1", "M2", "M3", "M4", "M5" }, loader.Mailboxes.Select(m => m.mailbox_id));
            Assert.Equal("db(" + string.Join(",", names) + ")", Tree(root));
        }

        [Fact]
        public void FoldersWithHiddenNamesAreLeftOutLiftedOrKeptByChildren()
        {
            List<string> rows = new List<string> { "F0|" + Props.HEADER_EFEF + "|M1|Alice|" };
            // Each hidden name sits on its own top-level folder H0 to H8, and L1 hangs under H0 to
            // check that its subtree goes too.
            string[] hidden = { CH.xs(), CH.xt(), CH.xu(), CH.xv(), CH.xw(), CH.xx(), CH.xy(), CH.xz(), CH.ya() };
            for (int i = 0; i < hidden.Length; i++)
            {
                rows.Add("H" + i + "|" + Top + "|M1|" + hidden[i] + "|");
            }
            rows.AddRange(new[] { "L1|H0|M1|Lost|", "Y1|" + Top + "|M1|" + Lifted + "|", "I1|Y1|M1|Inbox|",
                "V1|I1|M1|" + CH.vy() + "|", "V2|I1|M1|" + CH.vz() + "|", "V3|I1|M1|" + CH.vy() + "|", "A1|V3|M1|Kept|",
                "V4|I1|M1|" + CH.vz() + "|", "B1|V4|M1|Also|", "N1|" + Top + "|M1|Misc|" });
            Open(Db(4096, CH.xg(), Folder2003, rows.ToArray()));
            loader.LoadLegacyMailboxTree(root);
            // Hidden names take their subtree along; yb() gives its children to the mailbox;
            // vy() and vz() below the top stay only with children.
            Assert.Equal("db(Alice(Inbox(" + CH.vy() + "(Kept)," + CH.vz() + "(Also)),Misc))", Tree(root));
            // A dropped folder stays in FolderList, but with no node.
            Assert.Null(Folder(loader.Mailboxes[0], "V1").folder_node);
        }

        [Fact]
        public void FolderIconsFollowClassThenNameInOrder()
        {
            // Each case gives a name, a class value and the expected image index. Upper-cased wb()
            // and wg() still match, so matching ignores case. ws() alone gives 2 but gives 4 with
            // class wa(), so the class is checked before the name. A name holding wr() then ws()
            // gives 8 rather than 2, and a name matching nothing gives 0.
            var cases = new[]
            {
                Tuple.Create("P", CH.wa(), 4), Tuple.Create("Q" + CH.wb().ToUpper(), "", 4), Tuple.Create("R", CH.wd() + ".x", 3),
                Tuple.Create("S" + CH.we(), "", 3), Tuple.Create("T", CH.wg().ToUpper(), 9), Tuple.Create("U" + CH.wk(), "", 13),
                Tuple.Create("V", CH.wm(), 7), Tuple.Create("W" + CH.wo(), "", 5), Tuple.Create("X" + CH.wq(), "", 12),
                Tuple.Create("Y" + CH.wr() + CH.ws(), "", 8), Tuple.Create("Z" + CH.ws(), "", 2), Tuple.Create(CH.ws(), CH.wa(), 4),
                Tuple.Create("Plain", "", 0),
            };
            // Every case row hangs from Top, with its name in the third column and its class value
            // in the fourth.
            List<string> rows = new List<string> { "MB|" + Props.HEADER_EFEE + "|Box||" };
            rows.AddRange(cases.Select((c, i) => "F" + i + "|" + Top + "|" + c.Item1 + "|" + c.Item2 + "|"));
            // A child of the Plain folder F12 shows that nested folders get icons too.
            rows.Add("C1|F12|N" + CH.wn() + "||");
            Open(Db(32768, CH.wt(), Folder2013, rows.ToArray()));
            loader.LoadMailboxTree(root);
            TreeNode box = root.Nodes[0];
            Assert.Equal(cases.Select(c => c.Item1 + ":" + c.Item3), box.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + n.ImageIndex));
            Assert.Equal(cases.Select(c => c.Item3), box.Nodes.Cast<TreeNode>().Select(n => n.SelectedImageIndex));
            TreeNode nested = box.Nodes[12].Nodes[0];
            Assert.Equal("N" + CH.wn() + ":5", nested.Text + ":" + nested.ImageIndex);
        }

        [Fact]
        public void SanitizeFileNameReplacesEachInvalidCharacter()
        {
            EsedbMailboxLoader plain = new EsedbMailboxLoader();
            Assert.Equal("a" + CH.xo() + "b", plain.SanitizeFileName("a/b"));
            // Each invalid character is replaced on its own, '\0' as well as '/', the last
            // character included.
            Assert.Equal("x" + CH.xo() + CH.xo() + "y" + CH.xo(), plain.SanitizeFileName("x/\0y/"));
            Assert.Equal("Inbox", plain.SanitizeFileName("Inbox"));
        }

        [Fact]
        public void TreeJobsCalledFromAnotherThreadGoThroughInvoke()
        {
            DataSet data = Db(4096, CH.xp(), Mailbox2003, "Alice|M1");
            Rows(data, CH.xg(), Folder2003, "F0|" + Props.HEADER_EFEF + "|M1|Alice|", "Y1|" + Top + "|M1|" + Lifted + "|",
                "I1|Y1|M1|Inbox|", "S1|I1|M1|Sub|", "O1|" + Top + "|M1|Other|");
            Open(data);
            TreeView tree = loader.FolderTree;
            // Reading Handle creates it here: the test thread owns the control from now on.
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            TreeNode legacy = tree.Nodes.Add("legacy");
            bool invokeRequired = false;
            // An exception on the worker would not fail the test by itself, so it is kept here and
            // checked after the join.
            Exception error = null;
            // The worker calls the loader while the test thread owns the control. Its tree work
            // has to reach that thread through Invoke, which only runs while the loop below pumps
            // messages.
            Thread worker = new Thread(() =>
            {
                try
                {
                    invokeRequired = tree.InvokeRequired;
                    loader.LoadMailboxes(root);
                    loader.BuildMailboxTree();
                    // With both lists null, the legacy load starts from nothing and builds its
                    // mailbox from the F0 row, under the legacy node.
                    loader.MailboxFolders = null;
                    loader.Mailboxes = null;
                    loader.LoadLegacyMailboxTree(legacy);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // A hung worker then cannot keep the test process alive.
            worker.IsBackground = true;
            worker.Start();
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            // Join waits 10 ms at a time, and between waits DoEvents runs the queued Invoke calls,
            // without which the worker would block for good. The 30-second deadline turns a hang
            // into a failure.
            while (!worker.Join(10))
            {
                Application.DoEvents();
                Assert.True(DateTime.UtcNow < deadline, "the worker did not finish");
            }
            Assert.Null(error);
            Assert.True(invokeRequired);
            Assert.Equal("db(Alice(Inbox(Sub),Other))", Tree(root));
            Assert.Equal("legacy(Alice(Inbox(Sub),Other))", Tree(legacy));
            Assert.Same(legacy.Nodes[0], loader.Mailboxes.Single().RootMailBoxNode);
        }
    }
}
