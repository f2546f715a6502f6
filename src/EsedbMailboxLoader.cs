/*
 * Opens an ESE database read-only through ManagedEsent and turns mailbox message records into
 * output: a MIME file through vsplclsapi.Mime, and Aspose MapiCalendar and MapiTask objects.
 * TryOpen passes a key to OpenDatabase, which proceeds only when the key equals
 * ConversionHelpers.fm(). It then applies PageSize to the engine, creates the Instance and
 * Session, attaches and opens the database, stores DatabaseId and sets IsOpen before calling
 * ListTables. GetTableInfo relies on that open Session and DatabaseId, and CloseDatabase releases
 * them. The converters read a MailBoxMessageHeader, rewrite its address text in place, and catch
 * errors field by field, so a bad value leaves only that field unset.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Isam.Esent.Interop;

using Aspose.Email.Mapi;

using vsplclsapi;

using a;

namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Backing field for PageSize. OpenDatabase writes it to SystemParameters.DatabasePageSize
        /// and uses it to choose SystemPath. Only 4096, 8192, 16384 and 32768 select a SystemPath.
        /// </summary>
        private int pageSize;
        private string sourcePath;
        private bool isActive;
        private StreamWriter logWriter;
        /// <summary>
        /// Path of the database file that is attached and opened. OpenDatabase sets it to null when
        /// any exception occurs during opening.
        /// </summary>
        private string databasePath;
        private string systemPath;
        private string logDirectory;
        private string tempDirectory;
        /// <summary>
        /// Set to true only after the attach and open calls succeed. It goes back to false when any
        /// later step in OpenDatabase throws. CloseDatabase releases the engine objects only while
        /// it is true.
        /// </summary>
        private bool isOpen;
        private string statusText;
        private ListView messageListView;
        private string lastError;
        /// <summary>
        /// GetTableInfo searches this list before it falls back to opening a table by name. If the
        /// list is null, the outer try in GetTableInfo catches the failure and the method returns
        /// null.
        /// </summary>
        private List<Esedb_table_info> tables;
        /// <summary>
        /// Belongs to the Instance created in OpenDatabase. It has to be disposed before that
        /// Instance is closed, which is the order used both in CloseDatabase and in the failure
        /// paths.
        /// </summary>
        private Session session;
        private Instance instance;
        /// <summary>
        /// Database handle returned by JetOpenDatabase. It is only meaningful together with the
        /// Session that opened it, and GetTableInfo passes both to the Table constructor.
        /// </summary>
        private JET_DBID databaseId;
        public List<vsplclsapi.Mailbox> Mailboxes;
        public List<MailboxFolder> MailboxFolders;
        private TreeView folderTree;
        private ListView itemListView;
        private Label statusLabel;
        private ToolStripStatusLabel statusStripLabel;
        /// <summary>
        /// Folder where SaveMimeFile writes its output. SaveMimeFile creates the folder when it is
        /// missing, but a null value throws before that method's try block is reached.
        /// </summary>
        private string outputDirectory;
        private string logFilePath;

        /// <summary>
        /// Set this before TryOpen. OpenDatabase logs the value and applies it to the engine-wide
        /// SystemParameters.DatabasePageSize before it creates and initializes the Instance.
        /// </summary>
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        public string SourcePath
        {
            get { return this.sourcePath; }
            set { this.sourcePath = value; }
        }

        public bool IsActive
        {
            get { return this.isActive; }
            set { this.isActive = value; }
        }

        public StreamWriter LogWriter
        {
            get { return this.logWriter; }
            set { this.logWriter = value; }
        }

        /// <summary>
        /// Must be non-empty for OpenDatabase to try anything. After a failed open it reads back as
        /// null.
        /// </summary>
        public string DatabasePath
        {
            get { return this.databasePath; }
            set { this.databasePath = value; }
        }

        public string SystemPath
        {
            get { return this.systemPath; }
            set { this.systemPath = value; }
        }

        public string LogDirectory
        {
            get { return this.logDirectory; }
            set { this.logDirectory = value; }
        }

        public string TempDirectory
        {
            get { return this.tempDirectory; }
            set { this.tempDirectory = value; }
        }

        /// <summary>
        /// The setter is public, so a caller can change the flag that CloseDatabase uses to decide
        /// whether to release anything.
        /// </summary>
        public bool IsOpen
        {
            get { return this.isOpen; }
            set { this.isOpen = value; }
        }

        public string StatusText
        {
            get { return this.statusText; }
            set { this.statusText = value; }
        }

        public ListView MessageListView
        {
            get { return this.messageListView; }
            set { this.messageListView = value; }
        }

        public string LastError
        {
            get { return this.lastError; }
            set { this.lastError = value; }
        }

        public List<Esedb_table_info> Tables
        {
            get { return this.tables; }
            set { this.tables = value; }
        }

        public Session Session
        {
            get { return this.session; }
            set { this.session = value; }
        }

        public Instance Instance
        {
            get { return this.instance; }
            set { this.instance = value; }
        }

        public JET_DBID DatabaseId
        {
            get { return this.databaseId; }
            set { this.databaseId = value; }
        }

        public TreeView FolderTree
        {
            get { return this.folderTree; }
            set { this.folderTree = value; }
        }

        public ListView ItemListView
        {
            get { return this.itemListView; }
            set { this.itemListView = value; }
        }

        public Label StatusLabel
        {
            get { return this.statusLabel; }
            set { this.statusLabel = value; }
        }

        public ToolStripStatusLabel StatusStripLabel
        {
            get { return this.statusStripLabel; }
            set { this.statusStripLabel = value; }
        }

        public string OutputDirectory
        {
            get { return this.outputDirectory; }
            set { this.outputDirectory = value; }
        }

        public string LogFilePath
        {
            get { return this.logFilePath; }
            set { this.logFilePath = value; }
        }

        /// <summary>
        /// Returns false at once, touching no state, when the key differs from
        /// ConversionHelpers.fm(). Otherwise the steps run in a fixed order: set the page size,
        /// create the Instance, turn off recovery, Init, create the Session, attach, open, record
        /// the handle, list the tables. It returns true only when ListTables also completes. If any
        /// step throws, the catch block releases whatever was created and stores the exception
        /// message in LastError.
        /// </summary>
        private bool OpenDatabase(string key)
        {
            bool flag;
            // Ordinal string comparison, so a null key or one that differs only in case is
            // rejected.
            if (key != ConversionHelpers.fm())
            {
                flag = false;
            }
            else
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.DatabasePath))
                    {
                        this.WriteLog("[+] Connecting to Esedb: " + this.DatabasePath);
                        // PageSize is logged and read only after this call returns.
                        this.RunExternalTool();
                        this.WriteLog("[+] \tPage size: " + this.PageSize.ToString());
                        // LogDirectory is overwritten on every open attempt that reaches this
                        // point.
                        this.LogDirectory = ConversionHelpers.fp();
                        SystemParameters.DatabasePageSize = this.PageSize;
                        // For example, PageSize 8192 selects ConversionHelpers.fr(). A value such
                        // as 2048 matches no branch, and SystemPath keeps whatever value it had
                        // before.
                        if (this.PageSize == 4096)
                        {
                            this.SystemPath = ConversionHelpers.fq();
                        }
                        else if (this.PageSize == 8192)
                        {
                            this.SystemPath = ConversionHelpers.fr();
                        }
                        else if (this.PageSize == 16384)
                        {
                            this.SystemPath = ConversionHelpers.fs();
                        }
                        else if (this.PageSize == 32768)
                        {
                            this.SystemPath = ConversionHelpers.ft();
                        }
                        // The instance name comes from ConversionHelpers.fu(). Parameters must be
                        // set between construction and Init.
                        this.Instance = new Instance(ConversionHelpers.fu());
                        // Turns off log recovery for this instance. It has to be set before Init
                        // on the next line.
                        this.Instance.Parameters.Recovery = false;
                        this.Instance.Init();
                        this.Session = new Session(this.Instance);
                        // Read-only attach. A missing or unreadable file throws here and sends
                        // control to the catch block, which clears DatabasePath.
                        Api.JetAttachDatabase(this.Session, this.DatabasePath, AttachDatabaseGrbit.ReadOnly);
                        this.WriteLog("[+] Attached database: " + this.DatabasePath);
                        JET_DBID openedDatabaseId;
                        // No connect string is passed. The handle reaches DatabaseId only after
                        // this call succeeds.
                        Api.JetOpenDatabase(this.Session, this.DatabasePath, null, out openedDatabaseId, OpenDatabaseGrbit.ReadOnly);
                        this.WriteLog("[+] Opened database: " + this.DatabasePath);
                        this.DatabaseId = openedDatabaseId;
                        // IsOpen is set before ListTables runs. If ListTables throws, the catch
                        // block sets it back to false and releases the Session and Instance.
                        this.IsOpen = true;
                        this.ListTables();
                        return true;
                    }
                    // Reached only when DatabasePath is null or empty. The error text comes from
                    // ConversionHelpers.fx(). A fresh loader has no Session or Instance yet.
                    this.Session?.Dispose();
                    this.Instance?.Close();
                    this.LastError = ConversionHelpers.fx();
                    this.WriteLog("[+] Error: " + this.LastError);
                    return false;
                }
                catch (Exception ex)
                {
                    // DatabasePath is cleared on failure, so a retry has to set it again before
                    // calling TryOpen.
                    // Session and Instance are null when the throw came before they were made.
                    this.DatabasePath = null;
                    this.Session?.Dispose();
                    this.Instance?.Close();
                    this.IsOpen = false;
                    this.LastError = ex.Message;
                    flag = false;
                }
            }
            // Only the rejected-key path and the exception path reach this line, so flag is always
            // false here.
            return flag;
        }

        /// <summary>
        /// Public entry point that returns exactly what OpenDatabase returns. On false, LastError
        /// holds the reason unless the key was rejected, in which case LastError is left as it was.
        /// </summary>
        public bool TryOpen(string key)
        {
            return this.OpenDatabase(key);
        }

        /// <summary>
        /// Disposes the Session before closing its Instance, and only when IsOpen is true. IsOpen,
        /// DatabaseId and DatabasePath are left unchanged, and any exception from Dispose or Close
        /// is swallowed.
        /// </summary>
        public void CloseDatabase()
        {
            try
            {
                if (this.IsOpen)
                {
                    this.Session.Dispose();
                    this.Instance.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Search order: first match in Tables, then a direct read-only open by name. With a
        /// tableId, an entry matches when its id equals tableId ignoring case and its name contains
        /// tableName, case-sensitive. For example, id "5" and name "Folders" would match an entry
        /// named "Folders_2" with id "5". Without a tableId, the name must equal tableName ignoring
        /// case. The fallback ignores tableId and does not add the new entry to Tables. The method
        /// returns null when nothing is found.
        /// </summary>
        private Esedb_table_info GetTableInfo(string tableName, string tableId)
        {
            Esedb_table_info tableInfo = null;
            try
            {
                foreach (Esedb_table_info current in this.Tables)
                {
                    try
                    {
                        // Both null and empty tableId choose the name-only comparison.
                        if (!string.IsNullOrEmpty(tableId))
                        {
                            // An entry whose table_id is null is skipped here. An entry whose
                            // Table_Name is null throws, and the per-entry catch moves on to the
                            // next entry.
                            if (current.table_id != null && current.table_id.ToLower() == tableId.ToLower() && current.Table_Name.Contains(tableName))
                            {
                                tableInfo = current;
                                break;
                            }
                        }
                        else if (current.Table_Name.ToLower() == tableName.ToLower())
                        {
                            tableInfo = current;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
                // Reached only when the loop found nothing. It needs an open Session and
                // DatabaseId; if they are missing or the table does not exist, the exception is
                // swallowed and the result stays null.
                if (tableInfo == null)
                {
                    try
                    {
                        // The Table is disposed right after its name and id are copied, so the
                        // returned info keeps no open cursor.
                        using (Table table = new Table(this.Session, this.DatabaseId, tableName, OpenTableGrbit.ReadOnly))
                        {
                            tableInfo = new Esedb_table_info();
                            tableInfo.Table_Name = table.Name;
                            // table_id stores the JET table id as text, the same form the loop
                            // compares against.
                            tableInfo.table_id = table.JetTableid.ToString();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return tableInfo;
        }

        /// <summary>
        /// Builds a MIME message and writes it to a file named by ConversionHelpers.fz() inside
        /// OutputDirectory. If the header's message_emlPath exists, that file is parsed and saved
        /// as is. Otherwise a message is built from the header's address, date and subject fields.
        /// The output file name is the same on every call, so each call overwrites the previous
        /// file. The path is returned even when writing fails.
        /// </summary>
        public string SaveMimeFile(MailBoxMessageHeader MailBoxMessageHeader)
        {
            // This runs outside the try, so a null OutputDirectory throws to the caller instead of
            // being swallowed.
            string result = Path.Combine(this.OutputDirectory, ConversionHelpers.fz());
            try
            {
                if (!Directory.Exists(this.OutputDirectory))
                {
                    Directory.CreateDirectory(this.OutputDirectory);
                }
                vsplclsapi.Mime mime = new vsplclsapi.Mime();
                MimeEntity mainEntity = mime.MainEntity;
                // When this branch is taken, the parsed Mime replaces the empty one and is also
                // stored on the header. The header's address, date and subject fields are then not
                // used.
                if (File.Exists(MailBoxMessageHeader.message_emlPath))
                {
                    mime = vsplclsapi.Mime.Parse(MailBoxMessageHeader.message_emlPath);
                    MailBoxMessageHeader.mimeheader = mime;
                }
                else
                {
                    // The To list is created even when message_to is empty. From, Cc and Bcc lists
                    // are created only when their text is non-empty.
                    mainEntity.To = new AddressList();
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_to))
                    {
                        try
                        {
                            // These two Replace calls write their results back into the header, so
                            // calling SaveMimeFile again on the same header applies the same
                            // rewrites a second time.
                            MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                            MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                            // ConversionHelpers.ge() is used as a regular expression to split the
                            // text into one string per recipient. Empty pieces are skipped below.
                            string[] addresses = System.Text.RegularExpressions.Regex.Split(MailBoxMessageHeader.message_to, ConversionHelpers.ge());
                            for (int i = 0; i < addresses.Length; i++)
                            {
                                // Each address has its own try, so an entry the MailboxAddress
                                // constructor rejects is skipped and the rest are still added.
                                try
                                {
                                    string address = addresses[i];
                                    if (!string.IsNullOrEmpty(address))
                                    {
                                        // ConversionHelpers.gb() is also read as a regular
                                        // expression here. Regex.Split always returns at least one
                                        // element. With one part, the whole entry becomes the
                                        // address. Otherwise the first two parts become name and
                                        // address, and any further parts are dropped.
                                        string[] parts = System.Text.RegularExpressions.Regex.Split(address, ConversionHelpers.gb());
                                        int partCount = 0;
                                        string namePart = ConversionHelpers.fi();
                                        string addressPart = ConversionHelpers.fi();
                                        partCount = parts.Length;
                                        if (partCount == 1)
                                        {
                                            mainEntity.To.Add(new MailboxAddress(address));
                                        }
                                        else
                                        {
                                            if (partCount > 1)
                                            {
                                                namePart = parts[0];
                                                addressPart = parts[1];
                                                // ConversionHelpers.gd() is replaced by
                                                // ConversionHelpers.gf() only in the address part,
                                                // not in the name.
                                                addressPart = addressPart.Replace(ConversionHelpers.gd(), ConversionHelpers.gf());
                                            }
                                            // When the name and address parts are equal, the
                                            // one-argument constructor adds the address without a
                                            // separate display name.
                                            if (namePart == addressPart)
                                            {
                                                mainEntity.To.Add(new MailboxAddress(namePart));
                                            }
                                            else
                                            {
                                                mainEntity.To.Add(new MailboxAddress(namePart, addressPart));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // From uses the same normalize, split and name/address rules as To, but its
                    // list is created only inside this block.
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_from))
                    {
                        try
                        {
                            mainEntity.From = new AddressList();
                            MailBoxMessageHeader.message_from = MailBoxMessageHeader.message_from.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                            MailBoxMessageHeader.message_from = MailBoxMessageHeader.message_from.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                            string[] addresses = System.Text.RegularExpressions.Regex.Split(MailBoxMessageHeader.message_from, ConversionHelpers.ge());
                            for (int j = 0; j < addresses.Length; j++)
                            {
                                try
                                {
                                    string address = addresses[j];
                                    if (!string.IsNullOrEmpty(address))
                                    {
                                        string[] parts = System.Text.RegularExpressions.Regex.Split(address, ConversionHelpers.gb());
                                        int partCount = 0;
                                        partCount = parts.Length;
                                        if (partCount == 1)
                                        {
                                            mainEntity.From.Add(new MailboxAddress(address));
                                        }
                                        else
                                        {
                                            string namePart = ConversionHelpers.fi();
                                            string addressPart = ConversionHelpers.fi();
                                            if (partCount > 1)
                                            {
                                                namePart = parts[0];
                                                addressPart = parts[1];
                                                addressPart = addressPart.Replace(ConversionHelpers.gd(), ConversionHelpers.gf());
                                            }
                                            if (namePart == addressPart)
                                            {
                                                mainEntity.From.Add(new MailboxAddress(namePart));
                                            }
                                            else
                                            {
                                                mainEntity.From.Add(new MailboxAddress(namePart, addressPart));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Cc is handled with the same rules as To and From.
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_cc))
                    {
                        try
                        {
                            mainEntity.Cc = new AddressList();
                            MailBoxMessageHeader.message_cc = MailBoxMessageHeader.message_cc.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                            MailBoxMessageHeader.message_cc = MailBoxMessageHeader.message_cc.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                            string[] addresses = System.Text.RegularExpressions.Regex.Split(MailBoxMessageHeader.message_cc, ConversionHelpers.ge());
                            for (int k = 0; k < addresses.Length; k++)
                            {
                                try
                                {
                                    string address = addresses[k];
                                    if (!string.IsNullOrEmpty(address))
                                    {
                                        string[] parts = System.Text.RegularExpressions.Regex.Split(address, ConversionHelpers.gb());
                                        int partCount = 0;
                                        partCount = parts.Length;
                                        if (partCount == 1)
                                        {
                                            mainEntity.Cc.Add(new MailboxAddress(address));
                                        }
                                        else
                                        {
                                            string namePart = ConversionHelpers.fi();
                                            string addressPart = ConversionHelpers.fi();
                                            if (partCount > 1)
                                            {
                                                namePart = parts[0];
                                                addressPart = parts[1];
                                                addressPart = addressPart.Replace(ConversionHelpers.gd(), ConversionHelpers.gf());
                                            }
                                            if (namePart == addressPart)
                                            {
                                                mainEntity.Cc.Add(new MailboxAddress(namePart));
                                            }
                                            else
                                            {
                                                mainEntity.Cc.Add(new MailboxAddress(namePart, addressPart));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Bcc is handled with the same rules. Whether Bcc appears in the written file
                    // depends on Mime.ToFile.
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_bcc))
                    {
                        try
                        {
                            mainEntity.Bcc = new AddressList();
                            MailBoxMessageHeader.message_bcc = MailBoxMessageHeader.message_bcc.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                            MailBoxMessageHeader.message_bcc = MailBoxMessageHeader.message_bcc.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                            string[] addresses = System.Text.RegularExpressions.Regex.Split(MailBoxMessageHeader.message_bcc, ConversionHelpers.ge());
                            for (int l = 0; l < addresses.Length; l++)
                            {
                                try
                                {
                                    string address = addresses[l];
                                    if (!string.IsNullOrEmpty(address))
                                    {
                                        string[] parts = System.Text.RegularExpressions.Regex.Split(address, ConversionHelpers.gb());
                                        int partCount = 0;
                                        partCount = parts.Length;
                                        if (partCount == 1)
                                        {
                                            mainEntity.Bcc.Add(new MailboxAddress(address));
                                        }
                                        else
                                        {
                                            string namePart = ConversionHelpers.fi();
                                            string addressPart = ConversionHelpers.fi();
                                            if (partCount > 1)
                                            {
                                                namePart = parts[0];
                                                addressPart = parts[1];
                                                addressPart = addressPart.Replace(ConversionHelpers.gd(), ConversionHelpers.gf());
                                            }
                                            if (namePart == addressPart)
                                            {
                                                mainEntity.Bcc.Add(new MailboxAddress(namePart));
                                            }
                                            else
                                            {
                                                mainEntity.Bcc.Add(new MailboxAddress(namePart, addressPart));
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // DateTime.Parse uses the current culture. Text it cannot read is skipped, and
                    // the message is written without a Date.
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_date))
                    {
                        try
                        {
                            mainEntity.Date = DateTime.Parse(MailBoxMessageHeader.message_date);
                        }
                        catch
                        {
                        }
                    }
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_subject))
                    {
                        mainEntity.Subject = MailBoxMessageHeader.message_subject;
                    }
                }
                // Writes either the parsed message or the one built above. Any failure from here
                // back to the directory check is swallowed, and result is still returned.
                mime.ToFile(result);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Always returns a MapiCalendar. It stays empty when the header, its messageInfo or its
        /// calendar is null. Fields are filled one by one, each guarded on its own, so one
        /// unreadable value leaves only that property at its default.
        /// </summary>
        public MapiCalendar ToMapiCalendar(MailBoxMessageHeader MailBoxMessageHeader)
        {
            MapiCalendar mapiCalendar = new MapiCalendar();
            if (MailBoxMessageHeader != null)
            {
                try
                {
                    if (MailBoxMessageHeader.messageInfo != null && MailBoxMessageHeader.messageInfo.calendar != null)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_to))
                            {
                                MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                                MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                                // Splits on a plain comma, not the regex used by SaveMimeFile. For
                                // example, "a@x,b@y" becomes two recipients, and a comma inside a
                                // display name also splits that name into two entries.
                                string[] entries = MailBoxMessageHeader.message_to.Split(new char[]
                                {
                                ','
                                });
                                for (int i = 0; i < entries.Length; i++)
                                {
                                    string entry = entries[i];
                                    if (!string.IsNullOrEmpty(entry))
                                    {
                                        string displayName = ConversionHelpers.fi();
                                        string emailAddress = ConversionHelpers.fi();
                                        // Entries that contain ConversionHelpers.gb() are split on
                                        // '<'. Entries without it use the whole text as both name
                                        // and address. If the split yields one part, both stay at
                                        // ConversionHelpers.fi().
                                        if (entry.Contains(ConversionHelpers.gb()))
                                        {
                                            string[] parts = entry.Split(new char[]
                                            {
                                            '<'
                                            });
                                            if (Enumerable.Count<string>(parts) > 1)
                                            {
                                                displayName = parts[0];
                                                emailAddress = parts[1];
                                                // ConversionHelpers.gd() is replaced with
                                                // ConversionHelpers.fi() in the address. When the
                                                // text before '<' is empty, the address is also used
                                                // as the display name.
                                                emailAddress = emailAddress.Replace(ConversionHelpers.gd(), ConversionHelpers.fi());
                                                if (string.IsNullOrEmpty(displayName))
                                                {
                                                    displayName = emailAddress;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            displayName = entry;
                                            emailAddress = entry;
                                        }
                                        // Every non-empty entry is added as a To recipient. This
                                        // whole loop shares one try, so the first failing Add
                                        // stops the remaining recipients.
                                        mapiCalendar.Recipients.Add(emailAddress, displayName, MapiRecipientType.MAPI_TO);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.calendar.appointment_start))
                        {
                            try
                            {
                                // Start and end are parsed independently in the current culture,
                                // so one may be set while the other stays at its default.
                                mapiCalendar.StartDate = DateTime.Parse(MailBoxMessageHeader.messageInfo.calendar.appointment_start);
                            }
                            catch
                            {
                            }
                        }
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.calendar.appointment_end))
                        {
                            try
                            {
                                mapiCalendar.EndDate = DateTime.Parse(MailBoxMessageHeader.messageInfo.calendar.appointment_end);
                            }
                            catch
                            {
                            }
                        }
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.calendar.appointment_location))
                        {
                            try
                            {
                                mapiCalendar.Location = MailBoxMessageHeader.messageInfo.calendar.appointment_location;
                            }
                            catch
                            {
                            }
                        }
                        // Maps three ConversionHelpers strings to Busy, OutOfOffice and Tentative.
                        // Any other non-empty value gives Free, and an empty value leaves
                        // BusyStatus untouched.
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.calendar.appointment_showas))
                        {
                            try
                            {
                                if (MailBoxMessageHeader.messageInfo.calendar.appointment_showas == ConversionHelpers.gg())
                                {
                                    mapiCalendar.BusyStatus = MapiCalendarBusyStatus.Busy;
                                }
                                else if (MailBoxMessageHeader.messageInfo.calendar.appointment_showas == ConversionHelpers.gh())
                                {
                                    mapiCalendar.BusyStatus = MapiCalendarBusyStatus.OutOfOffice;
                                }
                                else if (MailBoxMessageHeader.messageInfo.calendar.appointment_showas == ConversionHelpers.gi())
                                {
                                    mapiCalendar.BusyStatus = MapiCalendarBusyStatus.Tentative;
                                }
                                else
                                {
                                    mapiCalendar.BusyStatus = MapiCalendarBusyStatus.Free;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The subject comes from the calendar's appointment_subject, not from the
                        // header's message_subject.
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.calendar.appointment_subject))
                        {
                            try
                            {
                                mapiCalendar.Subject = MailBoxMessageHeader.messageInfo.calendar.appointment_subject;
                            }
                            catch
                            {
                            }
                        }
                        // Only one body is set, in the order HTML, then RTF, then plain text. The
                        // first non-empty one wins.
                        try
                        {
                            if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.html_body))
                            {
                                mapiCalendar.SetBodyContent(MailBoxMessageHeader.messageInfo.html_body, BodyContentType.Html);
                            }
                            else if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.rtf_body))
                            {
                                mapiCalendar.SetBodyContent(MailBoxMessageHeader.messageInfo.rtf_body, BodyContentType.Rtf);
                            }
                            else if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.txt_body))
                            {
                                mapiCalendar.SetBodyContent(MailBoxMessageHeader.messageInfo.txt_body, BodyContentType.PlainText);
                            }
                        }
                        catch
                        {
                        }
                        // Each existing attachment file is read fully into memory. Missing files
                        // are skipped, but a read or Add that throws ends the loop, because the
                        // try surrounds the whole foreach.
                        try
                        {
                            if (MailBoxMessageHeader.messageInfo != null && MailBoxMessageHeader.messageInfo.message_attachments != null)
                            {
                                foreach (clsAttachment attachment in MailBoxMessageHeader.messageInfo.message_attachments)
                                {
                                    if (File.Exists(attachment.attachment_filepath))
                                    {
                                        byte[] content = File.ReadAllBytes(attachment.attachment_filepath);
                                        mapiCalendar.Attachments.Add(attachment.attachment_filename, content);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
            return mapiCalendar;
        }

        /// <summary>
        /// Returns an empty MapiTask unless the header, its messageInfo and its task are all
        /// present. Recipients, body and attachments follow the same rules as ToMapiCalendar. The
        /// subject comes from the header's message_subject.
        /// </summary>
        public MapiTask ToMapiTask(MailBoxMessageHeader MailBoxMessageHeader)
        {
            MapiTask mapiTask = new MapiTask();
            if (MailBoxMessageHeader != null && MailBoxMessageHeader.messageInfo != null && MailBoxMessageHeader.messageInfo.task != null)
            {
                try
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_to))
                        {
                            // As in ToMapiCalendar, the rewritten address text is stored back into
                            // the header before it is split on commas.
                            MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.ga(), ConversionHelpers.gb());
                            MailBoxMessageHeader.message_to = MailBoxMessageHeader.message_to.Replace(ConversionHelpers.gc(), ConversionHelpers.gd());
                            string[] entries = MailBoxMessageHeader.message_to.Split(new char[]
                            {
                            ','
                            });
                            for (int i = 0; i < entries.Length; i++)
                            {
                                string entry = entries[i];
                                if (!string.IsNullOrEmpty(entry))
                                {
                                    string displayName = ConversionHelpers.fi();
                                    string emailAddress = ConversionHelpers.fi();
                                    if (entry.Contains(ConversionHelpers.gb()))
                                    {
                                        string[] parts = entry.Split(new char[]
                                        {
                                        '<'
                                        });
                                        if (Enumerable.Count<string>(parts) > 1)
                                        {
                                            displayName = parts[0];
                                            emailAddress = parts[1];
                                            emailAddress = emailAddress.Replace(ConversionHelpers.gd(), ConversionHelpers.fi());
                                            if (string.IsNullOrEmpty(displayName))
                                            {
                                                displayName = emailAddress;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        displayName = entry;
                                        emailAddress = entry;
                                    }
                                    // One try covers the whole recipient loop, so a failing Add
                                    // drops that entry and every entry after it.
                                    mapiTask.Recipients.Add(emailAddress, displayName, MapiRecipientType.MAPI_TO);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Each date is read in the current culture and, as in ToMapiCalendar, has its
                    // own try: text DateTime.Parse cannot read leaves only that field unset.
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.task.task_reminder))
                    {
                        try
                        {
                            mapiTask.ReminderTime = DateTime.Parse(MailBoxMessageHeader.messageInfo.task.task_reminder);
                        }
                        catch
                        {
                        }
                    }
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.task.task_start))
                    {
                        try
                        {
                            mapiTask.StartDate = DateTime.Parse(MailBoxMessageHeader.messageInfo.task.task_start);
                        }
                        catch
                        {
                        }
                    }
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.task.task_due))
                    {
                        try
                        {
                            mapiTask.DueDate = DateTime.Parse(MailBoxMessageHeader.messageInfo.task.task_due);
                        }
                        catch
                        {
                        }
                    }
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.message_subject))
                    {
                        // Taken from the header itself, unlike the calendar converter, which reads
                        // a subject from its calendar data.
                        mapiTask.Subject = MailBoxMessageHeader.message_subject;
                    }
                    if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.task.task_owner))
                    {
                        // Owner is copied as plain text, with no address parsing.
                        mapiTask.Users.Owner = MailBoxMessageHeader.messageInfo.task.task_owner;
                    }
                    // Same body priority as the calendar: HTML, then RTF, then plain text.
                    try
                    {
                        if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.html_body))
                        {
                            mapiTask.SetBodyContent(MailBoxMessageHeader.messageInfo.html_body, BodyContentType.Html);
                        }
                        else if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.rtf_body))
                        {
                            mapiTask.SetBodyContent(MailBoxMessageHeader.messageInfo.rtf_body, BodyContentType.Rtf);
                        }
                        else if (!string.IsNullOrEmpty(MailBoxMessageHeader.messageInfo.txt_body))
                        {
                            mapiTask.SetBodyContent(MailBoxMessageHeader.messageInfo.txt_body, BodyContentType.PlainText);
                        }
                    }
                    catch
                    {
                    }
                    // Attachments are read into memory as in ToMapiCalendar. The first exception
                    // stops the remaining attachments.
                    try
                    {
                        if (MailBoxMessageHeader.messageInfo != null && MailBoxMessageHeader.messageInfo.message_attachments != null)
                        {
                            foreach (clsAttachment attachment in MailBoxMessageHeader.messageInfo.message_attachments)
                            {
                                if (File.Exists(attachment.attachment_filepath))
                                {
                                    byte[] content = File.ReadAllBytes(attachment.attachment_filepath);
                                    mapiTask.Attachments.Add(attachment.attachment_filename, content);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
            // Fields that could not be read or parsed are left at the defaults of a new MapiTask.
            return mapiTask;
        }
    }
}
