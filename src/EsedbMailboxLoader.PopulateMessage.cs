/*
 * Builds the detailed view of one mailbox item from its row in a folder table and attaches it to
 * the header passed in as an ESEmessageInfo object. The method finds the folder's table and picks
 * a column list by the header's message type. It reads the rows tied to the header's id and
 * exports that record, then fills the object in a fixed order: recipients, bodies, attachment ids,
 * then appointment, task or contact fields. Recipients come either from a MIME text written to a
 * temporary file or from hex-encoded address columns. Most fields use fallback chains that try one
 * column after another until a value is non-empty. Attachment contents are extracted last, and the
 * object is attached to the header even when an earlier lookup found nothing.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using vsplclsapi;
using Microsoft.Isam.Esent.Interop;
using System.IO.Compression;
using Aspose.Words;
using Aspose.Email;

namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Works entirely by side effect on header: header.messageInfo is replaced, and message_to,
        /// message_cc, message_bcc and message_emlPath may be overwritten. A null header makes the
        /// call do nothing visible. When header is non-null, folder and header.message_type must
        /// also be non-null, because both are dereferenced before any check.
        /// </summary>
        public void PopulateMessageFromDatabase(MailBoxMessageHeader header, MailboxFolder folder, vsplclsapi.Mailbox mailbox)
        {
            // These three hold the raw column values. messageObj receives them first, and then
            // only the first non-empty one is replaced by its decoded form.
            string htmlBody = null;
            string rtfBody = null;
            string textBody = null;


            // Later filled from the attachment column and rewritten by several Replace calls
            // before it is split into ids, so its starting value is never used.
            string attachmentIds = a.ConversionHelpers.fi();
            string fullName = a.ConversionHelpers.fi();

            // Each of these locals mirrors the field of the same meaning on the appointment, task
            // or contact object. The code tests the local rather than the object field when it
            // decides whether to fall back to the next column.
            string displayAs = a.ConversionHelpers.fi();
            string fileAs1 = a.ConversionHelpers.fi();
            string fileAs2 = a.ConversionHelpers.fi();
            string email1 = a.ConversionHelpers.fi();
            string email2 = a.ConversionHelpers.fi();
            string displayAs2 = a.ConversionHelpers.fi();
            string state = a.ConversionHelpers.fi();
            string city = a.ConversionHelpers.fi();
            string country = a.ConversionHelpers.fi();
            string jobTitle = a.ConversionHelpers.fi();
            string mobileNo = a.ConversionHelpers.fi();
            string homeAddress = a.ConversionHelpers.fi();
            string businessStreet = a.ConversionHelpers.fi();
            string businessCountry = a.ConversionHelpers.fi();
            string businessPostalCode = a.ConversionHelpers.fi();
            string businessFax = a.ConversionHelpers.fi();
            string homePhone = a.ConversionHelpers.fi();
            string personalHomepage = a.ConversionHelpers.fi();
            string businessHomepage = a.ConversionHelpers.fi();
            string companyName = a.ConversionHelpers.fi();
            string businessAddress = a.ConversionHelpers.fi();
            string middleName = a.ConversionHelpers.fi();
            string lastName = a.ConversionHelpers.fi();
            string firstName = a.ConversionHelpers.fi();

            // More contact fields. Each is read at most once or twice further down, and any field
            // that is never reached keeps its initial value.
            string businessPhone = a.ConversionHelpers.fi();
            string businessState = a.ConversionHelpers.fi();
            string businessCity = a.ConversionHelpers.fi();
            string initials = a.ConversionHelpers.fi();
            string homeStreet = a.ConversionHelpers.fi();
            string homeState = a.ConversionHelpers.fi();
            string homeCity = a.ConversionHelpers.fi();
            string homePostalCode = a.ConversionHelpers.fi();
            string homeCountry = a.ConversionHelpers.fi();
            string businessPhone2 = a.ConversionHelpers.fi();
            string categories = a.ConversionHelpers.fi();
            string titleNickName = a.ConversionHelpers.fi();
            string officeLocation = a.ConversionHelpers.fi();
            string nickname = a.ConversionHelpers.fi();
            string department = a.ConversionHelpers.fi();
            string suffix = a.ConversionHelpers.fi();
            string profession = a.ConversionHelpers.fi();
            string otherPhone = a.ConversionHelpers.fi();
            string otherFax = a.ConversionHelpers.fi();
            string homePhone2 = a.ConversionHelpers.fi();
            string followUpFlag = a.ConversionHelpers.fi();
            string email3 = a.ConversionHelpers.fi();
            string displayAs3 = a.ConversionHelpers.fi();
            // The remaining locals belong to the contact and appointment branches. Only the branch
            // that matches header.message_type assigns them.
            string contactSubject = a.ConversionHelpers.fi();
            string showAs = a.ConversionHelpers.fi();
            string appointmentSubject = a.ConversionHelpers.fi();
            string timeZone = a.ConversionHelpers.fi();
            string location = a.ConversionHelpers.fi();
            // The start and end locals hold the output of FormatFileTime, not the raw column text.
            // The fallback checks for the start and end times test that formatted output.
            string startTime = a.ConversionHelpers.fi();
            string endTime = a.ConversionHelpers.fi();
            // Set only by the MIME path further down. The recipient-column path leaves it null,
            // and the method never reads it after messageObj takes it.
            vsplclsapi.Mime mime = null;
            // Collects recipient addresses from the hex address columns, with no address added
            // twice. The contact branch also uses it as a last source for empty email fields.
            List<String> lstTo = new List<String>();
            // Created before any check, so a non-null header always receives an object. If the
            // table, columns or rows are missing, that object is simply left unfilled.
            vsplclsapi.ESEmessageInfo messageObj = new vsplclsapi.ESEmessageInfo();
            // A null header skips every database and file step. The matching check at the end
            // keeps the assignment from failing.
            if (header != null)
            {
                // Overwritten with tableInfo.Table_Name as soon as a table is found, so its value
                // here and in the first lookup branch only shapes the lookup itself.
                string tableName = a.ConversionHelpers.fi();
                Esedb_table_info tableInfo = null;

                // The table is looked up in one of two ways, depending on whether LogDirectory
                // equals fp(). One joins the prefix and the folder table name into a single name;
                // the other passes them separately. When header is non-null, folder must be
                // non-null.
                if (this.LogDirectory == a.ConversionHelpers.fp())
                {
                    tableName = (a.ConversionHelpers.pm() + folder.table_name);
                    tableInfo = GetTableInfo(tableName, a.ConversionHelpers.fi());
                }
                else
                {
                    // Here the prefix and the folder's table name are passed as separate
                    // arguments. tableName keeps its initial value until a table is found.
                    tableInfo = GetTableInfo(a.ConversionHelpers.pm(), folder.table_name);
                }

                // With no matching table, every read below is skipped and the header ends up with
                // the unfilled messageObj.
                if (tableInfo != null)
                {
                    // tableName is reset to the name of the table actually opened. Every later read, the
                    // export and the attachment extraction use this name, not the string built
                    // above.
                    tableName = tableInfo.Table_Name;
                    List<ColumnInfo> columns = null;
                    // The comparisons lower-case message_type each time and match it against
                    // helper values. Any type that matches none of them falls back to the same
                    // column list as the first case. Each list is a comma-joined constant split
                    // into column names, so a type matching jw() uses the CONTACT list, and one
                    // matching jz() uses the TASK list.
                    if (header.message_type.ToLower() == a.ConversionHelpers.ju())
                        columns = GetTableColumnInfos(tableName, vsplclsapi.DatabaseHeaderInfo.MESSAGE_20032007_COLUMN.Split(','));
                    else if (header.message_type.ToLower() == a.ConversionHelpers.jw())
                        columns = GetTableColumnInfos(tableName, vsplclsapi.DatabaseHeaderInfo.MESSAGE_20032007_COLUMN_CONTACT.Split(','));
                    else if (header.message_type.ToLower() == a.ConversionHelpers.jy())
                        columns = GetTableColumnInfos(tableName, vsplclsapi.DatabaseHeaderInfo.MESSAGE_20032007_COLUMN_APPOINTMENT.Split(','));
                    else if (header.message_type.ToLower() == a.ConversionHelpers.jz())
                        columns = GetTableColumnInfos(tableName, vsplclsapi.DatabaseHeaderInfo.MESSAGE_20032007_COLUMN_TASK.Split(','));
                    else
                        columns = GetTableColumnInfos(tableName, vsplclsapi.DatabaseHeaderInfo.MESSAGE_20032007_COLUMN.Split(','));

                    // A null column list stops the method before reading or exporting, and header
                    // keeps the unfilled messageObj.
                    if (columns != null)
                    {
                        // The row set is read once, from the table that was found, with the chosen
                        // columns and the header's message_header_id. Every later GetRowValue call
                        // looks up its value in this one result.
                        Esedb_Data_Rows dataRows = ReadTableRows(tableName, columns, true, a.ConversionHelpers.pn(), header.message_header_id);
                        // The export uses the same table, message id and pn() value as the read,
                        // plus the po() value. It runs before the dataRows null check, so it is
                        // attempted even when no rows come back.
                        ExportTableToFile(this.Session, this.DatabaseId, tableName, a.ConversionHelpers.po(), header.message_header_id, a.ConversionHelpers.pn());
                        // Without rows, nothing further is filled, including the bodies and
                        // attachments.
                        if (dataRows != null)
                        {
                            // Values below are taken from this row set through GetRowValue, one
                            // column name at a time.
                            List<Hashtable> hts = dataRows.Rows;
                            // A null row list also skips the body, attachment and type-specific
                            // steps.
                            if (hts != null)
                            {
                                // The kb() column decides the recipient path. A non-empty value
                                // goes to the else branch, where it is written out and parsed as
                                // MIME. An empty value leads to three address columns being tried
                                // in turn.
                                string ss = GetRowValue(a.ConversionHelpers.kb(), hts);
                                if (string.IsNullOrEmpty(ss))
                                {
                                    // First address column. The km() and kn() columns are read
                                    // only if this pass adds no address. For example, if two
                                    // distinct addresses come from this column, lstTo.Count is 2
                                    // and the other two columns are never read.
                                    ss = GetRowValue(a.ConversionHelpers.kc(), hts);
                                    if (!string.IsNullOrEmpty(ss))
                                    {
                                        // The column holds hex text. HexToUtf8 turns it into a
                                        // string, and an empty result ends this pass without
                                        // adding anything.
                                        ss = HexToUtf8(ss);
                                        if (!string.IsNullOrEmpty(ss))
                                        {
                                            // Splitting on four separators with
                                            // StringSplitOptions.None keeps empty pieces, and the
                                            // next check drops them. A string with no separator
                                            // yields one piece, the whole string.
                                            foreach (var ll in ss.Split(new string[] { a.ConversionHelpers.kd(), a.ConversionHelpers.ke(), a.ConversionHelpers.kf(), a.ConversionHelpers.kg() }, StringSplitOptions.None))
                                            {
                                                if (!string.IsNullOrEmpty(ll))
                                                {
                                                    // Each piece is rewritten before matching:
                                                    // occurrences of kh() become ki(). Then kk() is
                                                    // replaced by fi() or by gf(), depending on whether
                                                    // the piece contains kj().
                                                    string pp = ll.Replace(a.ConversionHelpers.kh(), a.ConversionHelpers.ki());
                                                    if (pp.Contains(a.ConversionHelpers.kj()))
                                                        pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                                    else
                                                        pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.gf());
                                                    if (!string.IsNullOrEmpty(pp))
                                                    {
                                                        // ExtractUniqueMatches yields the candidate
                                                        // addresses in the rewritten piece. A null or empty
                                                        // list moves on to the next piece.
                                                        List<string> li = ExtractUniqueMatches(pp);
                                                        if (li != null && li.Count > 0)
                                                        {
                                                            foreach (var ff in li)
                                                            {
                                                                // ContainsAddress is checked against what lstTo
                                                                // already holds, so an address found in several
                                                                // pieces is added only once, as judged by
                                                                // ContainsAddress.
                                                                if (!string.IsNullOrEmpty(ff) && !ContainsAddress(lstTo, ff))
                                                                {
                                                                    // The test is case-insensitive because ff is
                                                                    // lower-cased first. Only the lower-cased form is
                                                                    // tested, though; the replacements below run on the
                                                                    // original ff.
                                                                    if (ff.ToLower().Contains(a.ConversionHelpers.kl()))
                                                                    {
                                                                        // The ki() and kl() occurrences are both replaced by
                                                                        // ga(). Then gc() is appended when the last
                                                                        // character is not gd(). Substring(df1.Length - 1,
                                                                        // 1) reads that last character, so this step needs
                                                                        // df1 to be non-empty after the replacements.
                                                                        string df1 = ff.Replace(a.ConversionHelpers.ki(), a.ConversionHelpers.ga());
                                                                        df1 = df1.Replace(a.ConversionHelpers.kl(), a.ConversionHelpers.ga());
                                                                        if (df1.Substring(df1.Length - 1, 1) != a.ConversionHelpers.gd())
                                                                            df1 = df1 + a.ConversionHelpers.gc();
                                                                        // The rewritten df1 is stored, not ff. Later
                                                                        // ContainsAddress checks therefore compare new
                                                                        // candidates against the rewritten entries.
                                                                        lstTo.Add(df1);
                                                                    }
                                                                    else
                                                                        lstTo.Add(ff);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Second address column, reached only when the kc() pass added
                                    // nothing. Its steps are the same as that pass, with the same
                                    // separators and rewrites.
                                    if (lstTo.Count == 0)
                                    {
                                        ss = GetRowValue(a.ConversionHelpers.km(), hts);
                                        if (!string.IsNullOrEmpty(ss))
                                        {
                                            // As before, the hex text is decoded first, and an
                                            // empty decode skips this column entirely.
                                            ss = HexToUtf8(ss);
                                            if (!string.IsNullOrEmpty(ss))
                                            {
                                                foreach (var ll in ss.Split(new string[] { a.ConversionHelpers.kd(), a.ConversionHelpers.ke(), a.ConversionHelpers.kf(), a.ConversionHelpers.kg() }, StringSplitOptions.None))
                                                {
                                                    if (!string.IsNullOrEmpty(ll))
                                                    {
                                                        string pp = ll.Replace(a.ConversionHelpers.kh(), a.ConversionHelpers.ki());
                                                        if (pp.Contains(a.ConversionHelpers.kj()))
                                                            pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                                        else
                                                            pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.gf());
                                                        if (!string.IsNullOrEmpty(pp))
                                                        {
                                                            // Same match, de-duplicate and rewrite steps as in
                                                            // the first pass, so addresses from either column
                                                            // follow one format.
                                                            List<string> li = ExtractUniqueMatches(pp);
                                                            if (li != null && li.Count > 0)
                                                            {
                                                                foreach (var ff in li)
                                                                {
                                                                    if (!string.IsNullOrEmpty(ff) && !ContainsAddress(lstTo, ff))
                                                                    {
                                                                        if (ff.ToLower().Contains(a.ConversionHelpers.kl()))
                                                                        {
                                                                            string df1 = ff.Replace(a.ConversionHelpers.ki(), a.ConversionHelpers.ga());
                                                                            df1 = df1.Replace(a.ConversionHelpers.kl(), a.ConversionHelpers.ga());
                                                                            if (df1.Substring(df1.Length - 1, 1) != a.ConversionHelpers.gd())
                                                                                df1 = df1 + a.ConversionHelpers.gc();
                                                                            lstTo.Add(df1);
                                                                        }
                                                                        else
                                                                            lstTo.Add(ff);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Third and last address column. It is read only when neither
                                    // earlier column produced an address.
                                    if (lstTo.Count == 0)
                                    {
                                        ss = GetRowValue(a.ConversionHelpers.kn(), hts);
                                        if (!string.IsNullOrEmpty(ss))
                                        {
                                            // Decoding and splitting here match the two earlier
                                            // passes.
                                            ss = HexToUtf8(ss);
                                            if (!string.IsNullOrEmpty(ss))
                                            {
                                                foreach (var ll in ss.Split(new string[] { a.ConversionHelpers.kd(), a.ConversionHelpers.ke(), a.ConversionHelpers.kf(), a.ConversionHelpers.kg() }, StringSplitOptions.None))
                                                {
                                                    if (!string.IsNullOrEmpty(ll))
                                                    {
                                                        string pp = ll.Replace(a.ConversionHelpers.kh(), a.ConversionHelpers.ki());
                                                        if (pp.Contains(a.ConversionHelpers.kj()))
                                                            pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                                        else
                                                            pp = pp.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.gf());
                                                        if (!string.IsNullOrEmpty(pp))
                                                        {
                                                            List<string> li = ExtractUniqueMatches(pp);
                                                            if (li != null && li.Count > 0)
                                                            {
                                                                foreach (var ff in li)
                                                                {
                                                                    // Duplicates are again judged by ContainsAddress.
                                                                    // With lstTo empty on entry, this only removes
                                                                    // repeats within this column.
                                                                    if (!string.IsNullOrEmpty(ff) && !ContainsAddress(lstTo, ff))
                                                                    {
                                                                        if (ff.ToLower().Contains(a.ConversionHelpers.kl()))
                                                                        {
                                                                            string df1 = ff.Replace(a.ConversionHelpers.ki(), a.ConversionHelpers.ga());
                                                                            df1 = df1.Replace(a.ConversionHelpers.kl(), a.ConversionHelpers.ga());
                                                                            if (df1.Substring(df1.Length - 1, 1) != a.ConversionHelpers.gd())
                                                                                df1 = df1 + a.ConversionHelpers.gc();
                                                                            lstTo.Add(df1);
                                                                        }
                                                                        else
                                                                            lstTo.Add(ff);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The addresses are joined with ge() between them. message_to
                                    // is overwritten only when at least one address was found, so
                                    // otherwise the header keeps its earlier value.
                                    if (lstTo.Count > 0)
                                        header.message_to = string.Join(a.ConversionHelpers.ge(), lstTo.ToArray());
                                }
                                else
                                {

                                    // MIME path: the kb() column is non-empty. The temporary
                                    // directory is created on demand, so TempDirectory must name a
                                    // path that can be created.
                                    if (!System.IO.Directory.Exists(this.TempDirectory))
                                    {
                                        System.IO.Directory.CreateDirectory(this.TempDirectory);
                                    }
                                    // The path is built by plain string concatenation, so any path
                                    // separator between the two parts must come from one of them.
                                    string tempFile = this.TempDirectory + a.ConversionHelpers.kp();

                                    // Every message uses this same file name, so the previous
                                    // message's file is removed before this message's text is
                                    // written.
                                    if (System.IO.File.Exists(tempFile))
                                    {
                                        System.IO.File.Delete(tempFile);
                                    }
                                    // File.WriteAllText with no encoding argument writes UTF-8,
                                    // and Mime.Parse reads the message back from that file.
                                    System.IO.File.WriteAllText(tempFile, ss);
                                    // mime stays null unless this path is taken. In that case
                                    // message_emlPath and the MIME message are left unset.
                                    mime = vsplclsapi.Mime.Parse(tempFile);
                                    // If parsing gives null, the header keeps its recipients and
                                    // no emlPath is set. The body and attachment steps below still
                                    // run.
                                    if (mime != null)
                                    {
                                        // The header points at the shared temporary file. A later
                                        // message processed through this path rewrites that file.
                                        header.message_emlPath = tempFile;
                                        messageObj.MimeMessage = mime;
                                        // To, Cc and Bcc are copied one by one, each only when
                                        // present. A missing list leaves the header's earlier
                                        // value in place.
                                        if (mime.MainEntity.To != null)
                                            header.message_to = mime.MainEntity.To.ToAddressListString();
                                        if (mime.MainEntity.Cc != null)
                                            header.message_cc = mime.MainEntity.Cc.ToAddressListString();
                                        if (mime.MainEntity.Bcc != null)
                                            header.message_bcc = mime.MainEntity.Bcc.ToAddressListString();
                                    }
                                }
                                // All three body columns are stored raw first. Then only the first
                                // non-empty one, in the order html, rtf, text, is decoded. For
                                // example, with both html and rtf present, html_body becomes
                                // HexToUtf8 output while rtf_body keeps its raw column value.
                                messageObj.html_body = htmlBody = GetRowValue(a.ConversionHelpers.kq(), hts);
                                messageObj.rtf_body = rtfBody = GetRowValue(a.ConversionHelpers.kr(), hts);
                                messageObj.txt_body = textBody = GetRowValue(a.ConversionHelpers.ks(), hts);
                                if (!string.IsNullOrEmpty(htmlBody))
                                {
                                    messageObj.html_body = HexToUtf8(htmlBody);
                                }
                                else if (!string.IsNullOrEmpty(rtfBody))
                                {
                                    // The RTF value goes through DecodeDocumentText with false as
                                    // its second argument. It is reached only when the HTML column
                                    // is empty.
                                    messageObj.rtf_body = DecodeDocumentText(rtfBody, false);
                                }
                                else if (!string.IsNullOrEmpty(textBody))
                                {
                                    // The plain-text body is used only when both the HTML and RTF
                                    // columns are empty. Occurrences of kk() in it are replaced by
                                    // fi(), the same replacement used on address pieces.
                                    messageObj.txt_body = textBody.Replace(a.ConversionHelpers.kk(), a.ConversionHelpers.fi());
                                }
                                else
                                {
                                    // With no body column filled, the header's short_body becomes
                                    // the text body, so txt_body has content only if the header
                                    // already had some.
                                    messageObj.txt_body = header.short_body;
                                }

                                // The attachment column holds ids in a packed text form. They are
                                // normalised by three replacements and then split on commas.
                                attachmentIds = GetRowValue(a.ConversionHelpers.kt(), hts);
                                // The list is built only when the column has text and messageObj
                                // has no attachment list yet.
                                if (!string.IsNullOrEmpty(attachmentIds) && messageObj.message_attachments == null)
                                {
                                    // The ku(), kw() and kx() replacements run in this order, and
                                    // each works on the result of the one before. The output must
                                    // be comma-separated for the split below.
                                    attachmentIds = attachmentIds.Replace(a.ConversionHelpers.ku(), a.ConversionHelpers.kv());
                                    attachmentIds = attachmentIds.Replace(a.ConversionHelpers.kw(), a.ConversionHelpers.ge());

                                    attachmentIds = attachmentIds.Replace(a.ConversionHelpers.kx(), a.ConversionHelpers.ky());
                                    // The split is on a literal comma, independent of the helper
                                    // values used in the replacements.
                                    string[] tokens = attachmentIds.Split(',');
                                    List<clsAttachment> attachments = new List<clsAttachment>();

                                    foreach (var token in tokens)
                                    {
                                        // Only the first 16 characters of a token become an id. A
                                        // 20-character token keeps its first 16, and a
                                        // 10-character or empty token is dropped. If every token
                                        // is dropped, an empty list is still assigned, and
                                        // ExtractAttachmentsByTable then receives zero items.
                                        if (!string.IsNullOrEmpty(token) && token.Length >= 16)
                                        {
                                            clsAttachment attachment = new clsAttachment();
                                            attachment.attachment_id = token.Substring(0, 16);
                                            attachments.Add(attachment);
                                        }
                                    }
                                    messageObj.message_attachments = attachments;
                                }

                                // Appointment fields, for the type matching jy(). This is a
                                // separate if, so the task or contact test below still runs
                                // afterwards.
                                if (header.message_type.ToLower() == a.ConversionHelpers.jy())
                                {
                                    clsAppointment cc = new clsAppointment();
                                    // Time zone: the columns kz(), la(), lb(), lc() and ld() are
                                    // tried in order, and the first non-empty one is kept.
                                    cc.appointment_timezone = timeZone = GetRowValue(a.ConversionHelpers.kz(), hts);
                                    if (string.IsNullOrEmpty(timeZone))
                                        cc.appointment_timezone = timeZone = GetRowValue(a.ConversionHelpers.la(), hts);
                                    if (string.IsNullOrEmpty(timeZone))
                                        cc.appointment_timezone = timeZone = GetRowValue(a.ConversionHelpers.lb(), hts);
                                    if (string.IsNullOrEmpty(timeZone))
                                        cc.appointment_timezone = timeZone = GetRowValue(a.ConversionHelpers.lc(), hts);
                                    if (string.IsNullOrEmpty(timeZone))
                                        cc.appointment_timezone = timeZone = GetRowValue(a.ConversionHelpers.ld(), hts);
                                    // Location: the le(), lf(), lg() and lh() columns are tried in
                                    // order.
                                    cc.appointment_location = location = GetRowValue(a.ConversionHelpers.le(), hts);
                                    if (string.IsNullOrEmpty(location))
                                        cc.appointment_location = location = GetRowValue(a.ConversionHelpers.lf(), hts);
                                    if (string.IsNullOrEmpty(location))
                                        cc.appointment_location = location = GetRowValue(a.ConversionHelpers.lg(), hts);
                                    if (string.IsNullOrEmpty(location))
                                        cc.appointment_location = location = GetRowValue(a.ConversionHelpers.lh(), hts);
                                    // The subject comes from the li() column with no column
                                    // fallback. An empty value is replaced by the header's subject
                                    // before the object is stored.
                                    cc.appointment_subject = appointmentSubject = GetRowValue(a.ConversionHelpers.li(), hts);
                                    // Show-as status: the lj(), lk() and ll() columns are tried in
                                    // order.
                                    cc.appointment_showas = showAs = GetRowValue(a.ConversionHelpers.lj(), hts);
                                    if (string.IsNullOrEmpty(showAs))
                                        cc.appointment_showas = showAs = GetRowValue(a.ConversionHelpers.lk(), hts);
                                    if (string.IsNullOrEmpty(showAs))
                                        cc.appointment_showas = showAs = GetRowValue(a.ConversionHelpers.ll(), hts);
                                    // Each start-time candidate is read and then passed through
                                    // FormatFileTime with ln(). The emptiness test looks at the
                                    // formatted value, so a candidate only counts if that
                                    // formatted value is non-empty. Ten columns are tried, from
                                    // lm() to lw().
                                    cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lm(), hts);
                                    cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lo(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lp(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lq(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lr(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.ls(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        // The lt() column tried here is also the one task
                                        // reminders are read from.
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lt(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lu(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lv(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(startTime))
                                    {
                                        cc.appointment_start = startTime = GetRowValue(a.ConversionHelpers.lw(), hts);
                                        cc.appointment_start = startTime = FormatFileTime(startTime, a.ConversionHelpers.ln());
                                    }
                                    // The end time works like the start time: each value is
                                    // formatted first and then tested. Nine columns are tried,
                                    // from lx() to mf().
                                    cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.lx(), hts);
                                    cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        // The ly() column is also the first column read for a
                                        // task's due date.
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.ly(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.lz(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.ma(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.mb(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.mc(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.md(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.me(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(endTime))
                                    {
                                        cc.appointment_end = endTime = GetRowValue(a.ConversionHelpers.mf(), hts);
                                        cc.appointment_end = endTime = FormatFileTime(endTime, a.ConversionHelpers.ln());
                                    }
                                    // Taking the header's subject keeps an appointment from ending
                                    // up without a subject when its subject column is empty.
                                    if (string.IsNullOrEmpty(cc.appointment_subject))
                                    {
                                        cc.appointment_subject = header.message_subject;
                                    }
                                    // Stored on messageObj only for appointment types. Other types
                                    // leave calendar as ESEmessageInfo had it.
                                    messageObj.calendar = cc;
                                }
                                // Task fields. The contact test is the else of this test, so at
                                // most one of task and contact is filled for a message.
                                if (header.message_type.ToLower() == a.ConversionHelpers.jz())
                                {
                                    clsTask cc = new clsTask();
                                    // The owner starts as the header's sender. The mg(), mh() and
                                    // pp() columns are tried only when message_from is empty.
                                    cc.task_owner = header.message_from;
                                    if (string.IsNullOrEmpty(cc.task_owner))
                                        cc.task_owner = GetRowValue(a.ConversionHelpers.mg(), hts);
                                    if (string.IsNullOrEmpty(cc.task_owner))
                                        cc.task_owner = GetRowValue(a.ConversionHelpers.mh(), hts);
                                    if (string.IsNullOrEmpty(cc.task_owner))
                                        cc.task_owner = GetRowValue(a.ConversionHelpers.pp(), hts);
                                    // Category is read from the mi() column, the same column the
                                    // contact branch uses for categories.
                                    cc.task_category = GetRowValue(a.ConversionHelpers.mi(), hts);
                                    // The start date follows the same pattern as the appointment
                                    // times: read, format with ln(), then test. Eight columns are
                                    // tried, from mj() through pt().
                                    cc.task_start = GetRowValue(a.ConversionHelpers.mj(), hts);
                                    cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.mk(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.ml(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.mm(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.pq(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.pr(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.ps(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_start))
                                    {
                                        cc.task_start = GetRowValue(a.ConversionHelpers.pt(), hts);
                                        cc.task_start = FormatFileTime(cc.task_start, a.ConversionHelpers.ln());
                                    }
                                    // Due date: the ly(), mn(), pu(), pv() and pw() columns are
                                    // tried, each formatted before the emptiness test.
                                    cc.task_due = GetRowValue(a.ConversionHelpers.ly(), hts);
                                    cc.task_due = FormatFileTime(cc.task_due, a.ConversionHelpers.ln());
                                    if (string.IsNullOrEmpty(cc.task_due))
                                    {
                                        cc.task_due = GetRowValue(a.ConversionHelpers.mn(), hts);
                                        cc.task_due = FormatFileTime(cc.task_due, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_due))
                                    {
                                        cc.task_due = GetRowValue(a.ConversionHelpers.pu(), hts);
                                        cc.task_due = FormatFileTime(cc.task_due, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_due))
                                    {
                                        cc.task_due = GetRowValue(a.ConversionHelpers.pv(), hts);
                                        cc.task_due = FormatFileTime(cc.task_due, a.ConversionHelpers.ln());
                                    }
                                    if (string.IsNullOrEmpty(cc.task_due))
                                    {
                                        cc.task_due = GetRowValue(a.ConversionHelpers.pw(), hts);
                                        cc.task_due = FormatFileTime(cc.task_due, a.ConversionHelpers.ln());
                                    }
                                    // The reminder comes from one column with no fallback,
                                    // formatted with the same ln() argument as the other dates.
                                    cc.task_reminder = GetRowValue(a.ConversionHelpers.lt(), hts);
                                    cc.task_reminder = FormatFileTime(cc.task_reminder, a.ConversionHelpers.ln());
                                    // Subject order: the li() column, then the header's subject,
                                    // then px(), then a value joined from py(), pz() and qa(). The
                                    // joined value is the last step and is not checked again.
                                    cc.task_subject = GetRowValue(a.ConversionHelpers.li(), hts);
                                    if (string.IsNullOrEmpty(cc.task_subject))
                                    {
                                        cc.task_subject = header.message_subject;
                                    }
                                    if (string.IsNullOrEmpty(cc.task_subject))
                                    {
                                        cc.task_subject = GetRowValue(a.ConversionHelpers.px(), hts);
                                    }
                                    if (string.IsNullOrEmpty(cc.task_subject))
                                    {
                                        cc.task_subject = GetRowValue(a.ConversionHelpers.py(), hts) + a.ConversionHelpers.pz() + GetRowValue(a.ConversionHelpers.qa(), hts);
                                    }
                                    // The task object is stored only for the type matching jz().
                                    messageObj.task = cc;
                                }
                                else if (header.message_type.ToLower() == a.ConversionHelpers.jw())
                                {
                                    // Contact fields, for the type matching jw(). Each field takes
                                    // its first non-empty column in the order listed.
                                    clsContact cc = new clsContact();
                                    // Full name: the mo() column first, then mp().
                                    cc.fullname = fullName = GetRowValue(a.ConversionHelpers.mo(), hts);
                                    if (string.IsNullOrEmpty(fullName))
                                        cc.fullname = fullName = GetRowValue(a.ConversionHelpers.mp(), hts);
                                    cc.subject = contactSubject = GetRowValue(a.ConversionHelpers.li(), hts);
                                    // Display name: mq(), mr() and ms(), then nw(). The nw()
                                    // column is also the last home-address candidate.
                                    cc.display_as = displayAs = GetRowValue(a.ConversionHelpers.mq(), hts);
                                    if (string.IsNullOrEmpty(displayAs))
                                        cc.display_as = displayAs = GetRowValue(a.ConversionHelpers.mr(), hts);
                                    if (string.IsNullOrEmpty(displayAs))
                                        cc.display_as = displayAs = GetRowValue(a.ConversionHelpers.ms(), hts);
                                    if (string.IsNullOrEmpty(displayAs))
                                        cc.display_as = displayAs = GetRowValue(a.ConversionHelpers.nw(), hts);
                                    // file_as2 is read only when file_as1 is empty, and it comes
                                    // from the li() column used for the contact subject.
                                    cc.file_as1 = fileAs1 = GetRowValue(a.ConversionHelpers.mu(), hts);
                                    if (string.IsNullOrEmpty(fileAs1))
                                    {
                                        cc.file_as2 = fileAs2 = GetRowValue(a.ConversionHelpers.li(), hts);
                                    }
                                    // email1 tries a long chain of columns and stops at the first
                                    // non-empty one. If every column is empty, the lstTo fallback
                                    // near the end may still fill it.
                                    cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mv(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mw(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mx(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.my(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mz(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.na(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.nb(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mw(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.my(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.nc(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.qb(), hts);
                                    if (string.IsNullOrEmpty(email1))
                                        cc.email1 = email1 = GetRowValue(a.ConversionHelpers.mt(), hts);
                                    // email2 follows its own chain in the same way, and is also
                                    // eligible for the lstTo fallback.
                                    cc.email2 = email2 = GetRowValue(a.ConversionHelpers.mv(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.nd(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.mh(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.ne(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.nf(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.nb(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.na(), hts);
                                    if (string.IsNullOrEmpty(email2))
                                        cc.email2 = email2 = GetRowValue(a.ConversionHelpers.ng(), hts);
                                    // email3 reads nh() here and retries nn() a few lines below.
                                    // The reads are independent, so the interleaving with
                                    // display_as2 does not change the result.
                                    cc.email3 = email3 = GetRowValue(a.ConversionHelpers.nh(), hts);
                                    // Birthday and anniversary are formatted only when the column
                                    // is non-empty, unlike appointment and task dates, which are
                                    // always passed to FormatFileTime.
                                    cc.birthday = GetRowValue(a.ConversionHelpers.ni(), hts);
                                    if (!string.IsNullOrEmpty(cc.birthday))
                                        cc.birthday = FormatFileTime(cc.birthday, a.ConversionHelpers.ln());
                                    cc.anniversary = GetRowValue(a.ConversionHelpers.nj(), hts);
                                    if (!string.IsNullOrEmpty(cc.anniversary))
                                        cc.anniversary = FormatFileTime(cc.anniversary, a.ConversionHelpers.ln());
                                    // Second display name: the nk(), nl() and nm() columns are
                                    // tried in order.
                                    cc.display_as2 = displayAs2 = GetRowValue(a.ConversionHelpers.nk(), hts);
                                    if (string.IsNullOrEmpty(displayAs2))
                                        cc.display_as2 = displayAs2 = GetRowValue(a.ConversionHelpers.nl(), hts);
                                    if (string.IsNullOrEmpty(displayAs2))
                                        cc.display_as2 = displayAs2 = GetRowValue(a.ConversionHelpers.nm(), hts);
                                    if (string.IsNullOrEmpty(email3))
                                        cc.email3 = email3 = GetRowValue(a.ConversionHelpers.nn(), hts);
                                    // From here, most fields are single-column reads. An empty
                                    // result stays empty, except where a fallback column follows.
                                    cc.displayas3 = displayAs3 = GetRowValue(a.ConversionHelpers.no(), hts);
                                    cc.state = state = GetRowValue(a.ConversionHelpers.np(), hts);
                                    cc.city = city = GetRowValue(a.ConversionHelpers.nq(), hts);
                                    cc.country = country = GetRowValue(a.ConversionHelpers.nr(), hts);
                                    cc.job_title = jobTitle = GetRowValue(a.ConversionHelpers.ns(), hts);
                                    cc.mobile_no = mobileNo = GetRowValue(a.ConversionHelpers.nt(), hts);
                                    if (string.IsNullOrEmpty(mobileNo))
                                        cc.mobile_no = mobileNo = GetRowValue(a.ConversionHelpers.nt(), hts);
                                    // Home address: the nu(), nv() and nw() columns are tried in
                                    // order.
                                    cc.home_address = homeAddress = GetRowValue(a.ConversionHelpers.nu(), hts);
                                    if (string.IsNullOrEmpty(homeAddress))
                                        cc.home_address = homeAddress = GetRowValue(a.ConversionHelpers.nv(), hts);
                                    if (string.IsNullOrEmpty(homeAddress))
                                        cc.home_address = homeAddress = GetRowValue(a.ConversionHelpers.nw(), hts);
                                    // Home street takes nx() and then ny(). The other home-address
                                    // parts are single reads.
                                    cc.home_address_street = homeStreet = GetRowValue(a.ConversionHelpers.nx(), hts);
                                    if (string.IsNullOrEmpty(homeStreet))
                                        cc.home_address_street = homeStreet = GetRowValue(a.ConversionHelpers.ny(), hts);
                                    cc.home_address_state = homeState = GetRowValue(a.ConversionHelpers.nz(), hts);
                                    cc.home_address_city = homeCity = GetRowValue(a.ConversionHelpers.oa(), hts);
                                    cc.home_address_postal_code = homePostalCode = GetRowValue(a.ConversionHelpers.ob(), hts);
                                    cc.home_address_country = homeCountry = GetRowValue(a.ConversionHelpers.oc(), hts);
                                    cc.home_phone = homePhone = GetRowValue(a.ConversionHelpers.od(), hts);
                                    if (string.IsNullOrEmpty(homePhone))
                                        cc.home_phone = homePhone = GetRowValue(a.ConversionHelpers.oe(), hts);
                                    // Business address and street are single reads. City, state
                                    // and country each have one fallback column.
                                    cc.business_address = businessAddress = GetRowValue(a.ConversionHelpers.of(), hts);
                                    cc.business_street = businessStreet = GetRowValue(a.ConversionHelpers.og(), hts);
                                    cc.business_city = businessCity = GetRowValue(a.ConversionHelpers.oh(), hts);
                                    if (string.IsNullOrEmpty(businessCity))
                                        cc.business_city = businessCity = GetRowValue(a.ConversionHelpers.oi(), hts);
                                    cc.business_state = businessState = GetRowValue(a.ConversionHelpers.oj(), hts);
                                    if (string.IsNullOrEmpty(businessState))
                                        cc.business_state = businessState = GetRowValue(a.ConversionHelpers.ok(), hts);
                                    // Postal code tries ol(), then om(), and gets a third chance
                                    // with oq() after the country lookup.
                                    cc.business_postal_code = businessPostalCode = GetRowValue(a.ConversionHelpers.ol(), hts);
                                    if (string.IsNullOrEmpty(businessPostalCode))
                                        cc.business_postal_code = businessPostalCode = GetRowValue(a.ConversionHelpers.om(), hts);
                                    cc.business_country = businessCountry = GetRowValue(a.ConversionHelpers.oo(), hts);
                                    if (string.IsNullOrEmpty(businessCountry))
                                        cc.business_country = businessCountry = GetRowValue(a.ConversionHelpers.op(), hts);
                                    if (string.IsNullOrEmpty(businessPostalCode))
                                        cc.business_postal_code = businessPostalCode = GetRowValue(a.ConversionHelpers.oq(), hts);
                                    // Phone, second phone, fax, homepages and company are each
                                    // one-column reads.
                                    cc.business_phone = businessPhone = GetRowValue(a.ConversionHelpers.os(), hts);
                                    cc.business_phone2 = businessPhone2 = GetRowValue(a.ConversionHelpers.ot(), hts);
                                    cc.business_fax_number = businessFax = GetRowValue(a.ConversionHelpers.ou(), hts);
                                    cc.personal_homepage = personalHomepage = GetRowValue(a.ConversionHelpers.ov(), hts);
                                    cc.business_homepage = businessHomepage = GetRowValue(a.ConversionHelpers.ow(), hts);
                                    cc.company_name = companyName = GetRowValue(a.ConversionHelpers.ox(), hts);
                                    cc.title_nick_name = titleNickName = GetRowValue(a.ConversionHelpers.oy(), hts);
                                    cc.nickname = nickname = GetRowValue(a.ConversionHelpers.oz(), hts);
                                    cc.initials = initials = GetRowValue(a.ConversionHelpers.pa(), hts);
                                    cc.middle_name = middleName = GetRowValue(a.ConversionHelpers.pb(), hts);
                                    cc.last_name = lastName = GetRowValue(a.ConversionHelpers.pc(), hts);
                                    cc.first_name = firstName = GetRowValue(a.ConversionHelpers.pd(), hts);
                                    cc.suffix = suffix = GetRowValue(a.ConversionHelpers.pe(), hts);
                                    // Categories reuse the mi() column that the task branch reads
                                    // for task_category.
                                    cc.categories = categories = GetRowValue(a.ConversionHelpers.mi(), hts);
                                    cc.office_location = officeLocation = GetRowValue(a.ConversionHelpers.pf(), hts);
                                    cc.department = department = GetRowValue(a.ConversionHelpers.pg(), hts);
                                    cc.profession = profession = GetRowValue(a.ConversionHelpers.ph(), hts);
                                    cc.otherphoneno = otherPhone = GetRowValue(a.ConversionHelpers.pi(), hts);
                                    cc.otherfaxno = otherFax = GetRowValue(a.ConversionHelpers.pj(), hts);
                                    // Other fax takes pj() and then qc().
                                    if (string.IsNullOrEmpty(otherFax))
                                        cc.otherfaxno = otherFax = GetRowValue(a.ConversionHelpers.qc(), hts);
                                    cc.homephone2 = homePhone2 = GetRowValue(a.ConversionHelpers.pk(), hts);
                                    cc.fallowupflag = followUpFlag = GetRowValue(a.ConversionHelpers.pl(), hts);
                                    // Empty email slots take recipients collected earlier, by
                                    // position: index 0 for email1, 1 for email2 and 2 for email3.
                                    // For example, with one collected address and email1 and
                                    // email2 both empty, email1 gets it and email2 stays empty.
                                    // lstTo is filled only on the address-column path, not the
                                    // MIME path.
                                    if (string.IsNullOrEmpty(email1) && lstTo.Count > 0)
                                        cc.email1 = lstTo[0];
                                    if (string.IsNullOrEmpty(email2) && lstTo.Count > 1)
                                        cc.email2 = lstTo[1];
                                    if (string.IsNullOrEmpty(email3) && lstTo.Count > 2)
                                        cc.email3 = lstTo[2];
                                    // The contact object is stored only for the type matching
                                    // jw().
                                    messageObj.contact = cc;
                                }
                                // This extraction runs for every message type, after the
                                // type-specific fields are filled. It relies on tableName holding the
                                // table name taken from tableInfo at the start.
                                if (messageObj.message_attachments != null)
                                {
                                    // This step receives the list of 16-character ids and the
                                    // table name found at the start.
                                    ExtractAttachmentsByTable(messageObj.message_attachments, tableName);
                                }

                            }
                        }
                    }
                }
            }
            // The object is attached even when no table, column list or row was found, so callers
            // can always read messageInfo after a call with a non-null header.
            if (header != null)
                header.messageInfo = messageObj;
        }
    }
}
