/*
 * Builds an ESEmessageInfo for one mailbox message header by reading that message's row from the
 * folder's message table and decoding column text with HexToUtf8, DecodeDocumentText and
 * HexToBytes. The body is decoded according to a format column. Attachment identifiers are cut out
 * of a fixed-width attachment column. Then, depending on the lower-cased message_type, an
 * appointment, a task or a contact is assembled by searching decoded property text for marker
 * pairs with ExtractBetween and ExtractBetweenAt. When no dates are found as text, the raw
 * property hex is scanned for 8-byte Windows file-time values in the message's year, and the
 * finished object is stored on header.messageInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using vsplclsapi;
using System.Collections;
using Microsoft.Isam.Esent.Interop;
using System.Security.Cryptography;
using a;


namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Returns nothing and writes all results into header, which ends up holding the new
        /// ESEmessageInfo, and into the objects hung on it. The folder supplies the table name and
        /// is also handed to ExtractAttachmentsByFolder. Once a row has been read,
        /// header.message_type must be non-null, because it is lower-cased without a check.
        /// Exceptions from int.Parse, or from calls made outside the small try blocks, leave this
        /// method before header.messageInfo is assigned.
        /// </summary>
        public void ImportMessage(MailBoxMessageHeader header, MailboxFolder folder)
        {
            // Holds the raw body column value. Only the plain-text path overwrites it with the
            // decoded text; the HTML and RTF paths leave it raw.
            string bodyData = null ;
            // These locals are shared by the appointment, task and contact branches. The time
            // zone, location and dates are filled only while still empty, so the first value
            // found sticks and later segments cannot replace it.
            string attachmentData = ConversionHelpers.fi() ;
            // contactName is gathered across all contact segments. Unlike most contact fields,
            // each later match overwrites it instead of being skipped once it is set. After the
            // loop it becomes both fullname and display_as.
            string contactName = ConversionHelpers.fi() ;
            string timeZone = ConversionHelpers.fi() ;
            string location = ConversionHelpers.fi() ;
            // startDate and endDate are also the out targets of GetDateRange, in the appointment
            // branch and in the task branch, so they can be rewritten there as well as by the text
            // search.
            string startDate = ConversionHelpers.fi() ;
            string endDate = ConversionHelpers.fi() ;

            // The object is created before any check, so header.messageInfo receives it even when
            // the table, its columns or its rows cannot be read. In that case it holds only what
            // the ESEmessageInfo constructor set.
            ESEmessageInfo messageInfo = new ESEmessageInfo();
            if (header != null)
            {
                // Stays null unless the table exists and GetTableColumnInfos returns a list.
                List<ColumnInfo> columns = null;

                // The table name is qd() followed by the folder's table_name. Both this lookup and
                // the later ExtractAttachmentsByFolder call need folder to be non-null whenever
                // header is non-null.
                string tableName = ConversionHelpers.qd() + folder.table_name;

                // GetTableInfo serves only as an existence test here, and its result is not kept.
                // A null result skips all reading and leaves messageInfo as constructed.
                if (GetTableInfo(tableName, ConversionHelpers.fi()) != null)
                {

                    // The requested columns come from splitting the comma-separated column
                    // constant, so any name the row read needs must be present in that constant.
                    columns = GetTableColumnInfos(tableName, DatabaseHeaderInfo.MESSAGE_2013_2016_2019_COLUMN.Split(','));
                    if (columns != null)
                    {
                        // The row read receives the table name, the column list, true, qe() and
                        // the header's message_header_id. Every GetRowValue call below looks only
                        // in the rows it returns.
                        Esedb_Data_Rows rows = ReadTableRows(tableName, columns, true, ConversionHelpers.qe(), header.message_header_id);

                        if (rows != null)
                        {
                            // r_rows is the only source of column values for the rest of the
                            // method. Each GetRowValue call is given these rows together with one
                            // column key.
                            List<Hashtable> r_rows = rows.Rows;

                            if (r_rows != null)
                            {

                                // bodyFormat selects how bodyData is decoded below. The body column
                                // is handed to HexToUtf8 or DecodeDocumentText, never used raw.
                                string bodyFormat = GetRowValue(ConversionHelpers.qf(), r_rows);
                                // Read once here and used only for body decoding.
                                bodyData = GetRowValue(ConversionHelpers.qg(), r_rows);

                                // Exactly one of html_body, rtf_body or txt_body is set. Any
                                // bodyFormat that matches neither qh() nor qi() is treated as plain
                                // text.
                                if (bodyFormat == ConversionHelpers.qh())
                                {
                                    // HTML bodies go through HexToUtf8 only. The kk() replacement
                                    // applied to plain text is not applied to them.
                                    messageInfo.html_body = HexToUtf8(bodyData);
                                }
                                else if (bodyFormat == ConversionHelpers.qi())
                                {
                                    // RTF bodies are handed to DecodeDocumentText with false and
                                    // are not passed through HexToUtf8 first.
                                    messageInfo.rtf_body = DecodeDocumentText(bodyData, false );
                                }
                                else
                                {
                                    // From here on, bodyData holds decoded text for plain-text
                                    // bodies only.
                                    bodyData = HexToUtf8(bodyData);
                                    // Every occurrence of kk() is replaced with fi(). The same
                                    // clean-up is applied to decoded property text in the
                                    // appointment, task and contact branches.
                                    messageInfo.txt_body = bodyData.Replace(ConversionHelpers.kk(), ConversionHelpers.fi());
                                }

                                // Attachments are parsed only when the header's flag, compared
                                // lower-cased, equals qj(). A null flag skips the whole block
                                // without error.
                                if (header.message_hasattachment != null)
                                {
                                    if (header.message_hasattachment.ToLower() == ConversionHelpers.qj())
                                    {
                                        // The attachment column is read as a prefix whose
                                        // characters at positions 4 and 5 give a decimal count,
                                        // followed from position 6 by count records of equal
                                        // width.
                                        attachmentData = GetRowValue(ConversionHelpers.qk(), r_rows);
                                        if (!string.IsNullOrEmpty(attachmentData))
                                        {
                                            // The list is created before any record is parsed.
                                            // When message_attachments was null, it is assigned
                                            // even if no record qualifies, so a non-empty
                                            // attachment column can leave an empty but non-null
                                            // list, and that list still reaches
                                            // ExtractAttachmentsByFolder.
                                            List<clsAttachment> clsAttachments = new List<clsAttachment>();

                                            // Attachments are parsed only while the new
                                            // ESEmessageInfo still has a null message_attachments.
                                            // A list already present from the constructor is left
                                            // as it is.
                                            if (messageInfo.message_attachments == null)
                                            {

                                                // Values of 10 characters or fewer are ignored. The
                                                // shortest accepted value has 11 characters, which
                                                // leaves a 5-character record area after the
                                                // 6-character prefix.
                                                if (attachmentData.Length > 10)
                                                {
                                                    // Only positions 4 and 5 form the count, so at most
                                                    // 99 records can be announced. Characters 0 to 3 are
                                                    // not read.
                                                    string l_count = attachmentData.Substring(4, 2);
                                                    if (!string.IsNullOrEmpty(l_count))
                                                    {
                                                        // int.Parse accepts the two characters only if they
                                                        // form an integer such as 03. Otherwise it throws
                                                        // FormatException, which nothing in this method
                                                        // catches.
                                                        int count = int.Parse(l_count);
                                                        // Guards the division below against zero. A count of
                                                        // 00, or a negative value such as -1, leaves the
                                                        // list empty.
                                                        if (count > 0)
                                                        {
                                                            // The record area is everything after the
                                                            // 6-character prefix.
                                                            string arrays = attachmentData.Substring(6);
                                                            // Each record's width is the remaining length
                                                            // divided by count, using integer division. Example:
                                                            // 46 characters with count 02 leave 40 characters,
                                                            // so bccnt is 20. With count 50 and 40 characters,
                                                            // bccnt is 0 and no record is read.
                                                            int bccnt = arrays.Length / count;

                                                            // A zero width means the count exceeds the
                                                            // characters available, and then nothing is added.
                                                            if (bccnt > 0)
                                                            {

                                                                // StringExtensions.Chunk cuts the record area into
                                                                // pieces of bccnt characters. When the length is not
                                                                // a multiple of count, what happens to the leftover
                                                                // characters is decided by Chunk.
                                                                foreach (string s in StringExtensions.Chunk(arrays, bccnt))
                                                                {
                                                                    if (!string.IsNullOrEmpty(s))
                                                                    {
                                                                        // Pieces of six characters or fewer hold nothing
                                                                        // after their leading six characters and are
                                                                        // skipped.
                                                                        if (s.Length > 6)
                                                                        {
                                                                            // The identifier is everything after a piece's first
                                                                            // six characters, right-padded with '0' to at least
                                                                            // 16 characters. PadRight never shortens, so a
                                                                            // longer tail is kept whole. Example: a 20-character
                                                                            // piece gives a 14-character tail, which two '0'
                                                                            // characters pad to 16.
                                                                            string attachment_data = s.Substring(6).PadRight(16, '0');
                                                                            if (!string.IsNullOrEmpty(attachment_data))
                                                                            {

                                                                                // Only attachment_id is set on each clsAttachment
                                                                                // built here.
                                                                                clsAttachment clsAttachment = new clsAttachment();
                                                                                clsAttachment.attachment_id = attachment_data;
                                                                                clsAttachments.Add(clsAttachment);

                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                            }

                                                        }
                                                    }

                                                }

                                                messageInfo.message_attachments = clsAttachments;
                                            }
                                        }
                                    }
                                }

                                // Appointments are recognised by two lower-cased type values, jy()
                                // and ql(). ToLower is called on message_type directly, so a null
                                // type throws here.
                                if (header.message_type.ToLower() == ConversionHelpers.jy() || header.message_type.ToLower() == ConversionHelpers.ql())
                                {
                                    // message_type is rewritten here, so the task and contact
                                    // checks further down see qm(), not the stored type.
                                    header.message_type = ConversionHelpers.qm();

                                    // propertyHex feeds both the text search below and the
                                    // file-time scan further down. It must therefore remain the
                                    // raw column value and not the decoded text.
                                    string propertyHex = GetRowValue(ConversionHelpers.qn(), r_rows);
                                    string col_body_data_4 = GetRowValue(ConversionHelpers.qo(), r_rows);

                                    // The property column is decoded with HexToUtf8, kk() is
                                    // replaced with fi(), and the text is split on gm(), jq() and
                                    // qp() with empty entries dropped. Each segment is then
                                    // searched on its own.
                                    string[] propertySegments = HexToUtf8(propertyHex).Replace(ConversionHelpers.kk(), ConversionHelpers.fi()).Split(new string[] { ConversionHelpers.gm(), ConversionHelpers.jq() ,ConversionHelpers.qp()} , StringSplitOptions.RemoveEmptyEntries);

                                    // Segments are visited in order. Because each field is filled
                                    // only while it is empty, the earliest segment holding a
                                    // field's markers decides that field.
                                    foreach (string s in propertySegments)
                                    {

                                        if (!string.IsNullOrEmpty(s))
                                        {
                                            if (string.IsNullOrEmpty(location))
                                            {
                                                // Location is tried with three marker pairs in a
                                                // fixed order: qq()/qr(), then go()/qs(), then
                                                // ii()/qs(). A later pair is used only when the
                                                // earlier ones gave nothing in this or any earlier
                                                // segment.
                                                location = ExtractBetween(s, ConversionHelpers.qq(), ConversionHelpers.qr());
                                            }

                                            if (string.IsNullOrEmpty(location))
                                            {
                                                location = ExtractBetween(s, ConversionHelpers.go(), ConversionHelpers.qs());
                                            }

                                            if (string.IsNullOrEmpty(location))
                                            {
                                                location = ExtractBetween(s, ConversionHelpers.ii(), ConversionHelpers.qs());
                                            }

                                            if (string.IsNullOrEmpty(startDate))
                                            {
                                                // The start date comes from ExtractBetween with qt()
                                                // and qu(). It is assigned before the try, so if
                                                // trimming fails the raw text stays in startDate,
                                                // and it is then not replaced by later segments.
                                                startDate = ExtractBetween(s, ConversionHelpers.qt(), ConversionHelpers.qu());
                                                try
                                                {
                                                    if (!string.IsNullOrEmpty(startDate))
                                                    {
                                                        // Only text containing the qv() marker is trimmed
                                                        // and parsed. Text without the marker is kept
                                                        // exactly as extracted.
                                                        if (startDate.Contains(ConversionHelpers.qv()))
                                                        {
                                                            int markerIndex = startDate.IndexOf(ConversionHelpers.qv());
                                                            int ext = 0 ;

                                                            // At most eight characters before the marker are
                                                            // kept. Example: a marker at index 12 gives ext 4,
                                                            // so the first four characters are dropped. A marker
                                                            // at index 5 gives ext 0, and nothing is dropped
                                                            // from the front.
                                                            if (markerIndex > 8)
                                                            {
                                                                ext = markerIndex - 8;
                                                            }
                                                            // The last two characters are dropped as well.
                                                            // Example: a 30-character value with ext 4 keeps
                                                            // characters 4 to 27, 24 in all. If the text is too
                                                            // short, the computed length is negative, Substring
                                                            // throws, and the empty catch leaves the untrimmed
                                                            // text in startDate.
                                                            startDate = startDate.Substring(ext, startDate.Length - ext - 2);

                                                            // ParseExact uses format qw() and the installed UI
                                                            // culture. AssumeUniversal with AdjustToUniversal
                                                            // reads the text as UTC and keeps the DateTime in
                                                            // UTC. ToString then formats it with the current
                                                            // culture. On a parse failure startDate keeps the
                                                            // trimmed text from the line above, which is
                                                            // non-empty and so also prevents the file-time scan.
                                                            startDate = DateTime.ParseExact(startDate, ConversionHelpers.qw(), CultureInfo.InstalledUICulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToString();
                                                        }
                                                    }

                                                }
                                                catch
                                                { }
                                            }

                                            // Filled only while empty, like startDate. A value
                                            // kept from an earlier segment, even an unparsed one,
                                            // is never replaced.
                                            if (string.IsNullOrEmpty(endDate))
                                            {
                                                // The end date uses the same qt() start marker as
                                                // the start date and differs only in its end marker,
                                                // qx(). Trimming and parsing follow the same rules
                                                // as for startDate.
                                                endDate = ExtractBetween(s, ConversionHelpers.qt(), ConversionHelpers.qx());
                                                try
                                                {
                                                    if (!string.IsNullOrEmpty(endDate))
                                                    {
                                                        if (endDate.Contains(ConversionHelpers.qv()))
                                                        {
                                                            // The marker position is measured in the extracted
                                                            // end-date text, not in the whole segment.
                                                            int markerIndex = endDate.IndexOf(ConversionHelpers.qv());
                                                            int ext = 0;

                                                            if (markerIndex > 8)
                                                            {
                                                                ext = markerIndex - 8;
                                                            }
                                                            // Same arithmetic as for the start date: keep at
                                                            // most eight characters before the qv() marker and
                                                            // drop the final two. A value that is too short
                                                            // throws here, and the untrimmed text is kept.
                                                            endDate = endDate.Substring(ext, endDate.Length - ext-2);
                                                            // If parsing fails, endDate keeps the trimmed text
                                                            // and not the raw extraction, because the Substring
                                                            // result was assigned first.
                                                            endDate = DateTime.ParseExact(endDate, ConversionHelpers.qw(), CultureInfo.InstalledUICulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToString();
                                                        }
                                                    }

                                                }
                                                catch
                                                { }
                                            }

                                            if (string.IsNullOrEmpty(timeZone))
                                            {
                                                // The time zone comes from ExtractBetween with gq()
                                                // and qs() in the first segment that yields one. It
                                                // is stored as found, with no parsing.
                                                timeZone = ExtractBetween(s, ConversionHelpers.gq(), ConversionHelpers.qs());
                                            }

                                        }
                                    }


                                    // The file-time scan runs only when neither date was found as
                                    // text. If just one of them was found, the other falls back to
                                    // message_date below instead.
                                    if (string.IsNullOrEmpty(startDate) && string.IsNullOrEmpty(endDate))
                                    {
                                        // Both bounds start at the current year. If message_date
                                        // cannot be parsed, the test "year > Y and year < Y" can
                                        // never be true, and the scan collects nothing.
                                        int lowerYear = System.DateTime.Now.Year;
                                        int upperYear = System.DateTime.Now.Year;

                                        try
                                        {
                                            // DateTime.Parse reads message_date with the current
                                            // culture. A null or unparsable value throws, the
                                            // catch swallows it, and both bounds stay at the
                                            // current year.
                                            int yconv = System.DateTime.Parse(header.message_date).Year;

                                            // With message year Y, lowerYear is Y-1 and
                                            // upperYear is Y+1. Because both comparisons are
                                            // strict, only timestamps falling in year Y itself are
                                            // accepted.
                                            lowerYear = yconv - 1;
                                            upperYear = yconv + 1;
                                        }
                                        catch
                                        { }

                                        // dts collects every accepted timestamp as
                                        // DateTime.ToString text, in the order found, with
                                        // duplicates included.
                                        List<string> dts = new List<string>();

                                        // The scan moves through the hex text one byte (two hex
                                        // characters) at a time and reads the next 16 hex
                                        // characters at each position. Values at any byte offset
                                        // are tried, not only those aligned to 8 bytes. Example:
                                        // 20 hex characters give windows at offsets 0, 2 and 4.
                                        // After that fewer than 16 remain, and those steps read
                                        // nothing.
                                        string small_array2 = propertyHex;
                                        while (!string.IsNullOrEmpty(small_array2))
                                        {
                                            try
                                            {
                                                // Positions with fewer than 16 hex characters left
                                                // are passed over but still advance the scan.
                                                if (small_array2.Length >= 16)
                                                {
                                                    // Only an 8-byte result is used. Any other length,
                                                    // and any exception from HexToBytes, skips this
                                                    // position.
                                                    byte[] tmp2 = HexToBytes(small_array2.Substring(0, 16));
                                                    if (tmp2.Length == 8)
                                                    {
                                                        // BitConverter.ToInt64 reads the bytes in the
                                                        // machine's byte order, which is little-endian on
                                                        // x86 and x64. FromFileTimeUtc treats the number as
                                                        // a Windows file time in UTC. Negative or too-large
                                                        // values throw ArgumentOutOfRangeException, and the
                                                        // catch turns that into a skipped position.
                                                        DateTime l_date = DateTime.FromFileTimeUtc(BitConverter.ToInt64(tmp2, 0));

                                                        int conv_year = l_date.Year;
                                                        if ((conv_year > lowerYear) && (conv_year < upperYear))
                                                        {
                                                            // The value is kept as UTC DateTime text with no
                                                            // conversion to local time, so its format follows
                                                            // the current culture.
                                                            dts.Add(l_date.ToString());
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            // Each pass drops one byte of hex text. When two
                                            // characters or fewer are left, the text is set to
                                            // fi() instead of being shortened further.
                                            if (!string.IsNullOrEmpty(small_array2))
                                            {
                                                if (small_array2.Length > 2)
                                                {
                                                    small_array2 = small_array2.Substring(2);
                                                }
                                                else
                                                {
                                                    small_array2 = ConversionHelpers.fi();
                                                }
                                            }
                                        }

                                        // With two or more timestamps, GetDateRange fills both
                                        // startDate and endDate from the list. With exactly one,
                                        // only startDate is set and endDate falls back to
                                        // message_date below. With none, both fall back.
                                        if (dts.Count > 1)
                                        {
                                            GetDateRange(dts, out startDate, out endDate);
                                        }
                                        else if (dts.Count == 1)
                                        {
                                            startDate = dts[0];
                                        }

                                    }

                                    // Any date still empty falls back to the header's message_date
                                    // text, unchanged and unparsed.
                                    if (string.IsNullOrEmpty(startDate))
                                    {
                                        startDate = header.message_date;
                                    }

                                    if (string.IsNullOrEmpty(endDate))
                                    {
                                        endDate = header.message_date;
                                    }

                                    // The appointment receives the values as they stand. Parsed
                                    // dates are culture-formatted DateTime text, unparsed ones are
                                    // raw extracted text, and the time zone and location may still
                                    // hold their initial fi() values.
                                    clsAppointment l_clsAppointment = new clsAppointment();
                                    l_clsAppointment.appointment_timezone = timeZone;
                                    l_clsAppointment.appointment_location = location;
                                    l_clsAppointment.appointment_start = startDate;
                                    l_clsAppointment.appointment_end = endDate;
                                    // The subject is taken from the header and not from the
                                    // property text.
                                    l_clsAppointment.appointment_subject = header.message_subject;

                                    messageInfo.calendar = l_clsAppointment;
                                }

                                // This is a separate if, not an else, so it is tested even after
                                // the appointment branch has run. Task and contact form an
                                // if/else-if pair, so at most one of those two runs.
                                if (header.message_type.ToLower() == ConversionHelpers.jz())
                                {
                                    // While the segments are scanned, the task's own fields are
                                    // filled directly, not gathered in locals first as in the
                                    // appointment branch.
                                    clsTask l_clsTask = new clsTask();

                                    // The same column, decoding, clean-up and separators as in the
                                    // appointment branch. The column is read again here instead of
                                    // being reused.
                                    string propertyHex = GetRowValue(ConversionHelpers.qn(), r_rows);

                                    string[] propertySegments = HexToUtf8(propertyHex).Replace(ConversionHelpers.kk(), ConversionHelpers.fi()).Split(new string[] { ConversionHelpers.gm(), ConversionHelpers.jq(), ConversionHelpers.qp() }, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string s in propertySegments)
                                    {

                                        // The segment is checked for being non-empty before each
                                        // field search.
                                        if (!string.IsNullOrEmpty(s))
                                        {
                                            if (string.IsNullOrEmpty(location))
                                            {
                                                location = ExtractBetween(s, ConversionHelpers.qq(), ConversionHelpers.qr());
                                            }

                                            if (string.IsNullOrEmpty(location))
                                            {
                                                location = ExtractBetween(s, ConversionHelpers.go(), ConversionHelpers.qs());
                                            }

                                            if (string.IsNullOrEmpty(location))
                                            {
                                                location = ExtractBetween(s, ConversionHelpers.ii(), ConversionHelpers.qs());
                                            }

                                            // Task dates use the same qt()/qu() and qt()/qx()
                                            // pairs as the appointment. The extracted text is
                                            // stored raw, with no qv() trimming and no ParseExact.
                                            if (string.IsNullOrEmpty(l_clsTask.task_start))
                                            {
                                                l_clsTask.task_start = ExtractBetween(s, ConversionHelpers.qt(), ConversionHelpers.qu());
                                            }

                                            // The due date keeps the first segment's match, just
                                            // as task_start does.
                                            if (string.IsNullOrEmpty(l_clsTask.task_due))
                                            {
                                                l_clsTask.task_due = ExtractBetween(s, ConversionHelpers.qt(), ConversionHelpers.qx());
                                            }

                                            if (string.IsNullOrEmpty(l_clsTask.task_timezone))
                                            {
                                                // The task time zone uses the same gq()/qs() pair
                                                // and, like the other task fields, keeps the first
                                                // non-empty match.
                                                l_clsTask.task_timezone = ExtractBetween(s, ConversionHelpers.gq(), ConversionHelpers.qs());
                                            }

                                        }
                                    }

                                    // The file-time fallback runs only when both task dates are
                                    // still empty after the text search.
                                    if (string.IsNullOrEmpty(l_clsTask.task_start) && string.IsNullOrEmpty(l_clsTask.task_due))
                                    {
                                        // An unparsable message_date leaves both bounds equal to
                                        // the current year, and the scan then accepts nothing.
                                        int lowerYear = System.DateTime.Now.Year;
                                        int upperYear = System.DateTime.Now.Year;

                                        try
                                        {
                                            // As in the appointment branch, only timestamps in
                                            // the message's own year Y (Y-1 < year < Y+1) count.
                                            lowerYear = upperYear = System.DateTime.Parse(header.message_date).Year;

                                            lowerYear = lowerYear - 1;
                                            upperYear = upperYear + 1;
                                        }
                                        catch
                                        { }

                                        List<string> dts = new List<string>();

                                        // As in the appointment branch, the whole hex text is
                                        // scanned from its start, one byte at a time.
                                        string small_array2 = propertyHex;
                                        while (!string.IsNullOrEmpty(small_array2))
                                        {
                                            try
                                            {
                                                if (small_array2.Length >= 16)
                                                {
                                                    // Same 16-hex-character window and 8-byte file-time
                                                    // decoding as in the appointment scan, with
                                                    // exceptions again swallowed per position.
                                                    byte[] tmp2 = HexToBytes(small_array2.Substring(0, 16));
                                                    if (tmp2.Length == 8)
                                                    {
                                                        DateTime l_date = DateTime.FromFileTimeUtc(BitConverter.ToInt64(tmp2, 0));

                                                        int conv_year = l_date.Year;
                                                        if ((conv_year > lowerYear) && (conv_year < upperYear))
                                                        {
                                                            // Accepted values are stored as culture-formatted
                                                            // UTC text, in scan order.
                                                            dts.Add(l_date.ToString());
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }

                                            if (!string.IsNullOrEmpty(small_array2))
                                            {
                                                if (small_array2.Length > 2)
                                                {
                                                    small_array2 = small_array2.Substring(2);
                                                }
                                                else
                                                {
                                                    small_array2 = ConversionHelpers.fi();
                                                }
                                            }
                                        }

                                        // Only two or more timestamps change the task. Unlike the
                                        // appointment branch, a single timestamp is ignored and
                                        // there is no message_date fallback, so task dates can
                                        // stay empty.
                                        if (dts.Count > 1)
                                        {
                                            // GetDateRange writes into the shared startDate and
                                            // endDate locals, which are then copied onto the task.
                                            GetDateRange(dts, out startDate, out endDate);

                                            l_clsTask.task_start = startDate;
                                            l_clsTask.task_due = endDate;
                                        }
                                    }

                                    // Subject and owner come straight from the header, with
                                    // message_from used as the owner.
                                    l_clsTask.task_subject = header.message_subject;
                                    l_clsTask.task_owner = header.message_from;

                                    messageInfo.task = l_clsTask;
                                }
                                else if (header.message_type.ToLower() == ConversionHelpers.jw())
                                {

                                    // The contact's fields are filled from several segments. Most
                                    // are set only while they are empty, so the first segment that
                                    // yields a value keeps it.
                                    clsContact contact = new clsContact();

                                    // contactData starts as the raw property column. The three
                                    // Replace calls below act on this text before it is decoded.
                                    string contactData = GetRowValue(ConversionHelpers.qn(), r_rows) ;

                                    // qy(), ra() and rb() are each replaced with qz() in the
                                    // undecoded column text. These substitutions must stay ahead
                                    // of HexToUtf8 to take effect on the raw value.
                                    contactData = contactData.Replace(ConversionHelpers.qy(), ConversionHelpers.qz()).Replace(ConversionHelpers.ra(), ConversionHelpers.qz()).Replace(ConversionHelpers.rb(), ConversionHelpers.qz());

                                    // nxt_offset is declared outside the segment loop. The offset
                                    // returned by the last ExtractBetweenAt call therefore carries
                                    // into later fields and later segments, and every call that
                                    // passes nxt_offset as its start depends on which call ran
                                    // just before it.
                                    int nxt_offset = 0;

                                    // Decoded contact text is cleaned of kk() and split on rc()
                                    // and qp(), with empty entries dropped.
                                    string[] sp_add_contact_data = HexToUtf8(contactData).Replace(ConversionHelpers.kk(), ConversionHelpers.fi()).Split(new string[] { ConversionHelpers.rc(), ConversionHelpers.qp()}, StringSplitOptions.RemoveEmptyEntries);
                                    List<string> filter_contact_data = new List<string>();
                                    // The first pass keeps only segments that contain at least one
                                    // of seven markers. All other segments take no part in the
                                    // contact parsing.
                                    foreach (string s in sp_add_contact_data)
                                    {
                                        if (!string.IsNullOrEmpty(s))
                                        {
                                            // Keep the marker list in step with the routing tests
                                            // below: a segment dropped here never reaches any of
                                            // them.
                                            if (s.Contains(ConversionHelpers.ij()) || s.Contains(ConversionHelpers.hz()) ||s.Contains(ConversionHelpers.ii()) || s.Contains(ConversionHelpers.ji()) || s.Contains(ConversionHelpers.hc()) || s.Contains(ConversionHelpers.rd()) || s.Contains(ConversionHelpers.re()))
                                            {
                                                filter_contact_data.Add(s);
                                            }

                                        }
                                    }

                                    // Each kept segment goes to the first of four marker tests it
                                    // matches, or else to the final else. Then, independently, it
                                    // is checked by the sx()/sy() e-mail block further down.
                                    foreach (string s in filter_contact_data)
                                    {
                                        if (!string.IsNullOrEmpty(s))
                                        {
                                            // Segments holding both hk() and re() are split on
                                            // ij(). The first piece is treated as a display name,
                                            // and the later pieces as candidates for contactName.
                                            if (s.Contains(ConversionHelpers.hk()) && s.Contains(ConversionHelpers.re()))
                                            {
                                                string[] pieces = s.Split(new string[] { ConversionHelpers.ij()}, StringSplitOptions.RemoveEmptyEntries);
                                                for (int t = 0; t < pieces.Count(); t++)
                                                {
                                                    string piece = pieces[t];
                                                    if (t == 0)
                                                    {
                                                        // display_as set here is overwritten with
                                                        // contactName after the loop, so it survives only
                                                        // through the copy into email1 below.
                                                        contact.display_as = piece;

                                                        // The kl() test is made on the lower-cased text,
                                                        // while the Replace calls below match ki() and kl()
                                                        // in the text as it stands.
                                                        if (contact.display_as.ToLower().Contains(ConversionHelpers.kl()))
                                                        {
                                                            // ki() and then kl() are replaced with gb(), with a
                                                            // trim after each replacement.
                                                            contact.display_as = contact.display_as.Replace(ConversionHelpers.ki(), ConversionHelpers.gb()).Trim();
                                                            contact.display_as = contact.display_as.Replace(ConversionHelpers.kl(), ConversionHelpers.gb()).Trim();

                                                            // When gb() is present and gd() is not, gd() is
                                                            // appended once, so afterwards the text holds both.
                                                            if (contact.display_as.Contains(ConversionHelpers.gb()))
                                                            {

                                                                if (contact.display_as.Contains(ConversionHelpers.gd()))
                                                                {
                                                                }
                                                                else
                                                                {
                                                                    contact.display_as = contact.display_as + ConversionHelpers.gd();
                                                                }
                                                            }

                                                            // email1 is filled from display_as only in this kl()
                                                            // case. Once set, it makes every later email1 search
                                                            // in this method skip, so later segments go to
                                                            // email2 or email3.
                                                            contact.email1 = contact.display_as;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Later pieces supply a name only when they contain
                                                        // hk(). Each match overwrites contactName, so the
                                                        // last such piece in the last such segment wins.
                                                        if (piece.Contains(ConversionHelpers.hk()))
                                                        {
                                                            // ExtractBetween is tried first with rf() as the
                                                            // start marker and fi() as the end marker. Only when
                                                            // that yields nothing is hk() used as the start.
                                                            contactName = ExtractBetween(piece, ConversionHelpers.rf(), ConversionHelpers.fi());
                                                            if (string.IsNullOrEmpty(contactName))
                                                            {
                                                                contactName = ExtractBetween(piece, ConversionHelpers.hk(), ConversionHelpers.fi());
                                                            }

                                                            if (!string.IsNullOrEmpty(contactName))
                                                            {
                                                                // rg() and rh() are replaced with fi() before the
                                                                // trim.
                                                                contactName = contactName.Replace(ConversionHelpers.rg(), ConversionHelpers.fi());

                                                                contactName = contactName.Replace(ConversionHelpers.rh(), ConversionHelpers.fi());

                                                                // TrimEnd removes every trailing 'Q', not just one.
                                                                contactName = contactName.TrimEnd('Q');

                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (s.Contains(ConversionHelpers.rd()) || s.Contains(ConversionHelpers.hc()) || s.Contains(ConversionHelpers.ik()) || s.Contains(ConversionHelpers.ii()))
                                            {
                                                // Segments containing rd(), hc(), ik() or ii() are
                                                // copied into spd and normalised with six
                                                // replacements. Every field in this branch is
                                                // searched in spd, not in s.
                                                string spd = s;
                                                spd = spd.Replace(ConversionHelpers.ri(), ConversionHelpers.rj());

                                                spd = spd.Replace(ConversionHelpers.gj(), ConversionHelpers.rk());
                                                spd = spd.Replace(ConversionHelpers.rl(), ConversionHelpers.rm());
                                                spd = spd.Replace(ConversionHelpers.rn(), ConversionHelpers.ro());
                                                spd = spd.Replace(ConversionHelpers.rp(), ConversionHelpers.rq());
                                                // The ik() replacement comes after the other five,
                                                // so it also applies to any ik() text those
                                                // replacements produced.
                                                spd = spd.Replace(ConversionHelpers.ik(), ConversionHelpers.rr());

                                                // Markers in this branch are built with
                                                // FilterEvenCharsToBytes and turned into strings
                                                // with Encoding.Default. On .NET Framework that is
                                                // the system ANSI code page, and on .NET Core and
                                                // later it is UTF-8.
                                                if (string.IsNullOrEmpty(contact.first_name))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rs());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());

                                                    // The first name is taken with ExtractBetweenAt
                                                    // using rs() and rt(), starting at 0, and the call's
                                                    // end position goes to nxt_offset.
                                                    contact.first_name = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                }

                                                if (string.IsNullOrEmpty(contact.first_name))
                                                {
                                                    // Fallback for the first name: ru() as the start
                                                    // marker and fi() as the end, with the result passed
                                                    // through FirstSegment.
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());

                                                    contact.first_name = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), ConversionHelpers.fi(), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.first_name))
                                                    {
                                                        contact.first_name = FirstSegment(contact.first_name);
                                                    }

                                                }

                                                // home_phone is tried with rt()/ru() first and, if
                                                // that gives nothing, with rt()/rv(). Both start at
                                                // 0.
                                                if (string.IsNullOrEmpty(contact.home_phone))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());

                                                    contact.home_phone = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_phone))
                                                    {
                                                        contact.home_phone = FirstSegment(contact.home_phone);
                                                    }
                                                }

                                                // The second attempt keeps the rt() start marker and
                                                // changes only the end marker, to rv().
                                                if (string.IsNullOrEmpty(contact.home_phone))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rv());

                                                    contact.home_phone = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_phone))
                                                    {
                                                        contact.home_phone = FirstSegment(contact.home_phone);
                                                    }
                                                }

                                                // Initials are tried with rv()/rw() first. rv() is
                                                // also the second home_phone end marker, so these
                                                // two searches can border the same text.
                                                if (string.IsNullOrEmpty(contact.initials))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rv());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rw());

                                                    contact.initials = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.initials))
                                                    {
                                                        contact.initials = FirstSegment(contact.initials);
                                                    }
                                                }

                                                // Here ru() is both the start and the end marker of
                                                // the pair.
                                                if (string.IsNullOrEmpty(contact.initials))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());

                                                    contact.initials = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.initials))
                                                    {
                                                        contact.initials = FirstSegment(contact.initials);
                                                    }
                                                }

                                                // last_name uses rw()/rx() from 0. Its end offset
                                                // becomes the start of the homephone2 search below.
                                                if (string.IsNullOrEmpty(contact.last_name))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rw());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rx());

                                                    contact.last_name = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.last_name))
                                                    {
                                                        contact.last_name = FirstSegment(contact.last_name);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.homephone2))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rx());

                                                    // homephone2 starts at nxt_offset. That offset comes
                                                    // from the last ExtractBetweenAt that ran, normally
                                                    // the last_name search. When last_name was already
                                                    // set from an earlier segment, the offset comes from
                                                    // an earlier call.
                                                    contact.homephone2 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.homephone2))
                                                    {
                                                        contact.homephone2 = FirstSegment(contact.homephone2);
                                                    }

                                                }

                                                if (string.IsNullOrEmpty(contact.otherfaxno))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());

                                                    // otherfaxno uses the same rt()/ru() pair as the
                                                    // first home_phone attempt, but starts at
                                                    // homephone2's end offset, so it can pick up a later
                                                    // occurrence of that pair.
                                                    contact.otherfaxno = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);
                                                    if (!string.IsNullOrEmpty(contact.otherfaxno))
                                                    {
                                                        contact.otherfaxno = FirstSegment(contact.otherfaxno);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_city))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rw());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ry());

                                                    // The city uses rw()/ry() and continues from the
                                                    // current nxt_offset instead of restarting at 0.
                                                    contact.home_address_city = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_address_city))
                                                    {
                                                        contact.home_address_city = FirstSegment(contact.home_address_city);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_country))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ry());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rz());

                                                    // Country, postal code and state restart at 0, using
                                                    // ry()/rz(), rz()/sa() or rz()/sb(), and sa()/sc().
                                                    contact.home_address_country = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_address_country))
                                                    {
                                                        contact.home_address_country = FirstSegment(contact.home_address_country);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_postal_code))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rz());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sa());

                                                    contact.home_address_postal_code = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_address_postal_code))
                                                    {
                                                        contact.home_address_postal_code = FirstSegment(contact.home_address_postal_code);
                                                    }
                                                }

                                                // The postal-code fallback keeps the rz() start
                                                // marker and changes only the end marker, to sb().
                                                if (string.IsNullOrEmpty(contact.home_address_postal_code))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rz());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sb());

                                                    contact.home_address_postal_code = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_address_postal_code))
                                                    {
                                                        contact.home_address_postal_code = FirstSegment(contact.home_address_postal_code);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_state))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sa());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    // When the state search runs, its end offset becomes
                                                    // the start of the first street search.
                                                    contact.home_address_state = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.home_address_state))
                                                    {
                                                        contact.home_address_state = FirstSegment(contact.home_address_state);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_street))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    // The street is tried with three pairs, ru()/sc(),
                                                    // rt()/sc() and rt()/sd(), each starting from the
                                                    // offset left by the call before it.
                                                    contact.home_address_street = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);
                                                    // A street equal to home_phone or homephone2 is
                                                    // cleared, since these pairs share start markers
                                                    // with the phone searches. The comparison uses the
                                                    // street text before FirstSegment is applied to it.
                                                    if (contact.home_address_street == contact.home_phone)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (contact.home_address_street == contact.homephone2)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (!string.IsNullOrEmpty(contact.home_address_street))
                                                    {
                                                        contact.home_address_street = FirstSegment(contact.home_address_street);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_street))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    // This retry runs only when the first street attempt
                                                    // gave nothing or was cleared as a duplicate of a
                                                    // phone value.
                                                    contact.home_address_street = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);
                                                    if (contact.home_address_street == contact.home_phone)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (contact.home_address_street == contact.homephone2)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (!string.IsNullOrEmpty(contact.home_address_street))
                                                    {
                                                        contact.home_address_street = FirstSegment(contact.home_address_street);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_street))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rt());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sd());

                                                    // The last street attempt ends at sd() instead of
                                                    // sc() and is checked against both phone values the
                                                    // same way.
                                                    contact.home_address_street = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);
                                                    if (contact.home_address_street == contact.home_phone)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (contact.home_address_street == contact.homephone2)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (!string.IsNullOrEmpty(contact.home_address_street))
                                                    {
                                                        contact.home_address_street = FirstSegment(contact.home_address_street);
                                                    }
                                                }

                                                // Before the nickname search, ii() is replaced with
                                                // se() in spd. The change stays in spd for the job
                                                // title, homepage, mobile, fax and e-mail searches
                                                // that follow in the same segment.
                                                if (string.IsNullOrEmpty(contact.title_nick_name))
                                                {
                                                    spd = spd.Replace(ConversionHelpers.ii(), ConversionHelpers.se());

                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());
                                                    // This is the only search in the method whose
                                                    // markers are decoded with Encoding.UTF8. Every
                                                    // other marker uses Encoding.Default.
                                                    contact.title_nick_name = ExtractBetweenAt(spd, Encoding.UTF8.GetString(ft1_arr), Encoding.UTF8.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.title_nick_name))
                                                    {
                                                        contact.title_nick_name = FirstSegment(contact.title_nick_name);
                                                    }
                                                }

                                                // The job title is tried with sf()/sg() here, and
                                                // again with sk()/sc() after the homepage searches.
                                                if (string.IsNullOrEmpty(contact.job_title))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sf());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());

                                                    contact.job_title = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.job_title))
                                                    {
                                                        contact.job_title = FirstSegment(contact.job_title);
                                                    }
                                                }

                                                // The homepage is tried with sh()/si() first, then
                                                // with sj()/sc().
                                                if (string.IsNullOrEmpty(contact.business_homepage))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sh());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.si());

                                                    contact.business_homepage = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.business_homepage))
                                                    {
                                                        contact.business_homepage = FirstSegment(contact.business_homepage);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.business_homepage))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sj());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    contact.business_homepage = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.business_homepage))
                                                    {
                                                        contact.business_homepage = FirstSegment(contact.business_homepage);
                                                    }
                                                }

                                                // Second job-title attempt. It runs after the
                                                // homepage searches but still starts at 0.
                                                if (string.IsNullOrEmpty(contact.job_title))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sk());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    contact.job_title = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.job_title))
                                                    {
                                                        contact.job_title = FirstSegment(contact.job_title);
                                                    }
                                                }

                                                // The mobile number and the business fax each use a
                                                // single pair ending in sc(): sl()/sc() and
                                                // sm()/sc().
                                                if (string.IsNullOrEmpty(contact.mobile_no))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sl());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    contact.mobile_no = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.mobile_no))
                                                    {
                                                        contact.mobile_no = FirstSegment(contact.mobile_no);
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(contact.business_fax_number))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sm());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    contact.business_fax_number = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (!string.IsNullOrEmpty(contact.business_fax_number))
                                                    {
                                                        contact.business_fax_number = FirstSegment(contact.business_fax_number);
                                                    }
                                                }

                                                // In this branch email1 tries sn()/so(), then
                                                // qz()/sp(), then qz()/sq(), and stops at the first
                                                // non-empty result. No IsValidAddress check is
                                                // applied here, unlike in the sx()/sy() block below.
                                                if (string.IsNullOrEmpty(contact.email1))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.so());

                                                    contact.email1 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sp());

                                                        contact.email1 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }
                                                }

                                            }
                                            else if (s.Contains(ConversionHelpers.ij()) && s.Contains(ConversionHelpers.re()))
                                            {

                                                // Segments holding both ij() and re() that matched
                                                // none of the earlier tests supply only a first
                                                // name, read after st() in spd.
                                                string spd = s;
                                                // sr() is replaced with ss() before the search.
                                                spd = spd.Replace(ConversionHelpers.sr(), ConversionHelpers.ss());

                                                byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.st());
                                                if (string.IsNullOrEmpty(contact.first_name))
                                                {

                                                    // TrimEnd is called directly on the ExtractBetweenAt
                                                    // result, so this line needs a non-null return. It
                                                    // removes every trailing 'Q'.
                                                    contact.first_name = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), ConversionHelpers.fi(), 0, out nxt_offset);
                                                    contact.first_name = contact.first_name.TrimEnd('Q');
                                                }
                                            }
                                            else if (s.Contains(ConversionHelpers.su()) || s.Contains(ConversionHelpers.ki()))
                                            {
                                                // Segments with su() or ki() supply a first name
                                                // after sv() and an email1 value, both searched in
                                                // the raw segment s.
                                                byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sv());

                                                if (string.IsNullOrEmpty(contact.first_name))
                                                {
                                                    contact.first_name = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), ConversionHelpers.fi(), 0, out nxt_offset);
                                                    // Like the ij()/re() branch, this strips trailing
                                                    // 'Q' characters from the first name and needs a
                                                    // non-null result.
                                                    contact.first_name = contact.first_name.TrimEnd('Q');
                                                }

                                                // This email1 search adds sw()/sc() and sw()/sq()
                                                // after the three pairs used in the rd()/hc()
                                                // branch. Again no IsValidAddress check is applied.
                                                if (string.IsNullOrEmpty(contact.email1))
                                                {
                                                    ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());

                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.so());

                                                    contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sp());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }
                                                }
                                            }
                                            else
                                            {

                                                if (s.Contains(ConversionHelpers.rc()))
                                                {
                                                    string[] pieces = s.Split(new string[] { ConversionHelpers.rc() }, StringSplitOptions.RemoveEmptyEntries);
                                                    for (int t = 1; t < pieces.Count(); t++)
                                                    {
                                                        string piece = pieces[t];
                                                        contactName = ExtractBetween(piece, ConversionHelpers.hk(), ConversionHelpers.fi());
                                                        ExtractBetween(piece, ConversionHelpers.ij(), ConversionHelpers.jh());
                                                        ExtractBetween(piece, ConversionHelpers.jh(), ConversionHelpers.rn());
                                                    }
                                                }


                                                // In this branch the initials use ru()/sk() on a
                                                // copy of s in which rn() is replaced with ro(). The
                                                // copy exists only inside this block.
                                                if (string.IsNullOrEmpty(contact.initials))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ru());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sk());

                                                    string spd = s.Replace(ConversionHelpers.rn(), ConversionHelpers.ro());

                                                    contact.initials = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                }

                                                // The company name is taken with sv()/rv() from 0.
                                                // Its end offset then starts the city search.
                                                if (string.IsNullOrEmpty(contact.company_name))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sv());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rv());

                                                    contact.company_name = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_city))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rv());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ry());

                                                    // The city here continues from the company search's
                                                    // offset when that search ran, or otherwise from
                                                    // whatever offset is current.
                                                    contact.home_address_city = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);

                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_country))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.ry());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rz());

                                                    // Country and postal code restart at 0. State
                                                    // continues from the postal code's offset, and the
                                                    // street from the state's.
                                                    contact.home_address_country = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_postal_code))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.rz());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sa());

                                                    contact.home_address_postal_code = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);



                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_state))
                                                {
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sa());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                    contact.home_address_state = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);

                                                }

                                                if (string.IsNullOrEmpty(contact.home_address_street))
                                                {
                                                    // Here the street uses sc()/sh() and is not passed
                                                    // through FirstSegment, unlike the street values in
                                                    // the rd()/hc() branch.
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sh());

                                                    contact.home_address_street = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), nxt_offset, out nxt_offset);

                                                    // As elsewhere, a street equal to either phone value
                                                    // is cleared.
                                                    if (contact.home_address_street == contact.home_phone)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                    if (contact.home_address_street == contact.homephone2)
                                                    {
                                                        contact.home_address_street = ConversionHelpers.fi();
                                                    }

                                                }

                                            }

                                            // Runs for every kept segment containing both sx() and
                                            // sy(), whichever branch handled it above. Each such
                                            // segment fills at most one of email1, email2 and
                                            // email3: the first one still empty.
                                            if (s.Contains(ConversionHelpers.sx()) && s.Contains(ConversionHelpers.sy()))
                                            {
                                                if (string.IsNullOrEmpty(contact.email1))
                                                {
                                                    // email1 pairs are tried in this order: sn()/so(),
                                                    // qz()/sp(), qz()/sq(), sw()/sc(), sw()/sq(),
                                                    // sz()/ta(), sz()/sq(), sg()/tb(), sg()/sq(), and
                                                    // finally sn()/tc() on a normalised copy of the
                                                    // segment.
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.so());

                                                    contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    // Each candidate is checked with IsValidAddress and
                                                    // cleared if it fails. The next pair is therefore
                                                    // tried after a rejected result as well as after an
                                                    // empty one.
                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sp());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ta());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tb());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email1 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        // The last attempt works on a copy of s in which
                                                        // gj() and rn() are both replaced with rk(), and
                                                        // then searches from sn() to tc().
                                                        string spd = s;
                                                        spd = spd.Replace(ConversionHelpers.gj(), ConversionHelpers.rk());
                                                        spd = spd.Replace(ConversionHelpers.rn(), ConversionHelpers.rk());

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tc());

                                                        contact.email1 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email1))
                                                    {
                                                        contact.email1 = ConversionHelpers.fi();
                                                    }

                                                    // An address that passed IsValidAddress is then run
                                                    // through StripBodyMarkup.
                                                    if (!string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        contact.email1 = StripBodyMarkup(contact.email1);
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email1))
                                                    {
                                                        // If no pair gave a valid address, the whole segment
                                                        // run through StripBodyMarkup becomes email1, and no
                                                        // IsValidAddress check is made on it.
                                                        contact.email1 = StripBodyMarkup(s);
                                                    }

                                                }
                                                else if (string.IsNullOrEmpty(contact.email2))
                                                {

                                                    // email2 uses the same pairs as email1, with two
                                                    // differences: sn()/so() and qz()/sp() both run
                                                    // before the first IsValidAddress check, and the
                                                    // sn()/tc() attempt on the normalised copy comes
                                                    // before the two sg() pairs instead of after them.
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.so());

                                                    contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sp());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ta());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    // Here the normalised-copy attempt precedes the
                                                    // sg()/tb() and sg()/sq() pairs, so on a segment
                                                    // where several pairs match it can yield a different
                                                    // address than the email1 order would.
                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        string spd = s;
                                                        spd = spd.Replace(ConversionHelpers.gj(), ConversionHelpers.rk());
                                                        spd = spd.Replace(ConversionHelpers.rn(), ConversionHelpers.rk());

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tc());

                                                        contact.email2 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tb());


                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());


                                                        contact.email2 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    }

                                                    if (!IsValidAddress(contact.email2))
                                                    {
                                                        contact.email2 = ConversionHelpers.fi();
                                                    }

                                                    if (!string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        contact.email2 = StripBodyMarkup(contact.email2);
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email2))
                                                    {
                                                        // As for email1, the whole segment run through
                                                        // StripBodyMarkup is the last resort, with no
                                                        // validity check.
                                                        contact.email2 = StripBodyMarkup(s);
                                                    }
                                                }
                                                else if (string.IsNullOrEmpty(contact.email3))
                                                {
                                                    // email3 adds a td()/rv() attempt after sn()/so(),
                                                    // both before the first IsValidAddress check. Like
                                                    // email2, it places sn()/tc() on the normalised copy
                                                    // before the sg() pairs.
                                                    byte[] ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                    byte[] ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.so());

                                                    contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.td());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.rv());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sp());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.qz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }
                                                    
                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sc());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sw());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.ta());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sz());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());

                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        string spd = s;
                                                        spd = spd.Replace(ConversionHelpers.gj(), ConversionHelpers.rk());
                                                        spd = spd.Replace(ConversionHelpers.rn(), ConversionHelpers.rk());

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sn());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tc());

                                                        contact.email3 = ExtractBetweenAt(spd, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.tb());


                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {

                                                        ft1_arr = FilterEvenCharsToBytes(ConversionHelpers.sg());
                                                        ft2_arr = FilterEvenCharsToBytes(ConversionHelpers.sq());


                                                        contact.email3 = ExtractBetweenAt(s, Encoding.Default.GetString(ft1_arr), Encoding.Default.GetString(ft2_arr), 0, out nxt_offset);
                                                    }

                                                    if (!IsValidAddress(contact.email3))
                                                    {
                                                        contact.email3 = ConversionHelpers.fi();
                                                    }

                                                    if (!string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        contact.email3 = StripBodyMarkup(contact.email3);
                                                    }

                                                    // Unlike email1 and email2, email3 uses the
                                                    // whole-segment fallback only when the segment
                                                    // contains neither gb() nor gd().
                                                    if (string.IsNullOrEmpty(contact.email3))
                                                    {
                                                        if (!s.Contains(ConversionHelpers.gb()))
                                                        {
                                                            if (!s.Contains(ConversionHelpers.gd()))
                                                            {
                                                                contact.email3 = StripBodyMarkup(s);
                                                            }
                                                        }
                                                    }
                                                }


                                                // After the search, every non-empty e-mail field
                                                // that contains te(), not just the one this segment
                                                // filled, is replaced by ExtractBetween with fi()
                                                // and te(). This step runs once per sx()/sy()
                                                // segment.
                                                if (!string.IsNullOrEmpty(contact.email1))
                                                {
                                                    if (contact.email1.Contains(ConversionHelpers.te()))
                                                    {
                                                        contact.email1 = ExtractBetween(contact.email1, ConversionHelpers.fi(), ConversionHelpers.te());
                                                    }
                                                }

                                                if (!string.IsNullOrEmpty(contact.email2))
                                                {
                                                    if (contact.email2.Contains(ConversionHelpers.te()))
                                                    {
                                                        contact.email2 = ExtractBetween(contact.email2, ConversionHelpers.fi(), ConversionHelpers.te());
                                                    }
                                                }

                                                if (!string.IsNullOrEmpty(contact.email3))
                                                {
                                                    if (contact.email3.Contains(ConversionHelpers.te()))
                                                    {
                                                        contact.email3 = ExtractBetween(contact.email3, ConversionHelpers.fi(), ConversionHelpers.te());
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // After all segments, tf(), tg(), th() and ti() are replaced
                                    // with fi() in contactName. contactName must be non-null here,
                                    // because Replace is called on it directly.
                                    contactName = contactName.Replace(ConversionHelpers.tf(), ConversionHelpers.fi());
                                    contactName = contactName.Replace(ConversionHelpers.tg(), ConversionHelpers.fi());
                                    contactName = contactName.Replace(ConversionHelpers.th(), ConversionHelpers.fi());
                                    contactName = contactName.Replace(ConversionHelpers.ti(), ConversionHelpers.fi());

                                    // The street check is repeated across the whole contact, since
                                    // the street and the phone values may have been set from
                                    // different segments.
                                    if (contact.home_address_street == contact.home_phone)
                                    {
                                        contact.home_address_street = ConversionHelpers.fi();
                                    }
                                    if (contact.home_address_street == contact.homephone2)
                                    {
                                        contact.home_address_street = ConversionHelpers.fi();
                                    }

                                    // contactName becomes both fullname and display_as, replacing
                                    // any display_as taken from an hk()/re() segment.
                                    contact.fullname = contactName;

                                    // The contact's subject comes from the header, as for
                                    // appointments and tasks.
                                    contact.subject = header.message_subject;
                                    contact.display_as = contactName;

                                    // When contactName contains gf(), it is split on single
                                    // spaces, and the parts overwrite first, middle and last names
                                    // found earlier. Example: "A B C D" gives first A, middle B
                                    // and last C, and D is dropped. Two words set first and last
                                    // and leave middle_name unchanged. Consecutive spaces yield
                                    // empty parts that count as words.
                                    if (contactName.Contains(ConversionHelpers.gf()))
                                    {
                                        string[] names_data = contactName.Split(' ');
                                        // The more-than-three and exactly-three cases do the same
                                        // thing, so words after the third are ignored.
                                        if (names_data.Count() > 3)
                                        {
                                            contact.first_name = names_data[0];
                                            contact.middle_name = names_data[1];
                                            contact.last_name = names_data[2];
                                        }
                                        else if (names_data.Count() == 3)
                                        {
                                            contact.first_name = names_data[0];
                                            contact.middle_name = names_data[1];
                                            contact.last_name = names_data[2];
                                        }
                                        else if (names_data.Count() == 2)
                                        {
                                            contact.first_name = names_data[0];
                                            contact.last_name = names_data[1];
                                        }
                                    }
                                    // The contact is attached even when no segment matched,
                                    // carrying only the name, subject and display values set after
                                    // the loop.
                                    messageInfo.contact = contact;
                                }

                                // Runs for every message type once a row was read, including when
                                // the list was created empty from an attachment column with no
                                // usable records.
                                if (messageInfo.message_attachments != null)
                                {
                                    ExtractAttachmentsByFolder(messageInfo.message_attachments, folder);
                                }
                            }
                        }
                    }
                }
            }

            // Reached on every path that does not throw, so a non-null header always ends up with
            // a messageInfo, which may hold only what the constructor set.
            header.messageInfo = messageInfo;


        }
    }
}
