/*
 * Reads mailbox and folder tables out of an ESE database through GetTableInfo,
 * GetTableColumnInfos, ReadTableRows2 and GetRowValue, turning each row into a Mailbox or
 * MailboxFolder and adding matching nodes to WinForms tree views. LoadMailboxes fills the shared
 * Mailboxes list and puts one node per mailbox under a given root. A folder loader
 * (BuildMailboxTree, LoadLegacyFolders or LoadModernFolders) then reads folder rows, cleans their
 * names, stores a folder list on each mailbox and hangs the folders under that mailbox's node
 * through AddMailboxFolderNodes and AddChildFolderNodes. The folder loaders walk Mailboxes, so
 * LoadMailboxes has to run first or their tree work does nothing. The rest of the code cuts values
 * out of MIME header text into MimeHeader lists, adds a string to a list once, and makes names
 * usable as file names.
 */
namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// function for extracting mailbox folder subfolder list for office 2003 - 2007       
        /// </summary>
        public void BuildMailboxTree()
        {
            // MailboxFolders is only read from the database while it is null. A second call reuses
            // the list built by the first call and goes straight to the tree step below. Set the
            // field to null to force a fresh read.
            if (this.MailboxFolders == null)
            {
                // The list is created before the table lookup. If the lookup below fails,
                // MailboxFolders stays empty but non-null, so later calls will not try the read
                // again.
                this.MailboxFolders = new System.Collections.Generic.List<vsplclsapi.MailboxFolder>();
                // The folder table is found by the name from xg(), with fi() as the second
                // argument. A null result skips the whole row-reading block and leaves the empty
                // list in place.
                vsplclsapi.Esedb_table_info folderTableInfo = this.GetTableInfo(a.ConversionHelpers.xg(), a.ConversionHelpers.fi());
                if (folderTableInfo != null)
                {
                    // Column names come from the comma-separated FOLDER_20032007_COLUMN constant,
                    // split into an array. A null column list skips every row.
                    System.Collections.Generic.List<Microsoft.Isam.Esent.Interop.ColumnInfo> folder20032007Table = this.GetTableColumnInfos(folderTableInfo.Table_Name, vsplclsapi.DatabaseHeaderInfo.FOLDER_20032007_COLUMN.Split(new char[]
                    {
                        ','
                    }));
                    if (folder20032007Table != null)
                    {
                        // The rows are read with the column infos found above. Each
                        // Esedb_Data_Rows carries its column values as a list of Hashtables, and
                        // GetRowValue picks a value out of that list by column name.
                        System.Collections.Generic.List<vsplclsapi.Esedb_Data_Rows> folder20032007RowInfo = this.ReadTableRows2(folderTableInfo.Table_Name, folder20032007Table, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (folder20032007RowInfo != null)
                        {
                            foreach (vsplclsapi.Esedb_Data_Rows esedb_Data_Rows in folder20032007RowInfo)
                            {
                                // A MailboxFolder is created for every row, but it is only filled
                                // and added when the row's Rows list is non-null.
                                vsplclsapi.MailboxFolder mailboxFolder = new vsplclsapi.MailboxFolder();
                                System.Collections.Generic.List<System.Collections.Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    string folderId = this.GetRowValue(a.ConversionHelpers.xh(), rows);
                                    string parentFolderId = this.GetRowValue(a.ConversionHelpers.xi(), rows);
                                    string mailboxId = this.GetRowValue(a.ConversionHelpers.xj(), rows);
                                    string folderName = this.GetRowValue(a.ConversionHelpers.mp(), rows);
                                    string folder_class = this.GetRowValue(a.ConversionHelpers.xk(), rows);
                                    // The mailbox name is looked up from the mailbox id stored in
                                    // the folder row, not from the Mailboxes list.
                                    string mailboxName = this.GetMailboxName(mailboxId);
                                    // tableName starts as fi() and keeps that value when folderId
                                    // is null or shorter than 8 characters.
                                    string tableName = a.ConversionHelpers.fi();
                                    if (!string.IsNullOrEmpty(mailboxName))
                                    {
                                        // new char[1] holds one default char, so this strips
                                        // trailing '\0' characters from the looked-up name. Only
                                        // this loader trims the name this way.
                                        mailboxName = mailboxName.TrimEnd(new char[1]);
                                    }
                                    if (folderId != null)
                                    {
                                        string text = a.ConversionHelpers.fi();
                                        string text2 = a.ConversionHelpers.fi();
                                        // The folder id is treated as hex text. Its first 8
                                        // characters give the first part of the table name and
                                        // characters 8 to 15 give the second part.
                                        if (folderId.Length >= 8)
                                        {
                                            if (folderId.Length >= 8)
                                            {
                                                // The first 8 characters lose their trailing '0's
                                                // and are parsed as hex into a decimal string. For
                                                // example, "1A000000" becomes "1A" and then "26". If
                                                // all 8 characters are '0', text ends up empty and
                                                // is not parsed. Characters that are not hex digits
                                                // make int.Parse throw a FormatException, which
                                                // nothing here catches.
                                                text = folderId.Substring(0, 8);
                                                text = text.TrimEnd(new char[]
                                                {
                                                    '0'
                                                });
                                                if (!string.IsNullOrEmpty(text))
                                                {
                                                    text = int.Parse(text, System.Globalization.NumberStyles.HexNumber).ToString();
                                                }
                                            }
                                            // The second part is only taken when folderId has at
                                            // least 16 characters; otherwise text2 keeps fi().
                                            // Leading '0's are trimmed and the rest stays as hex
                                            // text, so "0000002F" becomes "2F".
                                            if (folderId.Length >= 16)
                                            {
                                                text2 = folderId.Substring(8, 8);
                                                text2 = text2.TrimStart(new char[]
                                                {
                                                    '0'
                                                });
                                            }
                                            // The two parts are joined with xl() between them.
                                            // With the examples above, this is "26" + xl() + "2F".
                                            tableName = text + a.ConversionHelpers.xl() + text2;
                                            // The built name is only a candidate, checked together
                                            // with the folder id. If a table is found, its stored
                                            // Table_Name is kept; if not, tableName falls back to
                                            // fi(), so the folder carries no table.
                                            vsplclsapi.Esedb_table_info esedb_table_info = this.GetTableInfo(tableName, folderId);
                                            if (esedb_table_info != null)
                                            {
                                                tableName = esedb_table_info.Table_Name;
                                            }
                                            else
                                            {
                                                tableName = a.ConversionHelpers.fi();
                                            }
                                        }
                                    }
                                    // This same removal list runs in all five folder loaders
                                    // before SanitizeFileName, so folder names come out alike
                                    // whatever the server version. Keep the five lists in step.
                                    string text3 = folderName.Replace(a.ConversionHelpers.xa(), a.ConversionHelpers.fi());
                                    // Each listed helper value is removed by replacing it with
                                    // fi(). The replacements run in this order on the output of
                                    // the step before.
                                    text3 = text3.Replace(a.ConversionHelpers.gb(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.gd(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.te(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.xd(), a.ConversionHelpers.fi());
                                    text3 = text3.Replace(a.ConversionHelpers.xe(), a.ConversionHelpers.fi());
                                    // SanitizeFileName runs after the removals, so whatever
                                    // invalid file-name characters are left become xo()
                                    // separators.
                                    text3 = this.SanitizeFileName(text3);
                                    // The raw folder and parent ids from the row are stored
                                    // unchanged. The child lookups used when building the tree
                                    // work from these fields.
                                    mailboxFolder.folder_id = folderId;
                                    mailboxFolder.parent_folder_id = parentFolderId;
                                    mailboxFolder.folder_name = text3;
                                    mailboxFolder.mailbox_id = mailboxId;
                                    mailboxFolder.mailbox_name = mailboxName;
                                    mailboxFolder.folder_class = folder_class;
                                    mailboxFolder.table_name = tableName;
                                    // Folders from every mailbox go into the one shared
                                    // MailboxFolders list. The tree step below takes each
                                    // mailbox's share of it.
                                    this.MailboxFolders.Add(mailboxFolder);
                                }
                            }
                        }
                    }
                }
            }
            // The tree step runs on every call, whether or not the folder rows were just read. If
            // Mailboxes is null, nothing is added to the tree.
            if (this.Mailboxes != null)
            {
                using (System.Collections.Generic.List<vsplclsapi.Mailbox>.Enumerator enumerator3 = this.Mailboxes.GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        vsplclsapi.Mailbox mailbox = enumerator3.Current;
                        string mailboxId = mailbox.mailbox_id;
                        // The status text is updated once per mailbox, before its nodes are built.
                        this.SetStatusText(a.ConversionHelpers.xf() + mailbox.mailbox_name);
                        // Control.Invoke runs the delegate on the UI thread and blocks until it
                        // finishes, so RootMailBoxNode is set before the folder nodes below are
                        // hung on it. Unlike the direct branch, an exception thrown inside the
                        // delegate is not caught here; it comes back out of Invoke.
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   // A root node is only added when the mailbox has none yet. A
                                   // node made by LoadMailboxes is reused, and no duplicate
                                   // appears at the top of FolderTree.
                                   if (mailbox.RootMailBoxNode == null)
                                   {
                                       mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                   }
                               }));
                        }
                        else
                        {
                            try
                            {
                                if (mailbox.RootMailBoxNode == null)
                                {
                                    mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // When GetFoldersByMailbox returns null, the mailbox keeps its earlier
                        // FolderList and no folder nodes are added. The root node is still
                        // expanded.
                        System.Collections.Generic.List<vsplclsapi.MailboxFolder> mailboxFolderList = this.GetFoldersByMailbox(mailboxId);
                        if (mailboxFolderList != null)
                        {
                            mailbox.FolderList = mailboxFolderList;
                            // AddMailboxFolderNodes adds the mailbox's top-level folders under its
                            // root node and reaches deeper levels through AddChildFolderNodes.
                            this.AddMailboxFolderNodes(mailboxFolderList, mailbox.RootMailBoxNode, mailbox);
                        }
                        // The root is expanded after its folder nodes are added, so the first
                        // level shows at once.
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   // If RootMailBoxNode is still null because adding it failed,
                                   // Expand throws. This branch lets the exception come back
                                   // through Invoke, while the direct branch swallows it.
                                   mailbox.RootMailBoxNode.Expand();
                               }));
                        }
                        else
                        {
                            try
                            {
                                mailbox.RootMailBoxNode.Expand();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// function for extracting mailbox folder subfolder list for office 2010
        /// </summary>
        public void LoadLegacyFolders()
        {
            // Nothing happens when Mailboxes is null, and MailboxFolders is then left unchanged.
            if (this.Mailboxes != null)
            {
                using (System.Collections.Generic.List<vsplclsapi.Mailbox>.Enumerator enumerator = this.Mailboxes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        vsplclsapi.Mailbox mailbox = enumerator.Current;
                        // MailboxFolders is replaced with a new list for each mailbox. Each
                        // mailbox's FolderList keeps its own list, and after the loop the field
                        // holds only the last mailbox's folders.
                        this.MailboxFolders = new System.Collections.Generic.List<vsplclsapi.MailboxFolder>();
                        // Here the folder table is found by the name from xm(), with the mailbox
                        // id as the second argument. So each mailbox is read from its own table
                        // rather than one shared table.
                        vsplclsapi.Esedb_table_info esedb_table_info = this.GetTableInfo(a.ConversionHelpers.xm(), mailbox.mailbox_id);
                        if (esedb_table_info != null)
                        {
                            // This uses the same FOLDER_20032007_COLUMN columns and the same
                            // column names as BuildMailboxTree. Only the table it reads from
                            // differs.
                            System.Collections.Generic.List<Microsoft.Isam.Esent.Interop.ColumnInfo> folder20032007Table = this.GetTableColumnInfos(esedb_table_info.Table_Name, vsplclsapi.DatabaseHeaderInfo.FOLDER_20032007_COLUMN.Split(new char[]
                            {
                                ','
                            }));
                            if (folder20032007Table != null)
                            {
                                System.Collections.Generic.List<vsplclsapi.Esedb_Data_Rows> folder20032007RowInfo = this.ReadTableRows2(esedb_table_info.Table_Name, folder20032007Table, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                                if (folder20032007RowInfo != null)
                                {
                                    foreach (vsplclsapi.Esedb_Data_Rows esedb_Data_Rows in folder20032007RowInfo)
                                    {
                                        vsplclsapi.MailboxFolder mailboxFolder = new vsplclsapi.MailboxFolder();
                                        System.Collections.Generic.List<System.Collections.Hashtable> rows = esedb_Data_Rows.Rows;
                                        if (rows != null)
                                        {
                                            string folderId = this.GetRowValue(a.ConversionHelpers.xh(), rows);
                                            string parentFolderId = this.GetRowValue(a.ConversionHelpers.xi(), rows);
                                            // The mailbox id is read from the row itself, so a
                                            // folder's mailbox_id can differ from the mailbox
                                            // whose table was read.
                                            string mailboxId = this.GetRowValue(a.ConversionHelpers.xj(), rows);
                                            string text = this.GetRowValue(a.ConversionHelpers.mp(), rows);
                                            string folder_class = this.GetRowValue(a.ConversionHelpers.xk(), rows);
                                            // Unlike BuildMailboxTree, the looked-up mailbox name
                                            // is not trimmed of trailing '\0' characters here.
                                            string mailboxName = this.GetMailboxName(mailboxId);
                                            // The same nine removals and SanitizeFileName are
                                            // applied as in BuildMailboxTree, in the same order.
                                            text = text.Replace(a.ConversionHelpers.xa(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.gb(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.gd(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.te(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xd(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xe(), a.ConversionHelpers.fi());
                                            text = this.SanitizeFileName(text);
                                            mailboxFolder.folder_id = folderId;
                                            mailboxFolder.parent_folder_id = parentFolderId;
                                            mailboxFolder.folder_name = text;
                                            mailboxFolder.mailbox_id = mailboxId;
                                            mailboxFolder.mailbox_name = mailboxName;
                                            mailboxFolder.folder_class = folder_class;
                                            // table_name holds the row's mailbox id rather than a
                                            // table name built from the folder id.
                                            mailboxFolder.table_name = mailboxId;
                                            this.MailboxFolders.Add(mailboxFolder);
                                        }
                                    }
                                }
                            }
                        }
                        // FolderList is set even when the table or its columns were not found. In
                        // that case the mailbox gets an empty list.
                        mailbox.FolderList = this.MailboxFolders;
                        if (FolderTree.InvokeRequired)
                        {
                            // This is the same root-node step as in BuildMailboxTree. A node
                            // already made by LoadMailboxes is reused, and Invoke blocks until the
                            // node exists.
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   if (mailbox.RootMailBoxNode == null)
                                   {
                                       mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                   }
                               }));
                        }
                        else
                        {
                            try
                            {
                                if (mailbox.RootMailBoxNode == null)
                                {
                                    mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (this.MailboxFolders != null)
                        {
                            mailbox.FolderList = this.MailboxFolders;
                            // Only the folders read for this mailbox are passed in, because
                            // MailboxFolders was reset at the top of this pass.
                            this.AddMailboxFolderNodes(this.MailboxFolders, mailbox.RootMailBoxNode, mailbox);
                        }
                        // Expanding a null root throws. The exception comes out of Invoke on the
                        // marshalled path and is swallowed on the direct path.
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   mailbox.RootMailBoxNode.Expand();
                               }));
                        }
                        else
                        {
                            try
                            {
                                mailbox.RootMailBoxNode.Expand();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// function for extracting mailbox folder subfolder list for office 2013 - 2019
        /// </summary>
        public void LoadModernFolders()
        {
            if (this.Mailboxes != null)
            {
                using (System.Collections.Generic.List<vsplclsapi.Mailbox>.Enumerator enumerator = this.Mailboxes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        vsplclsapi.Mailbox mailbox = enumerator.Current;
                        // As in LoadLegacyFolders, each mailbox gets a fresh list, and the field
                        // ends up holding only the last mailbox's folders.
                        this.MailboxFolders = new System.Collections.Generic.List<vsplclsapi.MailboxFolder>();
                        // The table name is xn() followed by the mailbox id, with fi() as the
                        // second argument. So every mailbox has its own folder table.
                        vsplclsapi.Esedb_table_info esedb_table_info = this.GetTableInfo(a.ConversionHelpers.xn() + mailbox.mailbox_id, a.ConversionHelpers.fi());
                        if (esedb_table_info != null)
                        {
                            // This loader uses the FOLDER_2013_2016_2019_COLUMN set, so the folder
                            // values below come from different column names (wu to wz) than in the
                            // other two loaders.
                            System.Collections.Generic.List<Microsoft.Isam.Esent.Interop.ColumnInfo> folder20132016Table = this.GetTableColumnInfos(esedb_table_info.Table_Name, vsplclsapi.DatabaseHeaderInfo.FOLDER_2013_2016_2019_COLUMN.Split(new char[]
                            {
                                ','
                            }));
                            if (folder20132016Table != null)
                            {
                                System.Collections.Generic.List<vsplclsapi.Esedb_Data_Rows> folder20132016RowInfo = this.ReadTableRows2(esedb_table_info.Table_Name, folder20132016Table, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                                if (folder20132016RowInfo != null)
                                {
                                    foreach (vsplclsapi.Esedb_Data_Rows esedb_Data_Rows in folder20132016RowInfo)
                                    {
                                        vsplclsapi.MailboxFolder mailboxFolder = new vsplclsapi.MailboxFolder();
                                        System.Collections.Generic.List<System.Collections.Hashtable> rows = esedb_Data_Rows.Rows;
                                        if (rows != null)
                                        {
                                            string folderId = this.GetRowValue(a.ConversionHelpers.wu(), rows);
                                            string parentFolderId = this.GetRowValue(a.ConversionHelpers.wv(), rows);
                                            // The mailbox id comes from the mailbox being walked,
                                            // not from the row. So every folder in this table is
                                            // tied to the mailbox that owns the table.
                                            string mailbox_id = mailbox.mailbox_id;
                                            string text = this.GetRowValue(a.ConversionHelpers.wx(), rows);
                                            string folder_class = this.GetRowValue(a.ConversionHelpers.wy(), rows);
                                            // Only this loader reads a message count, and the text
                                            // is stored on the folder as it is.
                                            string message_count = this.GetRowValue(a.ConversionHelpers.wz(), rows);
                                            string mailboxName = this.GetMailboxName(mailbox_id);
                                            // The name gets the same nine removals and
                                            // SanitizeFileName as in the other loaders, so names
                                            // match across table layouts.
                                            text = text.Replace(a.ConversionHelpers.xa(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.gb(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.gd(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.te(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xd(), a.ConversionHelpers.fi());
                                            text = text.Replace(a.ConversionHelpers.xe(), a.ConversionHelpers.fi());
                                            text = this.SanitizeFileName(text);
                                            mailboxFolder.folder_id = folderId;
                                            mailboxFolder.parent_folder_id = parentFolderId;
                                            mailboxFolder.folder_name = text;
                                            mailboxFolder.mailbox_id = mailbox_id;
                                            mailboxFolder.mailbox_name = mailboxName;
                                            mailboxFolder.folder_class = folder_class;
                                            mailboxFolder.message_count = message_count;
                                            // As in LoadLegacyFolders, table_name is set to the
                                            // mailbox id.
                                            mailboxFolder.table_name = mailbox_id;
                                            this.MailboxFolders.Add(mailboxFolder);
                                        }
                                    }
                                }
                            }
                        }
                        // FolderList is set before the tree step, so an empty list is kept even
                        // when the table lookup failed.
                        mailbox.FolderList = this.MailboxFolders;
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   if (mailbox.RootMailBoxNode == null)
                                   {
                                       mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                   }
                               }));
                        }
                        else
                        {
                            try
                            {
                                if (mailbox.RootMailBoxNode == null)
                                {
                                    mailbox.RootMailBoxNode = FolderTree.Nodes.Add(mailbox.mailbox_name);
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (this.MailboxFolders != null)
                        {
                            mailbox.FolderList = this.MailboxFolders;
                            // The top-level folders are those GetChildFolders finds for this
                            // mailbox's id; see AddMailboxFolderNodes.
                            this.AddMailboxFolderNodes(this.MailboxFolders, mailbox.RootMailBoxNode, mailbox);
                        }
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                               {
                                   mailbox.RootMailBoxNode.Expand();
                               }));
                        }
                        else
                        {
                            try
                            {
                                mailbox.RootMailBoxNode.Expand();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// function for extracting mailbox list
        /// </summary>
        public void LoadMailboxes(System.Windows.Forms.TreeNode rootTree)
        {
            // Each call starts a new Mailboxes list. Nodes added under rootTree by an earlier call
            // are not removed here, so calling this twice with the same root shows each mailbox
            // twice.
            this.Mailboxes = new System.Collections.Generic.List<vsplclsapi.Mailbox>();
            // The mailbox table is found by the name from xp(). If it is missing, Mailboxes stays
            // empty, and the folder loaders later find no mailboxes to walk.
            vsplclsapi.Esedb_table_info esedb_table_info = this.GetTableInfo(a.ConversionHelpers.xp(), a.ConversionHelpers.fi());
            if (esedb_table_info != null)
            {
                // SystemPath picks the column layout: three helper values choose the older mailbox
                // columns and three others choose the newer ones. Any other value leaves Mailboxes
                // empty.
                if (SystemPath == a.ConversionHelpers.fq() || SystemPath == a.ConversionHelpers.fr() || SystemPath == a.ConversionHelpers.fs())
                {
                    System.Collections.Generic.List<Microsoft.Isam.Esent.Interop.ColumnInfo> mailbox20032007Table = this.GetTableColumnInfos(esedb_table_info.Table_Name, vsplclsapi.DatabaseHeaderInfo.MAILBOX_20032007_COLUMN.Split(new char[]
                    {
                        ','
                    }));
                    if (mailbox20032007Table != null)
                    {
                        System.Collections.Generic.List<vsplclsapi.Esedb_Data_Rows> mailbox20032007RowInfo = this.ReadTableRows2(esedb_table_info.Table_Name, mailbox20032007Table, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (mailbox20032007RowInfo != null)
                        {
                            foreach (vsplclsapi.Esedb_Data_Rows esedb_Data_Rows in mailbox20032007RowInfo)
                            {
                                vsplclsapi.Mailbox mailbox = new vsplclsapi.Mailbox();
                                System.Collections.Generic.List<System.Collections.Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    string mailbox_name;
                                    // The chained assignment gives both mailbox.mailbox_name and
                                    // the local the raw row value. Only the local is cleaned, and
                                    // it is written back to the mailbox after the length cap.
                                    mailbox.mailbox_name = (mailbox_name = this.GetRowValue(a.ConversionHelpers.mp(), rows));
                                    mailbox.mailbox_id = this.GetRowValue(a.ConversionHelpers.xj(), rows);
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                    // Here xb() is replaced with xl() instead of being removed,
                                    // while kk(), xc() and xq() are removed.
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.xl());
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xq(), a.ConversionHelpers.fi());
                                    // SanitizeFileName runs after the replacements, so any invalid
                                    // file-name characters that are left become xo().
                                    mailbox_name = this.SanitizeFileName(mailbox_name);
                                    // Names longer than 60 characters are cut to their first 60,
                                    // counted after cleaning. For example, a 75-character cleaned
                                    // name keeps characters 0 to 59. The same cut text is used for
                                    // the tree node.
                                    if (mailbox_name.Length > 60)
                                    {
                                        mailbox_name = mailbox_name.Substring(0, 60);
                                    }
                                    mailbox.mailbox_name = mailbox_name;
                                    // treeNode stays null if Nodes.Add throws. The mailbox then
                                    // has no RootMailBoxNode, and a folder loader later adds a
                                    // root node for it straight under FolderTree.Nodes.
                                    System.Windows.Forms.TreeNode treeNode = null;
                                    if (FolderTree.InvokeRequired)
                                    {
                                        // Invoke blocks until the delegate has run, so treeNode is
                                        // assigned before it is stored on the mailbox. The
                                        // delegate uses the cleaned, shortened local name.
                                        FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                           {
                                               try
                                               {
                                                   // rootTree is expanded after every mailbox node is
                                                   // added, so the list shows as it grows.
                                                   treeNode = rootTree.Nodes.Add(mailbox_name);
                                                   rootTree.Expand();
                                               }
                                               catch
                                               {
                                               }
                                           }));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            treeNode = rootTree.Nodes.Add(mailbox_name);
                                            rootTree.Expand();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    mailbox.RootMailBoxNode = treeNode;
                                    this.Mailboxes.Add(mailbox);
                                }
                            }
                            // The method ends here once all rows of the older layout are done.
                            // When the column or row lookup returns null, control falls through to
                            // the same end without adding any mailbox.
                            return;
                        }
                    }
                }
                else if (SystemPath == a.ConversionHelpers.ft() || SystemPath == a.ConversionHelpers.tr() || SystemPath == a.ConversionHelpers.ts())
                {
                    System.Collections.Generic.List<Microsoft.Isam.Esent.Interop.ColumnInfo> mailbox20132016Table = this.GetTableColumnInfos(esedb_table_info.Table_Name, vsplclsapi.DatabaseHeaderInfo.MAILBOX_2013_2016_2019_COLUMN.Split(new char[]
                    {
                        ','
                    }));
                    if (mailbox20132016Table != null)
                    {
                        System.Collections.Generic.List<vsplclsapi.Esedb_Data_Rows> mailbox20132016RowInfo = this.ReadTableRows2(esedb_table_info.Table_Name, mailbox20132016Table, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (mailbox20132016RowInfo != null)
                        {
                            foreach (vsplclsapi.Esedb_Data_Rows esedb_Data_Rows in mailbox20132016RowInfo)
                            {
                                vsplclsapi.Mailbox mailbox = new vsplclsapi.Mailbox();
                                System.Collections.Generic.List<System.Collections.Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    string mailbox_name;
                                    // In the newer layout the mailbox name comes from the wx()
                                    // column, the same column name LoadModernFolders uses for
                                    // folder names.
                                    mailbox.mailbox_name = (mailbox_name = this.GetRowValue(a.ConversionHelpers.wx(), rows));
                                    // The id comes from the xr() column rather than xj(). The
                                    // folder loaders use this id to find each mailbox's table and
                                    // its top-level folders.
                                    string mailboxId = this.GetRowValue(a.ConversionHelpers.xr(), rows);
                                    string message_count = this.GetRowValue(a.ConversionHelpers.wz(), rows);
                                    mailbox.mailbox_id = mailboxId;
                                    // The same four helper values are handled as in the older
                                    // branch, but xq() is removed before xb() is replaced with
                                    // xl().
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xq(), a.ConversionHelpers.fi());
                                    mailbox_name = mailbox_name.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.xl());
                                    mailbox_name = this.SanitizeFileName(mailbox_name);
                                    if (mailbox_name.Length > 60)
                                    {
                                        mailbox_name = mailbox_name.Substring(0, 60);
                                    }
                                    mailbox.mailbox_name = mailbox_name;
                                    // Only this branch stores a message count on the mailbox, as
                                    // raw text.
                                    mailbox.message_count = message_count;
                                    System.Windows.Forms.TreeNode treeNode = null;
                                    if (FolderTree.InvokeRequired)
                                    {
                                        FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                           {
                                               try
                                               {
                                                   treeNode = rootTree.Nodes.Add(mailbox_name);
                                                   rootTree.Expand();
                                               }
                                               catch
                                               {
                                               }
                                           }));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            treeNode = rootTree.Nodes.Add(mailbox_name);
                                            rootTree.Expand();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    mailbox.RootMailBoxNode = treeNode;
                                    this.Mailboxes.Add(mailbox);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds nodes for the folders whose parent is parentId, going through GetChildFolders.
        /// Folders whose name equals one of the listed helper values get no node. For the folder
        /// named yb(), no node is made and its children are added straight under parentTreeNode,
        /// which removes that level from the tree. Every other folder gets a node, and its subtree
        /// is built by AddChildFolderNodes.
        /// </summary>
        private void AddFolderNodes(System.Collections.Generic.List<vsplclsapi.MailboxFolder> folderList, System.Windows.Forms.TreeNode parentTreeNode, string parentId)
        {
            System.Collections.Generic.List<vsplclsapi.MailboxFolder> subFolderList = this.GetChildFolders(folderList, parentId);
            if (subFolderList != null && subFolderList.Count > 0)
            {
                using (System.Collections.Generic.List<vsplclsapi.MailboxFolder>.Enumerator enumerator = subFolderList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        vsplclsapi.MailboxFolder mailboxFolder = enumerator.Current;
                        // flag set to true means this folder gets no node of its own.
                        bool flag = false;
                        if (mailboxFolder.folder_name == a.ConversionHelpers.xs())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xt())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xu())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xv())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xw())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xx())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xy())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xz())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.ya())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xw())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.yb())
                        {
                            // The children of the yb() folder are added under the current parent
                            // node, so they show one level higher than in the data.
                            this.AddChildFolderNodes(parentTreeNode, mailboxFolder.folder_id, folderList);
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                        if (!flag)
                        {
                            // When the call is off the UI thread, the whole add, including the
                            // recursion into AddChildFolderNodes, runs inside one Invoke on the UI
                            // thread.
                            if (FolderTree.InvokeRequired)
                            {
                                FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                   {
                                       try
                                       {
                                           int treeNodeIcon = this.GetFolderImageIndex(mailboxFolder.folder_class, mailboxFolder.folder_name);
                                           // The folder name is used as both the node key and its
                                           // text, and the same icon index serves for the selected
                                           // and unselected states.
                                           System.Windows.Forms.TreeNode treeNode = parentTreeNode.Nodes.Add(mailboxFolder.folder_name, mailboxFolder.folder_name, treeNodeIcon, treeNodeIcon);
                                           // folder_node links the folder to its tree node, so
                                           // later code can find the node from the folder.
                                           mailboxFolder.folder_node = treeNode;
                                           this.AddChildFolderNodes(treeNode, mailboxFolder.folder_id, folderList);
                                       }
                                       catch
                                       {
                                       }
                                   }));
                                continue;
                            }
                            // On the UI thread the node is added directly. An exception skips this
                            // folder and the rest of its subtree without any message, and the loop
                            // goes on with the next sibling.
                            try
                            {
                                int treeNodeIcon = this.GetFolderImageIndex(mailboxFolder.folder_class, mailboxFolder.folder_name);
                                System.Windows.Forms.TreeNode treeNode = parentTreeNode.Nodes.Add(mailboxFolder.folder_name, mailboxFolder.folder_name, treeNodeIcon, treeNodeIcon);
                                mailboxFolder.folder_node = treeNode;
                                this.AddChildFolderNodes(treeNode, mailboxFolder.folder_id, folderList);
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
        }

        private void AddMailboxFolderNodes(System.Collections.Generic.List<vsplclsapi.MailboxFolder> folderList, System.Windows.Forms.TreeNode parentTreeNode, vsplclsapi.Mailbox mailbox)
        {
            // The top-level folders are those GetChildFolders returns when the mailbox id is
            // passed as the parent id.
            System.Collections.Generic.List<vsplclsapi.MailboxFolder> subFolderList = this.GetChildFolders(folderList, mailbox.mailbox_id);
            if (subFolderList != null && subFolderList.Count > 0)
            {
                using (System.Collections.Generic.List<vsplclsapi.MailboxFolder>.Enumerator enumerator = subFolderList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        vsplclsapi.MailboxFolder mailboxFolder = enumerator.Current;
                        bool flag = false;
                        // This list matches AddFolderNodes with vy and fi() added.
                        if (mailboxFolder.folder_name == a.ConversionHelpers.xs())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xt())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xu())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xv())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xw())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xx())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xy())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xz())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.ya())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.xw())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.vy())
                        {
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.yb())
                        {
                            this.AddChildFolderNodes(parentTreeNode, mailboxFolder.folder_id, folderList);
                            flag = true;
                        }
                        else if (mailboxFolder.folder_name == a.ConversionHelpers.fi())
                        {
                            this.AddChildFolderNodes(parentTreeNode, mailboxFolder.folder_id, folderList);
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                        if (!flag)
                        {
                            // The node add, the icon lookup and the recursion run together on the
                            // UI thread through Invoke. A failure inside is swallowed, so only
                            // that folder's subtree is lost.
                            if (FolderTree.InvokeRequired)
                            {
                                FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                   {
                                       try
                                       {
                                           int treeNodeIcon = this.GetFolderImageIndex(mailboxFolder.folder_class, mailboxFolder.folder_name);
                                           System.Windows.Forms.TreeNode treeNode = parentTreeNode.Nodes.Add(mailboxFolder.folder_name, mailboxFolder.folder_name, treeNodeIcon, treeNodeIcon);
                                           mailboxFolder.folder_node = treeNode;
                                           this.AddChildFolderNodes(treeNode, mailboxFolder.folder_id, folderList);
                                       }
                                       catch
                                       {
                                       }
                                   }));
                                continue;
                            }
                            // On the direct path, an exception while adding one folder skips that
                            // folder and its subtree, and the next sibling is still processed.
                            try
                            {
                                int treeNodeIcon = this.GetFolderImageIndex(mailboxFolder.folder_class, mailboxFolder.folder_name);
                                System.Windows.Forms.TreeNode treeNode = parentTreeNode.Nodes.Add(mailboxFolder.folder_name, mailboxFolder.folder_name, treeNodeIcon, treeNodeIcon);
                                mailboxFolder.folder_node = treeNode;
                                this.AddChildFolderNodes(treeNode, mailboxFolder.folder_id, folderList);
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// function for extract values on MIME plain-text header content
        /// </summary>
        /// <param name="mimeContents">MIME plain-text header content</param>
        /// <param name="startMarker">text after which the value starts</param>
        /// <param name="startIndex">index from which the start marker is searched</param>
        /// <param name="endMarker">text before which the value ends</param>
        /// <param name="endIndex">returned index of the end marker</param>
        /// <returns>extracted text</returns>
        public string ExtractBetweenAt(string mimeContents, string startMarker, string endMarker, int startIndex, out int endIndex)
        {
            // result starts as fi() and stays so when mimeContents is null or empty, or when an
            // exception is caught. In those cases endIndex stays 0.
            string result = a.ConversionHelpers.fi();
            endIndex = 0;
            if (!string.IsNullOrEmpty(mimeContents))
            {
                try
                {
                    if (!string.IsNullOrEmpty(startMarker))
                    {
                        // The start marker is searched from the caller's startIndex, so repeated
                        // calls can walk forward through the text. If the marker is not found, the
                        // method returns fi() and endIndex stays 0.
                        startIndex = mimeContents.IndexOf(startMarker, startIndex);
                        if (startIndex == -1)
                        {
                            return a.ConversionHelpers.fi();
                        }
                    }
                    // With an empty startMarker the value begins right at the caller's startIndex.
                    // A null startMarker makes the Length read throw, and the catch leaves fi() as
                    // the result.
                    startIndex += startMarker.Length;
                    int num = 0;
                    if (string.IsNullOrEmpty(endMarker))
                    {
                        // With no end marker the value runs to the end of the text, and endIndex
                        // becomes the text length.
                        num = mimeContents.Length;
                    }
                    else
                    {
                        // The end marker is only searched for after the start marker, so an
                        // earlier copy of it does not count. If it is not found, string.Empty is
                        // returned, not fi().
                        num = mimeContents.IndexOf(endMarker, startIndex);
                    }
                    if (num == -1)
                    {
                        return string.Empty;
                    }
                    // endIndex points at the end text itself, not past it, so a caller resuming
                    // from endIndex meets that text first. It stays 0 whenever nothing is
                    // extracted.
                    endIndex = num;
                    // The value is trimmed only after endIndex is set. For example, with text "A:
                    // x\nB: y", start "B: ", an empty end marker and startIndex 0: the start is
                    // found at 5, the value starts at 8, the end is 9, the result is "y" and
                    // endIndex is 9.
                    result = mimeContents.Substring(startIndex, num - startIndex).Trim();
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// function to extract values on MIME plain-text header content for Messages.db email
        /// </summary>
        /// <param name="mimeContents">MIME plain-text header content</param>
        /// <param name="startMarker">text after which the value starts</param>
        /// <param name="endMarker">text before which the value ends</param>
        /// <returns>extracted text</returns>
        public string ExtractBetween(string mimeContents, string startMarker, string endMarker)
        {
            string result = a.ConversionHelpers.fi();
            // The method searches the whole text from its first character and reports no position.
            // Use ExtractBetweenAt when several values have to be read in order.
            if (!string.IsNullOrEmpty(mimeContents))
            {
                try
                {
                    int num = 0;
                    if (!string.IsNullOrEmpty(startMarker))
                    {
                        // Only the first occurrence of the start marker counts. A missing start
                        // marker returns string.Empty.
                        num = mimeContents.IndexOf(startMarker);
                        if (num == -1)
                        {
                            return string.Empty;
                        }
                    }
                    // If startMarker is empty, num stays 0 and the value starts at the
                    // beginning of the content.
                    num += startMarker.Length;
                    // A null startMarker makes the Length read above throw. The catch then returns
                    // the initial fi() value.
                    int num2 = 0;
                    if (string.IsNullOrEmpty(endMarker))
                    {
                        num2 = mimeContents.Length;
                    }
                    else
                    {
                        // The end marker is searched for after the start marker. A missing end
                        // marker returns string.Empty, while an empty or null end marker takes the
                        // rest of the text.
                        num2 = mimeContents.IndexOf(endMarker, num);
                    }
                    if (num2 == -1)
                    {
                        return string.Empty;
                    }
                    // For example, with text "To: a; Cc: b", start "To: " and end ";": the start
                    // is at 0, so the value starts at 4, the end is at 5, and the result is "a".
                    result = mimeContents.Substring(num, num2 - num).Trim();
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// get email headers including attachment info for Messages.db email
        /// </summary>
        /// <param name="emailContents">MIME plain-text header content</param>
        /// <returns>list of MIME headers</returns>
        private System.Collections.Generic.List<vsplclsapi.MimeHeader> ParseMimeHeaders(string emailContents, string messageClass)
        {
            System.Collections.Generic.List<vsplclsapi.MimeHeader> list = new System.Collections.Generic.List<vsplclsapi.MimeHeader>();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // The first two replacements swap yc() for yd() and ye() for yf(). Header values swap
            // them back after the split, so those sequences round-trip through the split
            // unchanged.
            emailContents = emailContents.Replace(a.ConversionHelpers.yc(), a.ConversionHelpers.yd());
            emailContents = emailContents.Replace(a.ConversionHelpers.ye(), a.ConversionHelpers.yf());
            emailContents = emailContents.Replace(a.ConversionHelpers.yg(), a.ConversionHelpers.gf());
            // yh() and tg() are both turned into jq(), which is also the first split separator. So
            // all three mark a piece boundary.
            emailContents = emailContents.Replace(a.ConversionHelpers.yh(), a.ConversionHelpers.jq());
            emailContents = emailContents.Replace(a.ConversionHelpers.tg(), a.ConversionHelpers.jq());
            // The split keeps empty pieces (StringSplitOptions.None). Each piece is then treated
            // as a possible header line on its own.
            string[] array = emailContents.Split(new string[]
            {
                a.ConversionHelpers.jq(),
                a.ConversionHelpers.yi(),
                a.ConversionHelpers.ih(),
                a.ConversionHelpers.yj(),
                a.ConversionHelpers.yk(),
                a.ConversionHelpers.yl(),
                a.ConversionHelpers.ym()
            }, System.StringSplitOptions.None);
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                // messageClass must not be null, because ToLower would throw. The same test
                // gives the same answer on every pass, so one branch handles every piece of the
                // split.
                if (messageClass.ToLower().Contains(a.ConversionHelpers.wb()))
                {
                    // Pieces containing yn() are skipped in both branches.
                    if (!text.Contains(a.ConversionHelpers.yn()))
                    {
                        if (text.ToLower().Contains(a.ConversionHelpers.kl()))
                        {
                            // A kl() piece is split again on four separators, and each non-empty
                            // part can give up to two headers.
                            string[] array2 = text.Split(new string[]
                            {
                                a.ConversionHelpers.yo(),
                                a.ConversionHelpers.yp(),
                                a.ConversionHelpers.qp(),
                                a.ConversionHelpers.kk()
                            }, System.StringSplitOptions.None);
                            for (int j = 0; j < array2.Length; j++)
                            {
                                string text2 = array2[j];
                                if (!string.IsNullOrEmpty(text2))
                                {
                                    // Two values are taken from each part: the text between yq()
                                    // and yr() becomes a yt() header, and the text between ys()
                                    // and re() becomes a yu() header.
                                    string valByReturnEndIndex = this.ExtractBetween(text2, a.ConversionHelpers.yq(), a.ConversionHelpers.yr());
                                    string valByReturnEndIndex2 = this.ExtractBetween(text2, a.ConversionHelpers.ys(), a.ConversionHelpers.re());
                                    if (!string.IsNullOrEmpty(valByReturnEndIndex))
                                    {
                                        vsplclsapi.MimeHeader item = new vsplclsapi.MimeHeader
                                        {
                                            propertyName = a.ConversionHelpers.yt(),
                                            propertyValue = valByReturnEndIndex
                                        };
                                        list.Add(item);
                                    }
                                    // The second value is only added when it differs from the
                                    // first, ignoring case. So a part where both give the same
                                    // text produces one header, not two.
                                    if (!string.IsNullOrEmpty(valByReturnEndIndex2) && valByReturnEndIndex.ToLower() != valByReturnEndIndex2.ToLower())
                                    {
                                        vsplclsapi.MimeHeader item2 = new vsplclsapi.MimeHeader
                                        {
                                            propertyName = a.ConversionHelpers.yu(),
                                            propertyValue = valByReturnEndIndex2
                                        };
                                        list.Add(item2);
                                    }
                                }
                            }
                        }
                        else if (text.ToLower().Contains(a.ConversionHelpers.yv()))
                        {
                            // yw() and yx() are removed first. Then the value after yv() up to
                            // kk() is taken, and if that is empty, the value after yy() up to kk()
                            // is used instead.
                            string text3 = text;
                            text3 = text3.Replace(a.ConversionHelpers.yw(), a.ConversionHelpers.fi());
                            text3 = text3.Replace(a.ConversionHelpers.yx(), a.ConversionHelpers.fi());
                            string text4 = this.ExtractBetween(text3, a.ConversionHelpers.yv(), a.ConversionHelpers.kk());
                            if (string.IsNullOrEmpty(text4))
                            {
                                text4 = this.ExtractBetween(text3, a.ConversionHelpers.yy(), a.ConversionHelpers.kk());
                            }
                            if (!string.IsNullOrEmpty(text4))
                            {
                                vsplclsapi.MimeHeader item3 = new vsplclsapi.MimeHeader
                                {
                                    propertyName = a.ConversionHelpers.yz(),
                                    propertyValue = text4
                                };
                                list.Add(item3);
                            }
                        }
                    }
                }
                else if (!text.Contains(a.ConversionHelpers.yn()) && !text.Contains(a.ConversionHelpers.kk()) && !text.Contains(a.ConversionHelpers.jb()) && !text.Contains(a.ConversionHelpers.za()) && !text.Contains(a.ConversionHelpers.zb()) && !text.Contains(a.ConversionHelpers.yo()))
                {
                    if (text.Contains(a.ConversionHelpers.zc()))
                    {
                        // The piece is split on zc(). The name is the first part with kd()
                        // removed.
                        string[] array3 = text.Split(new string[]
                        {
                            a.ConversionHelpers.zc()
                        }, System.StringSplitOptions.None);
                        vsplclsapi.MimeHeader item4 = new vsplclsapi.MimeHeader();
                        string text5 = array3[0];
                        text5 = text5.Replace(a.ConversionHelpers.kd(), a.ConversionHelpers.fi());
                        item4.propertyName = text5;
                        string propertyValue = a.ConversionHelpers.fi();
                        // With exactly two parts the value is the second part, not trimmed. With
                        // more parts, every occurrence of the first part plus zc() is removed and
                        // the rest is trimmed. For example, with "=" as the separator, "k=v=w"
                        // gives the name "k" and the value "v=w".
                        if (System.Linq.Enumerable.Count<string>(array3) == 2)
                        {
                            propertyValue = array3[1];
                        }
                        else
                        {
                            propertyValue = text.Replace(array3[0] + a.ConversionHelpers.zc(), a.ConversionHelpers.fi());
                            propertyValue = propertyValue.Trim();
                        }
                        // The placeholders put in before the split are swapped back, so the stored
                        // value holds the original yc() and ye() sequences.
                        propertyValue = propertyValue.Replace(a.ConversionHelpers.yd(), a.ConversionHelpers.yc());
                        propertyValue = propertyValue.Replace(a.ConversionHelpers.yf(), a.ConversionHelpers.ye());
                        item4.propertyValue = propertyValue;
                        // The builder gets one line per header, rebuilt as name, zc() and value.
                        // Pieces without zc() are appended as they are.
                        stringBuilder.AppendLine(item4.propertyName + a.ConversionHelpers.zc() + propertyValue);
                        list.Add(item4);
                    }
                    else if (!string.IsNullOrEmpty(text))
                    {
                        stringBuilder.AppendLine(text);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// function to add the sender values found in the sender column's text to the headers
        /// </summary>
        /// <param name="emailContents">sender column text</param>
        /// <param name="headers">list of MIME headers</param>
        /// <returns>the last value extracted</returns>
        private string AddSenderHeaders(string emailContents, System.Collections.Generic.List<vsplclsapi.MimeHeader> headers)
        {
            // result doubles as the return value and as a stop signal: once a pass through one
            // zd() piece leaves it non-empty, all later pieces are skipped.
            string result = a.ConversionHelpers.fi();
            try
            {
                if (!string.IsNullOrEmpty(emailContents))
                {
                    // Empty pieces from the zd() split are skipped. Only pieces containing both
                    // gb() and gd() are examined further.
                    string[] array = emailContents.Split(new string[]
                    {
                        a.ConversionHelpers.zd()
                    }, System.StringSplitOptions.None);
                    for (int i = 0; i < array.Length; i++)
                    {
                        string text = array[i];
                        if (!string.IsNullOrEmpty(text))
                        {
                            if (string.IsNullOrEmpty(result))
                            {
                                if (text.Contains(a.ConversionHelpers.gb()) && text.Contains(a.ConversionHelpers.gd()))
                                {
                                    string[] array2 = text.Split(new string[]
                                    {
                                        a.ConversionHelpers.ze()
                                    }, System.StringSplitOptions.None);
                                    for (int j = 0; j < array2.Length; j++)
                                    {
                                        string text2 = array2[j];
                                        // A ze() sub-piece is used if it contains both gb() and
                                        // gd() but not zf(), or if it contains zg() regardless of
                                        // the others.
                                        if ((!text2.Contains(a.ConversionHelpers.zf()) && text2.Contains(a.ConversionHelpers.gb()) && text2.Contains(a.ConversionHelpers.gd())) || text2.Contains(a.ConversionHelpers.zg()))
                                        {
                                            string[] array3 = text2.Split(new string[]
                                            {
                                                a.ConversionHelpers.kk(),
                                                a.ConversionHelpers.qp()
                                            }, System.StringSplitOptions.None);
                                            for (int k = 0; k < array3.Length; k++)
                                            {
                                                string text3 = array3[k];
                                                // Only parts containing re() are searched, because
                                                // re() is the end marker of all three extractions
                                                // below.
                                                if (!string.IsNullOrEmpty(text3) && text3.Contains(a.ConversionHelpers.re()))
                                                {
                                                    // The text between gm() and re() becomes a zh()
                                                    // header.
                                                    result = this.ExtractBetween(text3, a.ConversionHelpers.gm(), a.ConversionHelpers.re());
                                                    if (!string.IsNullOrEmpty(result))
                                                    {
                                                        vsplclsapi.MimeHeader item = new vsplclsapi.MimeHeader
                                                        {
                                                            propertyName = a.ConversionHelpers.zh(),
                                                            propertyValue = result
                                                        };
                                                        headers.Add(item);
                                                    }
                                                    // The text between ij() and re() also becomes a zh()
                                                    // header, so one part can add two headers with the
                                                    // same name.
                                                    result = this.ExtractBetween(text3, a.ConversionHelpers.ij(), a.ConversionHelpers.re());
                                                    if (!string.IsNullOrEmpty(result))
                                                    {
                                                        vsplclsapi.MimeHeader item2 = new vsplclsapi.MimeHeader
                                                        {
                                                            propertyName = a.ConversionHelpers.zh(),
                                                            propertyValue = result
                                                        };
                                                        headers.Add(item2);
                                                    }
                                                    // The text between ik() and re() becomes a zi()
                                                    // header. result now holds this last value, so the
                                                    // method returns it, and an empty value here keeps
                                                    // later pieces in play even if headers were already
                                                    // added.
                                                    result = this.ExtractBetween(text3, a.ConversionHelpers.ik(), a.ConversionHelpers.re());
                                                    if (!string.IsNullOrEmpty(result))
                                                    {
                                                        vsplclsapi.MimeHeader item3 = new vsplclsapi.MimeHeader
                                                        {
                                                            propertyName = a.ConversionHelpers.zi(),
                                                            propertyValue = result
                                                        };
                                                        headers.Add(item3);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // An exception inside the loop is swallowed. Headers added before it stay in the list,
            // and the result reached so far is returned.
            return result;
        }

        /// <summary>
        /// function to add a value to the list unless it is already there
        /// </summary>
        /// <param name="value">value to be search for</param>
        /// <param name="values">searching list</param>
        /// <returns></returns>
        private System.Collections.Generic.List<string> AddDistinct(string value, System.Collections.Generic.List<string> values)
        {
            // The list is searched in a straight line with ordinal string equality, so matching is
            // case-sensitive and a null value matches a null entry.
            bool flag = false;
            using (System.Collections.Generic.List<string>.Enumerator enumerator = values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string text = enumerator.Current;
                    if (text == value)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            if (!flag)
            {
                // A new value goes at the end, so the list keeps its first-seen order. values must
                // not be null, because GetEnumerator on null throws and nothing catches it.
                values.Add(value);
            }
            // The same list instance that was passed in is returned, now changed in place. Callers
            // may ignore the return value.
            return values;
        }

        /// <summary>
        /// function to replace invalid file name characters in a mailbox or folder name
        /// </summary>
        /// <param name="name">name to be cleaned</param>
        /// <returns></returns>
        public string SanitizeFileName(string name)
        {
            // GetInvalidFileNameChars depends on the platform. On Windows it includes the path
            // separators, the characters such as ':', '*', '?', '"', '<', '>', '|', and the
            // control characters.
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            // Splitting on the invalid characters and joining with xo() puts one xo() in place of
            // each invalid character. For example, "a/b" becomes "a" + xo() + "b", and two invalid
            // characters in a row give two xo() values in a row. A null name throws.
            return string.Join(a.ConversionHelpers.xo(), name.Split(invalidFileNameChars));
        }
    }
}
