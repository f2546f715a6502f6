/*
 * Writes message attachments out as files under TempDirectory, builds message header lists from a
 * folder's table, and loads the folder hierarchy of an ESE database into a WinForms TreeView
 * through the Esent Interop API. Table reads share one path: narrow the table's columns to a named
 * set from DatabaseHeaderInfo with GetTableColumnInfos, read rows with ReadTableRows or
 * ReadTableRows2, then pull single values by column name with GetRowValue. The folder loaders fill
 * the shared MailboxFolders cache only while it is null, rebuild Mailboxes from it on every call,
 * then add one root node per mailbox with folder nodes nested beneath it. Each UI update checks
 * InvokeRequired and, from another thread, runs through a small holder object passed to Invoke, so
 * the loaders can be called from a worker thread. Most steps swallow exceptions, so a bad row,
 * column or node is skipped and the load goes on.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Isam.Esent.Interop;
using System.Windows.Forms;

namespace Esedb.Mailbox
{
    using vsplclsapi;

    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Saves each attachment in the list from the table named by tj() joined to
        /// folder.table_name, using the ATTACHMENT_2013_2016_2019_COLUMN set. For each attachment
        /// it reads that attachment's rows, takes the file name from column tl() and the data from
        /// column tm(), writes the data under TempDirectory and records the name and path on the
        /// attachment object. Nothing happens when the table is not found or its columns cannot be
        /// listed.
        /// </summary>
        private void ExtractAttachmentsByFolder(List<clsAttachment> attachments, MailboxFolder folder)
        {
            string tableName = a.ConversionHelpers.tj() + folder.table_name;
            // The table must be found before any column or row is read; a null from GetTableInfo
            // ends the method with every attachment left untouched.
            if (this.GetTableInfo(tableName, a.ConversionHelpers.fi()) != null)
            {
                // The comma-separated constant is split into names, and only table columns with
                // exactly those names are kept, in the table's own column order. A null result
                // skips all attachments, while an empty list still goes on to the row reads.
                List<ColumnInfo> columns = this.GetTableColumnInfos(tableName, DatabaseHeaderInfo.ATTACHMENT_2013_2016_2019_COLUMN.Split(new char[] { ',' }));
                if (columns != null)
                {
                    foreach (clsAttachment attachment in attachments)
                    {
                        // Each attachment has its own try, so a failed read leaves that
                        // attachment's name and path as they were and the loop moves on to the
                        // next one.
                        try
                        {
                            // ReadTableRows is given tk() and this attachment's id; a null result
                            // skips the attachment without setting its name or path.
                            Esedb_Data_Rows dataRows = this.ReadTableRows(tableName, columns, true, a.ConversionHelpers.tk(), attachment.attachment_id);
                            if (dataRows != null)
                            {
                                try
                                {
                                    List<Hashtable> rows = dataRows.Rows;
                                    // Both values come from the first row holding the column; a
                                    // column absent from every row gives the default that
                                    // GetRowValue starts from.
                                    string fileName = this.GetRowValue(a.ConversionHelpers.tl(), rows);
                                    string hexString = this.GetRowValue(a.ConversionHelpers.tm(), rows);
                                    // Every tn() in the name becomes to() before the name is
                                    // joined to TempDirectory, so the stored file name and the
                                    // written file agree.
                                    fileName = fileName.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.to());
                                    // The directory is checked and created for each attachment, so
                                    // removing TempDirectory between attachments does not stop
                                    // later writes.
                                    if (!Directory.Exists(this.TempDirectory))
                                    {
                                        Directory.CreateDirectory(this.TempDirectory);
                                    }
                                    // Must run before this attachment's path is stored below:
                                    // GetAttachmentPath compares against the paths already set on
                                    // attachments of the same list.
                                    string filePath = this.GetAttachmentPath(attachments, attachment, fileName);
                                    try
                                    {
                                        // A file is written only when there is data and the
                                        // combined path resolves inside TempDirectory; a name that
                                        // resolves elsewhere, for example through '..' segments or
                                        // a rooted name that Path.Combine returns as is, is not
                                        // written.
                                        if (!string.IsNullOrEmpty(hexString) && IsPathInsideDirectory(this.TempDirectory, filePath))
                                        {
                                            // FilterEvenCharsToBytes turns the text from the data
                                            // column into the bytes that are written.
                                            byte[] bytes = FilterEvenCharsToBytes(hexString);
                                            // WriteAllBytes overwrites an existing file, such as
                                            // one left by an earlier read of the message.
                                            File.WriteAllBytes(filePath, bytes);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // Name and path are recorded even when no file was written
                                    // (empty data, a path outside TempDirectory or a failed
                                    // write), because the write has its own catch; a later
                                    // attachment with the same name therefore still gets the id
                                    // prefix.
                                    attachment.attachment_filename = fileName;
                                    attachment.attachment_filepath = filePath;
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
                }
            }
        }
        /// <summary>
        /// Same steps as ExtractAttachmentsByFolder, but for a caller-given table and the
        /// ATTACHMENT_20032007_COLUMN set, with the name in column mp() and the data in column
        /// tp(). It does not look the table up first; an error while listing its columns makes
        /// GetTableColumnInfos return null, which stops it instead.
        /// </summary>
        private void ExtractAttachmentsByTable(List<clsAttachment> attachments, string tableName)
        {
            List<ColumnInfo> columns = this.GetTableColumnInfos(tableName, DatabaseHeaderInfo.ATTACHMENT_20032007_COLUMN.Split(new char[] { ',' }));
            if (columns != null)
            {
                foreach (clsAttachment attachment in attachments)
                {
                    try
                    {
                        // Rows are chosen with pn() and this attachment's id; pn() takes the place
                        // of the tk() used with the newer column set.
                        Esedb_Data_Rows dataRows = this.ReadTableRows(tableName, columns, true, a.ConversionHelpers.pn(), attachment.attachment_id);
                        if (dataRows != null)
                        {
                            try
                            {
                                List<Hashtable> rows = dataRows.Rows;
                                string fileName = this.GetRowValue(a.ConversionHelpers.mp(), rows);
                                string hexString = this.GetRowValue(a.ConversionHelpers.tp(), rows);
                                // Same name rewrite as the folder version, so file names are
                                // stored alike for both column layouts.
                                fileName = fileName.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.to());
                                if (!Directory.Exists(this.TempDirectory))
                                {
                                    Directory.CreateDirectory(this.TempDirectory);
                                }
                                // Called before this attachment's path is stored, so the duplicate
                                // check sees only paths set on other list members and any path
                                // this object already held.
                                string filePath = this.GetAttachmentPath(attachments, attachment, fileName);
                                try
                                {
                                    // Same gate as the folder version: data present and the
                                    // resolved path inside TempDirectory.
                                    if (!string.IsNullOrEmpty(hexString) && IsPathInsideDirectory(this.TempDirectory, filePath))
                                    {
                                        byte[] bytes = FilterEvenCharsToBytes(hexString);
                                        File.WriteAllBytes(filePath, bytes);
                                    }
                                }
                                catch
                                {
                                }
                                // Stored whether or not a file was written, so the list keeps one
                                // path per attachment that was read.
                                attachment.attachment_filename = fileName;
                                attachment.attachment_filepath = filePath;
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
            }
        }
        /// <summary>
        /// Same steps as ExtractAttachmentsByTable, against the AttachmentTableName table, choosing
        /// rows with tq() and each attachment id; it shares the 20032007 column set and the mp()
        /// and tp() column names with it.
        /// </summary>
        private void ExtractAttachments(List<clsAttachment> attachments)
        {
            List<ColumnInfo> columns = this.GetTableColumnInfos(AttachmentTableName, DatabaseHeaderInfo.ATTACHMENT_20032007_COLUMN.Split(new char[] { ',' }));
            if (columns != null)
            {
                foreach (clsAttachment attachment in attachments)
                {
                    try
                    {
                        // The table is read once per attachment, so a list of n attachments costs
                        // n row reads.
                        Esedb_Data_Rows dataRows = this.ReadTableRows(AttachmentTableName, columns, true, a.ConversionHelpers.tq(), attachment.attachment_id);
                        if (dataRows != null)
                        {
                            try
                            {
                                List<Hashtable> rows = dataRows.Rows;
                                string fileName = this.GetRowValue(a.ConversionHelpers.mp(), rows);
                                string hexString = this.GetRowValue(a.ConversionHelpers.tp(), rows);
                                // Every tn() becomes to() here as in the other two readers.
                                fileName = fileName.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.to());
                                if (!Directory.Exists(this.TempDirectory))
                                {
                                    Directory.CreateDirectory(this.TempDirectory);
                                }
                                // The path is chosen before the write and kept on the attachment
                                // even if the write then fails.
                                string filePath = this.GetAttachmentPath(attachments, attachment, fileName);
                                try
                                {
                                    // Same gate as the other readers: data present and the path
                                    // inside TempDirectory.
                                    if (!string.IsNullOrEmpty(hexString) && IsPathInsideDirectory(this.TempDirectory, filePath))
                                    {
                                        byte[] bytes = FilterEvenCharsToBytes(hexString);
                                        File.WriteAllBytes(filePath, bytes);
                                    }
                                }
                                catch
                                {
                                }
                                attachment.attachment_filename = fileName;
                                attachment.attachment_filepath = filePath;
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
            }
        }
        /// <summary>
        /// The path an attachment is saved under in TempDirectory. A name that an earlier
        /// attachment of the same list already took gets the attachment id in front, so both
        /// files are kept.
        /// </summary>
        private string GetAttachmentPath(List<clsAttachment> attachments, clsAttachment attachment, string fileName)
        {
            string filePath = Path.Combine(this.TempDirectory, fileName);
            // Only paths already stored on list members count; files on disk from other lists are
            // not looked at. Example: ids 5 and 7 both named a.txt; the first gets
            // TempDirectory/a.txt, the second finds that path taken and gets
            // TempDirectory/7_a.txt. The prefixed path is not checked again. An attachment that
            // already holds the plain path from an earlier pass matches itself and gets the
            // prefixed name.
            if (attachments.Exists(x => x.attachment_filepath == filePath))
            {
                filePath = Path.Combine(this.TempDirectory, attachment.attachment_id + "_" + fileName);
            }
            return filePath;
        }
        /// <summary>
        /// Returns true when path, made absolute, lies under directory, made absolute; a null or
        /// empty directory means the current working directory. The comparison ignores case.
        /// </summary>
        private static bool IsPathInsideDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory);
            // The trailing separator keeps a sibling sharing the prefix from matching: with base
            // C:\Temp, the path C:\TempX\f would pass a plain prefix test but fails against
            // C:\Temp\.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // The directory itself, with nothing after it, does not match once the separator has
            // been appended.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Chooses the header reader by SystemPath. A version matching none of the listed
        /// values gives an empty list.
        /// </summary>
        public List<MailBoxMessageHeader> GetMessageHeaders(MailboxFolder folder, Mailbox mailbox)
        {
            List<MailBoxMessageHeader> headers = new List<MailBoxMessageHeader>();
            // SystemPath is compared by exact string equality; the branches are tried in order and
            // only the first match runs.
            if (SystemPath == a.ConversionHelpers.fq() || SystemPath == a.ConversionHelpers.fr())
            {
                headers = this.LoadMessageHeaders(folder);
            }
            else if (SystemPath == a.ConversionHelpers.fs())
            {
                // Only this reader is given the mailbox argument.
                headers = this.ListMailboxMessages(folder, mailbox);
            }
            else if (SystemPath == a.ConversionHelpers.ft() || SystemPath == a.ConversionHelpers.tr() || SystemPath == a.ConversionHelpers.ts())
            {
                headers = this.ListFolderMessages(folder);
            }
            return headers;
        }
        /// <summary>
        /// Scans the rows in order and takes the value from the first row whose keys include
        /// columnName, matched exactly and case-sensitively; no later row is read once it is found.
        /// </summary>
        private string GetRowValue(string columnName, List<Hashtable> rows)
        {
            // Result when no row holds the column; it still goes through the replacements at the
            // end.
            string value = a.ConversionHelpers.fi();
            bool found = false;
            foreach (Hashtable row in rows)
            {
                // found is set inside the inner loop, so the outer loop stops at the start of the
                // next row.
                if (found)
                {
                    break;
                }
                foreach (string key in row.Keys)
                {
                    if (key == columnName)
                    {
                        // The cell is turned into text through the tt() format string.
                        value = string.Format(a.ConversionHelpers.tt(), row[key]);
                        found = true;
                        break;
                    }
                }
            }
            // Applied to every result, found or not: each kk() is removed, and a value that then
            // equals tu() becomes fi().
            value = value.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
            if (value == a.ConversionHelpers.tu())
            {
                value = a.ConversionHelpers.fi();
            }
            return value;
        }
        /// <summary>
        /// Keeps the column info of each entry whose Column_Name is one of columnNames. Output
        /// follows the order of columnInfos, not of columnNames, and each entry is added at most
        /// once even if its name appears twice in columnNames.
        /// </summary>
        public List<ColumnInfo> FilterColumnInfos(List<Esedb_table_column_info> columnInfos, string[] columnNames)
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            try
            {
                // A null columnInfos throws here and the outer catch makes the method return null;
                // a null columnNames instead fails inside the per-entry try, giving an empty list.
                foreach (Esedb_table_column_info columnInfo in columnInfos)
                {
                    try
                    {
                        foreach (string columnName in columnNames)
                        {
                            if (columnInfo.Column_Name == columnName)
                            {
                                columns.Add(columnInfo.columnInfo);
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return columns;
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Lists the columns of tableName through the open Session and DatabaseId and keeps those
        /// named in columnNames, in the table's column order. Returns null for a null or empty
        /// tableName or when listing the columns throws; otherwise a list, possibly empty. Callers
        /// test only for null, so an empty list still leads to row reads.
        /// </summary>
        public List<ColumnInfo> GetTableColumnInfos(string tableName, string[] columnNames)
        {
            try
            {
                List<ColumnInfo> columns = new List<ColumnInfo>();
                if (!string.IsNullOrEmpty(tableName))
                {
                    try
                    {
                        // The column enumeration runs inside the try, so an error raised while
                        // stepping through the columns also returns null.
                        foreach (ColumnInfo column in Api.GetTableColumns(Session, DatabaseId, tableName))
                        {
                            try
                            {
                                foreach (string columnName in columnNames)
                                {
                                    // Names are compared with ==, so case must match exactly.
                                    if (column.Name == columnName)
                                    {
                                        columns.Add(column);
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        return columns;
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Builds one header per row of the folder's table, filling sender, date and subject from
        /// several fallback columns and leaving out rows whose type or class is on an exclusion
        /// list. A null folder, a table that is not found, unreadable columns or a null row read
        /// give an empty list.
        /// </summary>
        public List<MailBoxMessageHeader> LoadMessageHeaders(MailboxFolder folder)
        {
            List<MailBoxMessageHeader> headers = new List<MailBoxMessageHeader>();
            if (folder != null)
            {
                Esedb_table_info tableInfo = null;
                // A folder with a table name is looked up by that name alone; one without passes
                // its folder_id as the second argument.
                if (!string.IsNullOrEmpty(folder.table_name))
                {
                    tableInfo = this.GetTableInfo(folder.table_name, a.ConversionHelpers.fi());
                }
                else
                {
                    tableInfo = this.GetTableInfo(folder.table_name, folder.folder_id);
                }
                if (tableInfo != null)
                {
                    // The column set in HEADER_2003_2007_COLUMN bounds what GetRowValue can find
                    // below; a name left out of that set always falls back to the default.
                    List<ColumnInfo> columns = this.GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.HEADER_2003_2007_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        // Unlike the attachment reads, no key and no id are passed; the false flag
                        // and two fi() values take their places, and each returned entry is
                        // handled as one message.
                        List<Esedb_Data_Rows> dataRowsList = this.ReadTableRows2(tableInfo.Table_Name, columns, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (dataRowsList != null)
                        {
                            foreach (Esedb_Data_Rows dataRows in dataRowsList)
                            {
                                // A header object is made for every row but added only when the
                                // row passes the type and class filter at the end.
                                MailBoxMessageHeader header = new MailBoxMessageHeader();
                                List<Hashtable> rows = dataRows.Rows;
                                if (rows != null)
                                {
                                    string headerId = this.GetRowValue(a.ConversionHelpers.tv(), rows);
                                    string messageType = this.GetRowValue(a.ConversionHelpers.tw(), rows);
                                    string fromText = this.GetRowValue(a.ConversionHelpers.tx(), rows);
                                    string email_senders = this.GetRowValue(a.ConversionHelpers.ty(), rows);
                                    string shortBody = this.GetRowValue(a.ConversionHelpers.ks(), rows);
                                    string has_attachments = this.GetRowValue(a.ConversionHelpers.tz(), rows);
                                    // Sender fallbacks, tried in order: when column ty() is empty,
                                    // fromText is replaced by column ua() run through
                                    // DecodeHexSubject.
                                    if (string.IsNullOrEmpty(email_senders))
                                    {
                                        fromText = this.GetRowValue(a.ConversionHelpers.ua(), rows);
                                        if (!string.IsNullOrEmpty(fromText))
                                        {
                                            fromText = DecodeHexSubject(fromText);
                                        }
                                    }
                                    // A fromText holding both sx() and sy() is passed through
                                    // StripBodyMarkup, and that result replaces email_senders even
                                    // when ty() gave a value.
                                    if (fromText.Contains(a.ConversionHelpers.sx()) && fromText.Contains(a.ConversionHelpers.sy()))
                                    {
                                        email_senders = StripBodyMarkup(fromText);
                                    }
                                    // While the senders are empty or lack sx(), column ub() and
                                    // then column uc() are tried, each decoded by
                                    // DecodeHexSubject. Each step replaces email_senders outright,
                                    // so an empty uc() value leaves it empty.
                                    if (string.IsNullOrEmpty(email_senders) || !email_senders.Contains(a.ConversionHelpers.sx()))
                                    {
                                        email_senders = this.GetRowValue(a.ConversionHelpers.ub(), rows);
                                        if (!string.IsNullOrEmpty(email_senders))
                                        {
                                            email_senders = DecodeHexSubject(email_senders);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(email_senders) || !email_senders.Contains(a.ConversionHelpers.sx()))
                                    {
                                        email_senders = this.GetRowValue(a.ConversionHelpers.uc(), rows);
                                        if (!string.IsNullOrEmpty(email_senders))
                                        {
                                            email_senders = DecodeHexSubject(email_senders);
                                        }
                                    }
                                    // Date fallbacks: columns mn(), ud(), ue(), uf() and ug() are
                                    // tried in that order, each non-empty value going through
                                    // FormatFileTime with the ln() format. The first that gives a
                                    // non-empty string is kept; a value that formats to empty
                                    // moves on to the next column.
                                    string messageDate = this.GetRowValue(a.ConversionHelpers.mn(), rows);
                                    if (!string.IsNullOrEmpty(messageDate))
                                    {
                                        messageDate = FormatFileTime(messageDate, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(messageDate))
                                    {
                                        messageDate = this.GetRowValue(a.ConversionHelpers.ud(), rows);
                                        if (!string.IsNullOrEmpty(messageDate))
                                        {
                                            messageDate = FormatFileTime(messageDate, a.ConversionHelpers.ln());
                                        }
                                    }
                                    if (string.IsNullOrEmpty(messageDate))
                                    {
                                        messageDate = this.GetRowValue(a.ConversionHelpers.ue(), rows);
                                        if (!string.IsNullOrEmpty(messageDate))
                                        {
                                            messageDate = FormatFileTime(messageDate, a.ConversionHelpers.ln());
                                        }
                                    }
                                    if (string.IsNullOrEmpty(messageDate))
                                    {
                                        messageDate = this.GetRowValue(a.ConversionHelpers.uf(), rows);
                                        if (!string.IsNullOrEmpty(messageDate))
                                        {
                                            messageDate = FormatFileTime(messageDate, a.ConversionHelpers.ln());
                                        }
                                    }
                                    if (string.IsNullOrEmpty(messageDate))
                                    {
                                        messageDate = this.GetRowValue(a.ConversionHelpers.ug(), rows);
                                        if (!string.IsNullOrEmpty(messageDate))
                                        {
                                            messageDate = FormatFileTime(messageDate, a.ConversionHelpers.ln());
                                        }
                                    }
                                    // Class and subject are read as stored, with none of the
                                    // decoding the sender columns get.
                                    string messageClass = this.GetRowValue(a.ConversionHelpers.uh(), rows);
                                    string subject = this.GetRowValue(a.ConversionHelpers.ui(), rows);
                                    string subjectSuffix = this.GetRowValue(a.ConversionHelpers.uj(), rows);
                                    // The sender list is folded into fromText: when fromText has
                                    // no ga(), a sender list containing sx() is appended between
                                    // ga() and gc(); otherwise the address already there is
                                    // checked.
                                    if (!string.IsNullOrEmpty(email_senders))
                                    {
                                        if (!fromText.Contains(a.ConversionHelpers.ga()))
                                        {
                                            if (email_senders.Contains(a.ConversionHelpers.sx()))
                                            {
                                                fromText = fromText + a.ConversionHelpers.ga() + email_senders + a.ConversionHelpers.gc();
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(email_senders))
                                        {
                                            // When the text already holds an address, an invalid
                                            // one is replaced by the first valid comma-separated
                                            // candidate. If no candidate is valid, the whole list
                                            // is substituted. An empty address (nothing between
                                            // the delimiters) is filled in between them.
                                            string address = this.ExtractBetween(fromText, a.ConversionHelpers.ga(), a.ConversionHelpers.gc());
                                            if (!IsValidAddress(address))
                                            {
                                                foreach (string candidate in email_senders.Split(new char[] { ',' }))
                                                {
                                                    if (!string.IsNullOrEmpty(candidate) && IsValidAddress(candidate))
                                                    {
                                                        email_senders = candidate;
                                                        break;
                                                    }
                                                }
                                                // Replace swaps every occurrence of the old address
                                                // in fromText, not just the one between the
                                                // delimiters.
                                                fromText = address.Length > 0 ? fromText.Replace(address, email_senders)
                                                    : fromText.Replace(a.ConversionHelpers.ga() + a.ConversionHelpers.gc(), a.ConversionHelpers.ga() + email_senders + a.ConversionHelpers.gc());
                                            }
                                        }
                                    }
                                    // gf() is added only after a non-empty subject: an empty
                                    // subject gives just the suffix, and an empty suffix leaves
                                    // the subject ending in gf().
                                    if (!string.IsNullOrEmpty(subject))
                                    {
                                        subject += a.ConversionHelpers.gf();
                                    }
                                    subject += subjectSuffix;
                                    // A row is kept only when messageType equals none of the
                                    // thirty listed values, compared exactly and case-sensitively,
                                    // and the lower-cased messageClass is not vo().
                                    if (!(messageType == a.ConversionHelpers.uk()) && !(messageType == a.ConversionHelpers.ul()) && !(messageType == a.ConversionHelpers.um()) && !(messageType == a.ConversionHelpers.un()) && !(messageType == a.ConversionHelpers.uo()) && !(messageType == a.ConversionHelpers.up()) && !(messageType == a.ConversionHelpers.uq()) && !(messageType == a.ConversionHelpers.ur()) && !(messageType == a.ConversionHelpers.us()) && !(messageType == a.ConversionHelpers.ut()) && !(messageType == a.ConversionHelpers.uu()) && !(messageType == a.ConversionHelpers.uv()) && !(messageType == a.ConversionHelpers.uw()) && !(messageType == a.ConversionHelpers.ux()) && !(messageType == a.ConversionHelpers.uy()) && !(messageType == a.ConversionHelpers.uz()) && !(messageType == a.ConversionHelpers.va()) && !(messageType == a.ConversionHelpers.vb()) && !(messageType == a.ConversionHelpers.vc()) && !(messageType == a.ConversionHelpers.vd()) && !(messageType == a.ConversionHelpers.ve()) && !(messageType == a.ConversionHelpers.vf()) && !(messageType == a.ConversionHelpers.vg()) && !(messageType == a.ConversionHelpers.vh()) && !(messageType == a.ConversionHelpers.vi()) && !(messageType == a.ConversionHelpers.vj()) && !(messageType == a.ConversionHelpers.vk()) && !(messageType == a.ConversionHelpers.vl()) && !(messageType == a.ConversionHelpers.vm()) && !(messageType == a.ConversionHelpers.vn()) && !(messageClass.ToLower() == a.ConversionHelpers.vo()))
                                    {
                                        // Only these seven fields are set; the header's other
                                        // fields keep their defaults.
                                        header.message_header_id = headerId;
                                        header.message_type = messageType;
                                        header.message_from = fromText;
                                        header.message_hasattachment = has_attachments;
                                        header.message_subject = subject;
                                        header.message_date = messageDate;
                                        header.short_body = shortBody;
                                        headers.Add(header);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return headers;
        }
        /// <summary>
        /// Shows a status line: in ItemListView as a new log row when that list exists, otherwise
        /// in StatusLabel and, if present, StatusStripLabel. With neither control, nothing is
        /// shown.
        /// </summary>
        private void SetStatusText(string message)
        {
            // The updater carries the text and this owner so the same work can be handed to the UI
            // thread through a parameterless MethodInvoker.
            EsedbMailboxLoader.LogLineUpdater updater = new EsedbMailboxLoader.LogLineUpdater();
            updater.text = message;
            updater.owner = this;
            if (ItemListView != null)
            {
                // From another thread the row is added by updater.AppendLogItem on the control's
                // thread; Invoke waits for it, and this call returns without touching the list
                // itself.
                if (ItemListView.InvokeRequired)
                {
                    ItemListView.Invoke(new MethodInvoker(updater.AppendLogItem));
                    return;
                }
                try
                {
                    // Every ri() and rp() is removed from the text before display.
                    updater.text = updater.text.Replace(a.ConversionHelpers.ri(), a.ConversionHelpers.fi()).Replace(a.ConversionHelpers.rp(), a.ConversionHelpers.fi());
                    ListViewItem listViewItem = new ListViewItem(updater.text);
                    // Colouring uses the count before the add: counts 0, 2 and 4 give green rows,
                    // so the first row and every second one after it are green. Example: with two
                    // rows present, the new third row is green.
                    if (ItemListView.Items.Count % 2 == 0)
                    {
                        listViewItem.Font = new System.Drawing.Font(listViewItem.Font, listViewItem.Font.Style | System.Drawing.FontStyle.Regular);
                        listViewItem.ForeColor = System.Drawing.Color.Green;
                    }
                    ItemListView.Items.Add(listViewItem);
                    // Scrolls to the new last row and repaints at once, so the line shows while a
                    // long load keeps the UI thread busy.
                    ItemListView.EnsureVisible(ItemListView.Items.Count - 1);
                    ItemListView.Invalidate();
                    ItemListView.Update();
                    return;
                }
                catch
                {
                    // An error while adding the row is dropped and the status label is not tried
                    // in its place.
                    return;
                }
            }
            if (this.StatusLabel != null)
            {
                if (this.StatusLabel.InvokeRequired)
                {
                    // Off the UI thread, the label update is left to updater.SetStatusText through
                    // Invoke, which waits for it.
                    this.StatusLabel.Invoke(new MethodInvoker(updater.SetStatusText));
                    return;
                }
                updater.text = updater.text.Replace(a.ConversionHelpers.ri(), a.ConversionHelpers.fi()).Replace(a.ConversionHelpers.rp(), a.ConversionHelpers.fi());
                this.StatusLabel.Text = updater.text;
                // Update and Refresh force an immediate repaint of the label.
                this.StatusLabel.Update();
                this.StatusLabel.Refresh();
                if (this.StatusStripLabel != null)
                {
                    this.StatusStripLabel.Text = updater.text;
                }
            }
        }
        /// <summary>
        /// Reads table vq(): rows whose vr() column equals vs() give a parent id from column vt(),
        /// and rows whose vr() is vu() become candidates. The id returned is column tl() of a
        /// candidate whose vt() equals that parent id; vp() is returned when the table, its
        /// columns, its rows or a match are missing.
        /// </summary>
        public string FindRootObjectId()
        {
            string rootId = a.ConversionHelpers.vp();
            Esedb_table_info tableInfo = this.GetTableInfo(a.ConversionHelpers.vq(), a.ConversionHelpers.fi());
            if (tableInfo != null)
            {
                List<ColumnInfo> columns = this.GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.MYOBJECT_COLUMNS.Split(new char[] { ',' }));
                if (columns != null)
                {
                    List<Esedb_Data_Rows> dataRowsList = this.ReadTableRows2(tableInfo.Table_Name, columns, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                    if (dataRowsList != null)
                    {
                        // Candidates are set aside and matched after the scan because the parent
                        // id may come from a row read later than they are.
                        List<Esedb_Data_Rows> candidates = new List<Esedb_Data_Rows>();
                        string parentId = a.ConversionHelpers.fi();
                        foreach (Esedb_Data_Rows dataRows in dataRowsList)
                        {
                            List<Hashtable> rows = dataRows.Rows;
                            if (rows != null)
                            {
                                string objectType = this.GetRowValue(a.ConversionHelpers.vr(), rows);
                                if (objectType == a.ConversionHelpers.vs())
                                {
                                    // With several vs() rows the last one read sets parentId; with
                                    // none it stays fi() and candidates are matched against that.
                                    parentId = this.GetRowValue(a.ConversionHelpers.vt(), rows);
                                }
                                if (objectType == a.ConversionHelpers.vu())
                                {
                                    candidates.Add(dataRows);
                                }
                            }
                        }
                        foreach (Esedb_Data_Rows candidate in candidates)
                        {
                            List<Hashtable> candidateRows = candidate.Rows;
                            // There is no break, so when more than one candidate matches, the last
                            // one wins.
                            if (candidateRows != null && this.GetRowValue(a.ConversionHelpers.vt(), candidateRows) == parentId)
                            {
                                rootId = this.GetRowValue(a.ConversionHelpers.tl(), candidateRows);
                            }
                        }
                    }
                }
            }
            return rootId;
        }
        /// <summary>
        /// Returns the name of the first mailbox with this id. When none matches and
        /// LogDirectory equals fp(), vv() is used instead.
        /// </summary>
        public string GetMailboxName(string mailboxId)
        {
            string name = a.ConversionHelpers.fi();
            if (this.Mailboxes != null)
            {
                foreach (Mailbox mailbox in this.Mailboxes)
                {
                    // Ids are compared with exact string equality.
                    if (mailbox.mailbox_id == mailboxId)
                    {
                        name = mailbox.mailbox_name;
                        break;
                    }
                }
            }
            // A matched mailbox whose stored name equals fi() also gets vv() here, since only the
            // name is tested.
            if (LogDirectory == a.ConversionHelpers.fp() && name == a.ConversionHelpers.fi())
            {
                name = a.ConversionHelpers.vv();
            }
            return name;
        }
        /// <summary>
        /// Returns the cached folders whose mailbox_id equals mailboxId, in cache order; null only
        /// while MailboxFolders is unloaded, otherwise a list that may be empty.
        /// </summary>
        private List<MailboxFolder> GetFoldersByMailbox(string mailboxId)
        {
            List<MailboxFolder> list = null;
            if (this.MailboxFolders != null)
            {
                list = new List<MailboxFolder>();
                foreach (MailboxFolder folder in this.MailboxFolders)
                {
                    if (folder.mailbox_id == mailboxId)
                    {
                        list.Add(folder);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Gathers the direct children of parentId: folders whose parent_folder_id equals it, plus,
        /// when parentId is a mailbox id, that mailbox's folders whose parent_folder_id is vw().
        /// The second test lets a mailbox id stand as the parent of its top-level folders. Returns
        /// null only for a null folders list.
        /// </summary>
        private List<MailboxFolder> GetChildFolders(List<MailboxFolder> folders, string parentId)
        {
            List<MailboxFolder> list = null;
            if (folders != null)
            {
                list = new List<MailboxFolder>();
                foreach (MailboxFolder folder in folders)
                {
                    if (folder.parent_folder_id == parentId)
                    {
                        list.Add(folder);
                    }
                    if (folder.mailbox_id == parentId && folder.parent_folder_id == a.ConversionHelpers.vw())
                    {
                        list.Add(folder);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Adds a tree node for each child of parentId under parentNode, then recurses into each
        /// new node with the child's folder_id, so the whole subtree below parentId is built depth
        /// first, in the order the folders appear in the list.
        /// </summary>
        private void AddChildFolderNodes(TreeNode parentNode, string parentId, List<MailboxFolder> folders)
        {
            // The holder objects carry the parent node, the folder list and the current folder so
            // the UI-thread path can run through a parameterless MethodInvoker.
            EsedbMailboxLoader.FolderListHolder context = new EsedbMailboxLoader.FolderListHolder();
            context.Owner = this;
            context.ParentNode = parentNode;
            context.Folders = folders;
            List<MailboxFolder> list = this.GetChildFolders(context.Folders, parentId);
            if (list != null && list.Count > 0)
            {
                using (List<MailboxFolder>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EsedbMailboxLoader.FolderEntryContext builder = new EsedbMailboxLoader.FolderEntryContext();
                        builder.Context = context;
                        builder.Folder = enumerator.Current;
                        // One status line is written per folder before its node is added.
                        SetStatusText(a.ConversionHelpers.vx() + builder.Folder.folder_name);
                        if (this.FolderTree.InvokeRequired)
                        {
                            // From another thread the node is left to builder.AddFolderNode on the
                            // tree's thread; Invoke waits for it before the next sibling.
                            this.FolderTree.Invoke(new MethodInvoker(builder.AddFolderNode));
                        }
                        else
                        {
                            try
                            {
                                // Children are counted first: a folder named vy() or vz() is left
                                // out of the tree only when it has no children of its own; with
                                // children it is shown like any other.
                                int num = this.GetChildFolders(builder.Context.Folders, builder.Folder.folder_id).Count;
                                if (num != 0 || !(builder.Folder.folder_name == a.ConversionHelpers.vy()))
                                {
                                    if (num != 0 || !(builder.Folder.folder_name == a.ConversionHelpers.vz()))
                                    {
                                        int imageIndex = this.GetFolderImageIndex(builder.Folder.folder_class, builder.Folder.folder_name);
                                        // The folder name is both the node key and its text, and
                                        // the same index serves as normal and selected image.
                                        TreeNode treeNode = builder.Context.ParentNode.Nodes.Add(builder.Folder.folder_name, builder.Folder.folder_name, imageIndex, imageIndex);
                                        builder.Folder.folder_node = treeNode;
                                        // Recursion depth equals the folder nesting depth. An
                                        // exception not caught deeper lands in the catch below,
                                        // dropping the rest of this folder's subtree while its
                                        // siblings are still added.
                                        this.AddChildFolderNodes(treeNode, builder.Folder.folder_id, builder.Context.Folders);
                                    }
                                }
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
        /// Maps a folder's class and name to an image index for the tree, testing rules in a fixed
        /// order where the first match wins. Class and name are compared lower-cased, by equality
        /// or by substring, and a folder matching none gets 0. Example: a name containing both the
        /// wr() and ws() values gets 8, because the wr() test comes first.
        /// </summary>
        private int GetFolderImageIndex(string folderClass, string folderName)
        {
            int num = 0;
            if (folderClass.ToLower() == a.ConversionHelpers.wa() || folderClass.ToLower() == a.ConversionHelpers.wb() || folderClass.ToLower().Contains(a.ConversionHelpers.wb()) || folderName.ToLower().Contains(a.ConversionHelpers.wb()))
            {
                num = 4;
            }
            else if (folderClass.ToLower() == a.ConversionHelpers.wc() || folderClass.ToLower() == a.ConversionHelpers.wd() || folderClass.ToLower().Contains(a.ConversionHelpers.wd()) || folderName.ToLower().Contains(a.ConversionHelpers.we()))
            {
                num = 3;
            }
            else if (folderClass.ToLower() == a.ConversionHelpers.wf() || folderClass.ToLower() == a.ConversionHelpers.wg() || folderName.ToLower().Contains(a.ConversionHelpers.wh()))
            {
                num = 9;
            }
            else if (folderClass.ToLower() == a.ConversionHelpers.wi() || folderClass.ToLower() == a.ConversionHelpers.wj() || folderClass.ToLower().Contains(a.ConversionHelpers.wj()) || folderName.ToLower().Contains(a.ConversionHelpers.wk()))
            {
                num = 13;
            }
            else if (folderClass.ToLower() == a.ConversionHelpers.wl() || folderClass.ToLower() == a.ConversionHelpers.wm() || folderClass.ToLower().Contains(a.ConversionHelpers.wm()) || folderName.ToLower().Contains(a.ConversionHelpers.wm()))
            {
                num = 7;
            }
            else if (folderName.ToLower().Contains(a.ConversionHelpers.wn()) || folderName.ToLower().Contains(a.ConversionHelpers.wo()))
            {
                num = 5;
            }
            else if (folderName.ToLower().Contains(a.ConversionHelpers.wp()) || folderName.ToLower().Contains(a.ConversionHelpers.wq()))
            {
                num = 12;
            }
            else if (folderName.ToLower().Contains(a.ConversionHelpers.wr()))
            {
                num = 8;
            }
            else if (folderName.ToLower().Contains(a.ConversionHelpers.ws()))
            {
                num = 2;
            }
            else
            {
                num = 0;
            }
            return num;
        }
        /// <summary>
        /// Loads the folder list from table wt() with the FOLDER_2013_2016_2019_COLUMN set into
        /// MailboxFolders unless it is already loaded, then rebuilds Mailboxes and, for each
        /// mailbox under rootNode, adds a root node, its folder nodes and expands them.
        /// </summary>
        public void LoadMailboxTree(TreeNode rootNode)
        {
            EsedbMailboxLoader.MailboxParentHolder treeContext = new EsedbMailboxLoader.MailboxParentHolder();
            treeContext.ParentNode = rootNode;
            // MailboxFolders is assigned before any read, so a missing table or failed read leaves
            // an empty, non-null list that later calls reuse without reading again.
            if (this.MailboxFolders == null)
            {
                this.MailboxFolders = new List<MailboxFolder>();
                Esedb_table_info tableInfo = this.GetTableInfo(a.ConversionHelpers.wt(), a.ConversionHelpers.fi());
                if (tableInfo != null)
                {
                    List<ColumnInfo> columns = this.GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.FOLDER_2013_2016_2019_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        List<Esedb_Data_Rows> dataRowsList = this.ReadTableRows2(tableInfo.Table_Name, columns, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (dataRowsList != null)
                        {
                            foreach (Esedb_Data_Rows dataRows in dataRowsList)
                            {
                                MailboxFolder mailboxFolder = new MailboxFolder();
                                List<Hashtable> rows = dataRows.Rows;
                                if (rows != null)
                                {
                                    string folderId = this.GetRowValue(a.ConversionHelpers.wu(), rows);
                                    string parentFolderId = this.GetRowValue(a.ConversionHelpers.wv(), rows);
                                    // Every folder gets the same mailbox id, ww(), instead of one
                                    // read from the row.
                                    string mailboxId = a.ConversionHelpers.ww();
                                    string folderName = this.GetRowValue(a.ConversionHelpers.wx(), rows);
                                    string folderClass = this.GetRowValue(a.ConversionHelpers.wy(), rows);
                                    string messageCount = this.GetRowValue(a.ConversionHelpers.wz(), rows);
                                    // The name comes from Mailboxes as it stood before this load,
                                    // since ClearMailboxes and AddMailbox run only after the
                                    // folder list is built.
                                    string mailboxName = GetMailboxName(mailboxId);
                                    // Nine values are removed from the folder name, each Replace
                                    // taking out every occurrence of its value, and
                                    // SanitizeFileName then runs on the result.
                                    folderName = folderName.Replace(a.ConversionHelpers.xa(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.gb(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.gd(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.te(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xd(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xe(), a.ConversionHelpers.fi());
                                    folderName = SanitizeFileName(folderName);
                                    mailboxFolder.folder_id = folderId;
                                    mailboxFolder.parent_folder_id = parentFolderId;
                                    mailboxFolder.folder_name = folderName;
                                    mailboxFolder.mailbox_id = mailboxId;
                                    mailboxFolder.mailbox_name = mailboxName;
                                    mailboxFolder.folder_class = folderClass;
                                    mailboxFolder.message_count = messageCount;
                                    // table_name takes the same value as mailbox_id;
                                    // ExtractAttachmentsByFolder later joins tj() in front of
                                    // folder.table_name.
                                    mailboxFolder.table_name = mailboxId;
                                    this.MailboxFolders.Add(mailboxFolder);
                                }
                            }
                        }
                    }
                }
            }
            // Mailboxes is cleared and rebuilt from every cached folder on each call, passing each
            // folder's mailbox id, parent id and name.
            this.ClearMailboxes();
            foreach (MailboxFolder mailboxFolder2 in this.MailboxFolders)
            {
                this.AddMailbox(mailboxFolder2.mailbox_id, mailboxFolder2.parent_folder_id, mailboxFolder2.folder_name);
            }
            if (this.Mailboxes != null)
            {
                using (List<Mailbox>.Enumerator enumerator = this.Mailboxes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EsedbMailboxLoader.MailboxRootNodeContext loadContext = new EsedbMailboxLoader.MailboxRootNodeContext();
                        loadContext.Context = treeContext;
                        loadContext.TargetMailbox = enumerator.Current;
                        string mailbox_id = loadContext.TargetMailbox.mailbox_id;
                        SetStatusText(a.ConversionHelpers.xf() + loadContext.TargetMailbox.mailbox_name);
                        // From another thread the root node is left to EnsureRootNode; because
                        // Invoke waits, whatever it sets is in place before AddFolderNodes runs
                        // below.
                        if (this.FolderTree.InvokeRequired)
                        {
                            this.FolderTree.Invoke(new MethodInvoker(loadContext.EnsureRootNode));
                        }
                        else
                        {
                            try
                            {
                                // A root node, with the mailbox name as its text, is added only
                                // when this mailbox object has none.
                                if (loadContext.TargetMailbox.RootMailBoxNode == null)
                                {
                                    loadContext.TargetMailbox.RootMailBoxNode = loadContext.Context.ParentNode.Nodes.Add(loadContext.TargetMailbox.mailbox_name);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The folder list is stored on the mailbox before its nodes are added
                        // under the root node.
                        List<MailboxFolder> folders = GetFoldersByMailbox(mailbox_id);
                        loadContext.TargetMailbox.FolderList = folders;
                        this.AddFolderNodes(folders, loadContext.TargetMailbox.RootMailBoxNode, mailbox_id);
                        if (this.FolderTree.InvokeRequired)
                        {
                            this.FolderTree.Invoke(new MethodInvoker(loadContext.ExpandAllRootNode));
                        }
                        else
                        {
                            try
                            {
                                // A failure to expand, such as a missing root node, is ignored and
                                // the next mailbox is still loaded.
                                loadContext.TargetMailbox.RootMailBoxNode.ExpandAll();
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
        /// Counterpart of LoadMailboxTree for the older layout: reads table xg() with the
        /// FOLDER_20032007_COLUMN set, takes each folder's mailbox id from column xj(), and works
        /// out from the folder id the table holding that folder's messages. Once the list is built,
        /// the mailbox and tree steps match LoadMailboxTree.
        /// </summary>
        public void LoadLegacyMailboxTree(TreeNode rootNode)
        {
            EsedbMailboxLoader.MailboxParentHolder treeContext = new EsedbMailboxLoader.MailboxParentHolder();
            treeContext.ParentNode = rootNode;
            if (this.MailboxFolders == null)
            {
                this.MailboxFolders = new List<MailboxFolder>();
                Esedb_table_info tableInfo = this.GetTableInfo(a.ConversionHelpers.xg(), a.ConversionHelpers.fi());
                if (tableInfo != null)
                {
                    List<ColumnInfo> columns = this.GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.FOLDER_20032007_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        List<Esedb_Data_Rows> dataRowsList = this.ReadTableRows2(tableInfo.Table_Name, columns, false, a.ConversionHelpers.fi(), a.ConversionHelpers.fi());
                        if (dataRowsList != null)
                        {
                            foreach (Esedb_Data_Rows dataRows in dataRowsList)
                            {
                                MailboxFolder mailboxFolder = new MailboxFolder();
                                List<Hashtable> rows = dataRows.Rows;
                                if (rows != null)
                                {
                                    string folderId = this.GetRowValue(a.ConversionHelpers.xh(), rows);
                                    string parentFolderId = this.GetRowValue(a.ConversionHelpers.xi(), rows);
                                    // Unlike the newer layout, each folder carries its own mailbox
                                    // id from column xj().
                                    string mailboxId = this.GetRowValue(a.ConversionHelpers.xj(), rows);
                                    string folderName = this.GetRowValue(a.ConversionHelpers.mp(), rows);
                                    string folderClass = this.GetRowValue(a.ConversionHelpers.xk(), rows);
                                    // Looked up before Mailboxes is rebuilt below, so the name
                                    // comes from the previous mailbox list.
                                    string mailboxName = GetMailboxName(mailboxId);
                                    string tableName = a.ConversionHelpers.fi();
                                    if (!string.IsNullOrEmpty(mailboxName))
                                    {
                                        // new char[1] is a single '\0', so trailing NUL characters
                                        // are trimmed from the name.
                                        mailboxName = mailboxName.TrimEnd(new char[1]);
                                    }
                                    // Table name from the hex folder id: the first eight
                                    // characters, with trailing '0's trimmed, are parsed as hex
                                    // and written in decimal; characters eight to fifteen, with
                                    // leading '0's trimmed, are kept as text; xl() joins the two.
                                    // Example: 1A000000000000B7 gives 1A, so 26, and B7, so the
                                    // name is 26 + xl() + B7.
                                    if (folderId != null)
                                    {
                                        string firstPart = a.ConversionHelpers.fi();
                                        string secondPart = a.ConversionHelpers.fi();
                                        // An id shorter than eight characters keeps the fi() table
                                        // name and is never looked up.
                                        if (folderId.Length >= 8)
                                        {
                                            if (folderId.Length >= 8)
                                            {
                                                firstPart = folderId.Substring(0, 8);
                                                // An all-zero first part trims to empty and is used
                                                // empty, without parsing.
                                                firstPart = firstPart.TrimEnd(new char[] { '0' });
                                                if (!string.IsNullOrEmpty(firstPart))
                                                {
                                                    // Int32 hex parsing takes up to eight digits; a
                                                    // value with the top bit set comes out negative, so
                                                    // FFFFFFFF gives -1.
                                                    firstPart = Int32.Parse(firstPart, System.Globalization.NumberStyles.HexNumber).ToString();
                                                }
                                            }
                                            // An id of eight to fifteen characters leaves the
                                            // second part as fi().
                                            if (folderId.Length >= 16)
                                            {
                                                secondPart = folderId.Substring(8, 8);
                                                secondPart = secondPart.TrimStart(new char[] { '0' });
                                            }
                                            tableName = firstPart + a.ConversionHelpers.xl() + secondPart;
                                            // The computed name is used only when GetTableInfo
                                            // finds a table for it with this folder id; otherwise
                                            // table_name becomes fi().
                                            Esedb_table_info folderTableInfo = this.GetTableInfo(tableName, folderId);
                                            if (folderTableInfo != null)
                                            {
                                                tableName = folderTableInfo.Table_Name;
                                            }
                                            else
                                            {
                                                tableName = a.ConversionHelpers.fi();
                                            }
                                        }
                                    }
                                    folderName = folderName.Replace(a.ConversionHelpers.xa(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.gb(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.gd(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.tn(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xb(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xc(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.te(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xd(), a.ConversionHelpers.fi());
                                    folderName = folderName.Replace(a.ConversionHelpers.xe(), a.ConversionHelpers.fi());
                                    folderName = SanitizeFileName(folderName);
                                    mailboxFolder.folder_id = folderId;
                                    mailboxFolder.parent_folder_id = parentFolderId;
                                    mailboxFolder.folder_name = folderName;
                                    mailboxFolder.mailbox_id = mailboxId;
                                    mailboxFolder.mailbox_name = mailboxName;
                                    mailboxFolder.folder_class = folderClass;
                                    mailboxFolder.table_name = tableName;
                                    this.MailboxFolders.Add(mailboxFolder);
                                }
                            }
                        }
                    }
                }
            }
            // From here the steps match LoadMailboxTree: Mailboxes is rebuilt, then each mailbox
            // gets a root node, its folder nodes and an expansion.
            this.ClearMailboxes();
            foreach (MailboxFolder mailboxFolder2 in this.MailboxFolders)
            {
                this.AddMailbox(mailboxFolder2.mailbox_id, mailboxFolder2.parent_folder_id, mailboxFolder2.folder_name);
            }
            if (this.Mailboxes != null)
            {
                using (List<Mailbox>.Enumerator enumerator = this.Mailboxes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EsedbMailboxLoader.MailboxRootNodeContext mailboxContext = new EsedbMailboxLoader.MailboxRootNodeContext();
                        mailboxContext.Context = treeContext;
                        mailboxContext.TargetMailbox = enumerator.Current;
                        string mailbox_id = mailboxContext.TargetMailbox.mailbox_id;
                        SetStatusText(a.ConversionHelpers.xf() + mailboxContext.TargetMailbox.mailbox_name);
                        if (this.FolderTree.InvokeRequired)
                        {
                            // As in LoadMailboxTree, Invoke waits, so the root node is in place
                            // before the folder nodes are added.
                            this.FolderTree.Invoke(new MethodInvoker(mailboxContext.EnsureRootNode));
                        }
                        else
                        {
                            try
                            {
                                if (mailboxContext.TargetMailbox.RootMailBoxNode == null)
                                {
                                    mailboxContext.TargetMailbox.RootMailBoxNode = mailboxContext.Context.ParentNode.Nodes.Add(mailboxContext.TargetMailbox.mailbox_name);
                                }
                            }
                            catch
                            {
                            }
                        }
                        List<MailboxFolder> folders = GetFoldersByMailbox(mailbox_id);
                        mailboxContext.TargetMailbox.FolderList = folders;
                        // The folder list stored on the mailbox and passed here comes from the
                        // cache filtered by this mailbox id.
                        this.AddFolderNodes(folders, mailboxContext.TargetMailbox.RootMailBoxNode, mailbox_id);
                        if (this.FolderTree.InvokeRequired)
                        {
                            this.FolderTree.Invoke(new MethodInvoker(mailboxContext.ExpandAllRootNode));
                        }
                        else
                        {
                            try
                            {
                                mailboxContext.TargetMailbox.RootMailBoxNode.ExpandAll();
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
    }
}
