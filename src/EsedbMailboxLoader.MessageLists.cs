/*
 * Reads folder and message records from an ESE database through ManagedEsent, turns them into
 * folder, mailbox and message-header objects, and builds a WinForms folder tree from them.
 * LoadFolderTree reads the FOLDERS table once into the MailboxFolders cache and derives each
 * folder's table_name. It then rebuilds Mailboxes through ClearMailboxes and AddMailbox, and adds
 * one tree node per mailbox, touching FolderTree on its own thread through Invoke.
 * ListFolderMessages and ListMailboxMessages use that table_name to open a folder's message table,
 * one for the 2013 column set and one for the 2010 column set. Each skips excluded message classes
 * and rows of other folders, and fills MailBoxMessageHeader objects. ListFolderMessages rebuilds a
 * missing subject or recipient list from raw text with ExtractHeaderText and ExtractAddresses.
 * RunExternalTool sets PageSize and SourcePath from an external tool's output, and SourcePath
 * chooses how ListMailboxMessages names its table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Isam.Esent.Interop;
using vsplclsapi;


namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Merges the addresses already in the HEADER_EX header with those dug out of
        /// recipientText, writes the joined list back into MessageHeaders, and returns it. When any
        /// collected entry contains both LESS_THAN_SEPARATOR and GREATER_THAN_SEPARATOR, only those
        /// bracketed entries make up the result. Otherwise every entry is joined. Parsing stops at
        /// the first exception but keeps what it has gathered, so a broken recipient string still
        /// returns the existing header's addresses.
        /// </summary>
        private string ExtractAddresses(string recipientText, List<MimeHeader> MessageHeaders)
        {
            // Accumulator for the returned list. It keeps its starting value when Emails ends up
            // with no entries.
            string ToemailSpecial = Props.NO_STRING;
            string existingTo = GetHeaderValue(MessageHeaders, Props.HEADER_EX);
            // Records whether HEADER_EX was absent. This chooses later between appending a new
            // header and overwriting an existing one.
            bool addNewHeader = false;
            if (string.IsNullOrEmpty(existingTo))
            {
                addNewHeader = true;
            }
            // Seeded with the existing header's entries, so addresses from recipientText are added
            // to them and do not replace them.
            List<string> Emails = new List<string>();
            // Empty entries are dropped, so a missing header adds no stray separator to the
            // joined list.
            foreach (string address in existingTo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Emails.Add(address);
            }
            // An exception anywhere in the parsing below is swallowed. Emails keeps what was added
            // before it, and the write-back in the second try block still runs.
            try
            {
               
                if (!string.IsNullOrEmpty(recipientText))
                {
                    // First cut: segments split on EMAIL_ADDRESS_SEPARATOR and HEADER_EFF.
                    // StringSplitOptions.None keeps empty segments, which the IsNullOrEmpty checks
                    // below then discard.
                    foreach (string tosplit in recipientText.Split(new string[] { Props.EMAIL_ADDRESS_SEPARATOR, Props.HEADER_EFF }, StringSplitOptions.None))
                    {
                        // Any segment containing EMAIL_SKIP_MARKER is dropped whole. Only segments
                        // holding AT_SYM are searched for addresses.
                        if (!tosplit.Contains(Props.EMAIL_SKIP_MARKER))
                        {
                            if (!string.IsNullOrEmpty(tosplit) && tosplit.Contains(Props.AT_SYM))
                            {
                                // Second cut: each segment is split on four more separators. Any
                                // piece holding EMAIL_PART_SKIP_MARKER is ignored.
                                foreach (string individual_email_extract in tosplit.Split(new string[] { Props.EMAIL_SPLIT_SEPARATOR, Props.AMP_SEPARATOR, Props.URL_SEPARATOR, Props.STRING_SEMICOLON }, StringSplitOptions.None))
                                {
                                    if (!string.IsNullOrEmpty(individual_email_extract) && !individual_email_extract.Contains(Props.EMAIL_PART_SKIP_MARKER))
                                    {
                                        // Three ways to pull an address from a piece. A piece with
                                        // both angle separators makes the whole segment be re-read
                                        // line by line. A piece with STRING_AT is cut between
                                        // markers. Any other piece gets the HTTP_LINK fallback.
                                        if ((individual_email_extract.Contains(Props.LESS_THAN_SEPARATOR)) &&
                                            (individual_email_extract.Contains(Props.GREATER_THAN_SEPARATOR)))
                                        {
                                            // Works on tosplit, the whole segment, not on the
                                            // piece. Each bracketed piece in one segment re-reads
                                            // the same lines, so the same text reaches AddDistinct
                                            // more than once. EMAIL_NEW_LINE and EMAIL_TABS are
                                            // replaced with TD_STRING_NEW_LINE and TD_STRING_TAB
                                            // before the split on BACK_SLASH_NEW_LINE and
                                            // BACK_SLASH_R.
                                            foreach (string individualEmailITem in tosplit.Replace(Props.EMAIL_NEW_LINE,
                                                Props.TD_STRING_NEW_LINE).Replace(Props.EMAIL_TABS,
                                                Props.TD_STRING_TAB).Split(new string[] { Props.BACK_SLASH_NEW_LINE, Props.BACK_SLASH_R }, StringSplitOptions.None))
                                            {
                                                if (!string.IsNullOrEmpty(individualEmailITem))
                                                {
                                                    if ((individualEmailITem.Contains(Props.LESS_THAN_SEPARATOR)) &&
                                                        (individualEmailITem.Contains(Props.GREATER_THAN_SEPARATOR)))
                                                    {
                                                        // A line with both angle separators is kept as a
                                                        // whole address after StripBodyMarkup, with every
                                                        // STRING_QUOTE replaced by V_STRING_EMPTY.
                                                        string email_extracted = StripBodyMarkup(individualEmailITem);
                                                        email_extracted =
                                                            email_extracted.Replace(Props.STRING_QUOTE,
                                                                Props.V_STRING_EMPTY);
                                                        // AddDistinct returns the list that is kept, so its
                                                        // result is assigned back to Emails each time.
                                                        Emails = AddDistinct(email_extracted, Emails);
                                                    }
                                                    else if (
                                                        !individualEmailITem.Contains('\uFFFD') &&
                                                        !individualEmailITem.Contains(':'))
                                                    {
                                                        // Lines without angle separators are used only when
                                                        // they hold no U+FFFD replacement character and no
                                                        // colon. Two cuts are tried, one ending at
                                                        // TAB_URL_SEPARATOR and one at TAB_STRING_TAB. Both
                                                        // can be added when both succeed.
                                                        string strmailbox = ExtractBetween(individualEmailITem, Props.V_STRING_EMPTY,
                                                            Props.TAB_URL_SEPARATOR);
                                                        // Results of one or two characters are treated as
                                                        // fragments and dropped. A three-character result
                                                        // such as "a@b" is kept.
                                                        if (!string.IsNullOrEmpty(strmailbox) && strmailbox.Length > 2)
                                                        {
                                                            Emails = AddDistinct(strmailbox, Emails);
                                                        }
                                                        strmailbox = ExtractBetween(individualEmailITem, Props.V_STRING_EMPTY,
                                                            Props.TAB_STRING_TAB);
                                                        if (!string.IsNullOrEmpty(strmailbox) && strmailbox.Length > 2)
                                                        {
                                                            Emails = AddDistinct(strmailbox, Emails);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (individual_email_extract.Contains(Props.STRING_AT))
                                        {
                                            // Piece with STRING_AT but no angle separators: the
                                            // text between BACK_SLASH_N and TAB_URL_SEPARATOR is
                                            // tried first. The text from STRING_AT onward is the
                                            // fallback.
                                            string email_extracted = ExtractBetween(individual_email_extract, Props.BACK_SLASH_N,
                                                Props.TAB_URL_SEPARATOR);
                                            if (string.IsNullOrEmpty(email_extracted))
                                            {
                                                email_extracted = ExtractBetween(individual_email_extract, Props.STRING_AT,
                                                    Props.V_STRING_EMPTY);
                                            }
                                            if (!string.IsNullOrEmpty(email_extracted))
                                            {
                                                Emails = AddDistinct(email_extracted, Emails);
                                            }
                                        }
                                        else
                                        {
                                            // Piece with neither angle separators nor STRING_AT:
                                            // it uses the same first cut, then the text between
                                            // HTTP_LINK and TAB_URL_SEPARATOR.
                                            string email_extracted = ExtractBetween(individual_email_extract, Props.BACK_SLASH_N,
                                                Props.TAB_URL_SEPARATOR);
                                            if (string.IsNullOrEmpty(email_extracted))
                                            {
                                                email_extracted = ExtractBetween(individual_email_extract, Props.HTTP_LINK,
                                                    Props.TAB_URL_SEPARATOR);
                                            }
                                            if (!string.IsNullOrEmpty(email_extracted))
                                            {
                                                Emails = AddDistinct(email_extracted, Emails);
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
            // Separate guard for building the result and writing the header. A failure here still
            // returns whatever ToemailSpecial holds at that point.
            try
            {
                if (Emails != null && Emails.Count > 0)
                {
                    // Bracketed entries are appended in list order, each followed by COMMA_STR.
                    // For ["Ann <a@x>", "b@y", "Cy <c@z>"], only the first and third entries are
                    // collected.
                    foreach (string email_item in Emails)
                    {
                        if (email_item.Contains(Props.LESS_THAN_SEPARATOR) &&
                            email_item.Contains(Props.GREATER_THAN_SEPARATOR))
                        {
                            ToemailSpecial = ToemailSpecial + email_item + Props.COMMA_STR;
                        }
                    }
                    if (string.IsNullOrEmpty(ToemailSpecial))
                    {
                        // No bracketed entry was found, so every entry is joined with COMMA_STR.
                        // For ["b@y", "d@w"] the result is "b@y" + COMMA_STR + "d@w".
                        ToemailSpecial = string.Join(Props.COMMA_STR, Emails.ToArray());
                    }
                    else
                    {
                        // Drops the last character, which cuts the separator appended after the
                        // final bracketed entry.
                        ToemailSpecial = ToemailSpecial.Substring(0, ToemailSpecial.Length - 1);
                    }
                    if (addNewHeader)
                    {
                        // The header was absent at the start, so a new HEADER_EX header carries
                        // the joined list.
                        var v = new MimeHeader();
                        v.propertyName = Props.HEADER_EX;
                        v.propertyValue = ToemailSpecial;
                        MessageHeaders.Add(v);
                    }
                    else
                    {
                        // Otherwise the value goes into the first header whose trimmed,
                        // lower-cased name equals HEADER_FROM_2LC. When no header matches,
                        // MessageHeaders is left unchanged.
                        foreach (MimeHeader MsgHeader in MessageHeaders)
                        {
                            if (MsgHeader.propertyName.ToLower().Trim() == Props.HEADER_FROM_2LC)
                            {
                                MsgHeader.propertyValue = ToemailSpecial;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return ToemailSpecial;
        }

        /// <summary>
        /// Searches text for a subject and stores the first one found as a new HEADER_SUBJECT
        /// header in MessageHeaders. It returns that subject, or the initial value when nothing was
        /// found or an exception was swallowed. Once strSubject is non-empty, the remaining lines
        /// are skipped.
        /// </summary>
        private string ExtractHeaderText(string text, List<MimeHeader> MessageHeaders)
        {
            string strSubject = Props.NO_STRING;
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // NUL-based line breaks are normalized before the split, so the BACK_SLASH_RN
                    // split sees them. Every STRING_SEMICOLON is replaced with NO_STRING first.
                    text = NormalizeNulNewlines(text);
                    text = text.Replace(Props.STRING_SEMICOLON, Props.NO_STRING);
                    // Lines are split on BACK_SLASH_RN with empty lines dropped. Each line is
                    // looked at only while no subject has been found.
                    foreach (string str in text.Split(new string[] { Props.BACK_SLASH_RN }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (string.IsNullOrEmpty(strSubject))
                        {
                            // A line without EMAIL_SKIP_MARKER is split into parts. Only a part
                            // holding both TAB_STRING_TAB and BACK_SLASH_N is a candidate.
                            if (!str.Contains(Props.EMAIL_SKIP_MARKER))
                            {
                                foreach (string individual in str.Split(new string[] { Props.BACK_SLASH_N_OPTIONAL }, StringSplitOptions.None))
                                {
                                    if (!string.IsNullOrEmpty(individual) && individual.Contains(Props.TAB_STRING_TAB) && individual.Contains(Props.BACK_SLASH_N))
                                    {
                                        // The end markers are tried in a fixed order after
                                        // BACK_SLASH_N: TAB_STRING_NEW_LINE, BACK_SLASH_NDOT, then
                                        // TAB_STRING_TAB. The first non-empty result wins.
                                        strSubject = ExtractBetween(individual, Props.BACK_SLASH_N, Props.TAB_STRING_NEW_LINE);
                                        if (string.IsNullOrEmpty(strSubject))
                                        {
                                            strSubject = ExtractBetween(individual, Props.BACK_SLASH_N, Props.BACK_SLASH_NDOT);
                                        }
                                        if (string.IsNullOrEmpty(strSubject))
                                        {
                                            strSubject = ExtractBetween(individual, Props.BACK_SLASH_N, Props.TAB_STRING_TAB);

                                        }

                                        if (string.IsNullOrEmpty(strSubject))
                                        {
                                            // Last resort for a candidate part: the text between
                                            // EM_HTML_HEADER and CONTENT_TYPE_HEADER on the whole
                                            // line, not on the part.
                                            strSubject = ExtractBetween(str, Props.EM_HTML_HEADER, Props.CONTENT_TYPE_HEADER);
                                        }
                                        // Keeps cutting at BACK_SLASH_N for as long as the value
                                        // still contains it, so no BACK_SLASH_N is left in the
                                        // stored subject.
                                        while (strSubject.Contains(Props.BACK_SLASH_N))
                                        {
                                            strSubject = ExtractBetween(strSubject, Props.BACK_SLASH_N, Props.V_STRING_EMPTY);
                                        }
                                        strSubject = strSubject.Replace(Props.R_STRING_NEW_LINE, Props.V_STRING_EMPTY);
                                        // An empty result leaves strSubject empty and the next
                                        // part is tried. A non-empty one is stored and ends this
                                        // line's part loop.
                                        if (!string.IsNullOrEmpty(strSubject))
                                        {
                                            var mimeHeader = new MimeHeader();
                                            mimeHeader.propertyName = Props.HEADER_SUBJECT;
                                            mimeHeader.propertyValue = strSubject;
                                            MessageHeaders.Add(mimeHeader);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Lines containing EMAIL_SKIP_MARKER are searched only with the
                                // EM_HTML_HEADER to CONTENT_TYPE_HEADER cut.
                                strSubject = ExtractBetween(str, Props.EM_HTML_HEADER, Props.CONTENT_TYPE_HEADER);
                                if (!string.IsNullOrEmpty(strSubject))
                                {
                                    var mimeHeader = new MimeHeader();
                                    mimeHeader.propertyName = Props.HEADER_SUBJECT;
                                    mimeHeader.propertyValue = strSubject;
                                    MessageHeaders.Add(mimeHeader);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return strSubject;
        }


        /// <summary>
        /// Lists the messages of one folder from the 2013-style message table, whose name is
        /// S_MESSAGES plus the folder's table_name. Rows whose folder id differs are dropped, and
        /// so are rows whose message class is in the exclusion list. A missing From or subject is
        /// rebuilt from raw row text before each MailBoxMessageHeader is filled. A null folder,
        /// table, column list or row set gives an empty list.
        /// </summary>
        public List<MailBoxMessageHeader> ListFolderMessages(MailboxFolder folder)
        {
            List<MailBoxMessageHeader> MessageHeaderList = new List<MailBoxMessageHeader>();
            if (folder != null)
            {
                // table_name is the "first_second" form that LoadFolderTree derives from the
                // folder id, so folders must be loaded before their messages.
                string strTable = Props.S_MESSAGES + folder.table_name;
                Esedb_table_info tableInfo = GetTableInfo(strTable, Props.NO_STRING);
                if (tableInfo != null)
                {
                    // HEADER_2013_COLUMN is a comma-separated list of column names. Only those
                    // columns are read.
                    List<ColumnInfo> columns = GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.HEADER_2013_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        // The folder id goes to the reader with the DAMAGED filter. Each row's
                        // folder id is still compared below, and non-matching rows are skipped.
                        List<Esedb_Data_Rows> data = ReadTableRows2(tableInfo.Table_Name, columns, true, Props.DAMAGED, folder.folder_id);
                        if (data != null)
                        {
                            foreach (Esedb_Data_Rows esedb_Data_Rows in data)
                            {
                                MailBoxMessageHeader MessageHeaderInfo = new MailBoxMessageHeader();
                                // One Hashtable per requested column. GetRowValue finds a value in
                                // this list by column name.
                                List<Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    string rowMessage_folder_id = GetRowValue(Props.ROW_MESSAGE_FOLDER_ID, rows);
                                    if (folder.folder_id == rowMessage_folder_id)
                                    {
                                        string rowMessage_type = GetRowValue(Props.ROW_MESSAGE_CLASS, rows);
                                        // Exact matches against the listed classes exclude a row.
                                        // The last two checks use Contains, so any class
                                        // containing those texts is also excluded.
                                        if (!(
                                            rowMessage_type == Props.MSG_NOTE ||
                                            rowMessage_type == Props.MSG_NOTE_REMOTE_NOTE ||
                                            rowMessage_type == Props.MSG_NOTE_REMOTE_POST ||
                                            rowMessage_type == Props.MSG_NOTE_REPORT ||
                                            rowMessage_type == Props.MSG_NOTE_SMIME ||
                                            rowMessage_type == Props.MSG_REPORT ||
                                            rowMessage_type == Props.MSG_REPORT_AUTO_FORWARD ||
                                            rowMessage_type == Props.MSG_REPORT_AUTO_FORWARD_SMIME ||
                                            rowMessage_type == Props.MSG_REPORT_AUTO_REPLY ||
                                            rowMessage_type == Props.MSG_REPORT_AUTO_REPLY_SMIME ||
                                            rowMessage_type == Props.MSG_REPORT_DELIVERY ||
                                            rowMessage_type == Props.MSG_REPORT_DELIVERY_SMIME ||
                                            rowMessage_type == Props.MSG_REPORT_ENCRYPTION ||
                                            rowMessage_type == Props.MSG_REPORT_SMIME ||
                                            rowMessage_type == Props.MSG_SCHEDULE_MR ||
                                            rowMessage_type == Props.MSG_SMIME ||
                                            rowMessage_type == Props.MSG_SMIME_SIGNED ||
                                            rowMessage_type == Props.MSG_STUB ||
                                            rowMessage_type == Props.MSG_STUB_64KB ||
                                            rowMessage_type == Props.MSG_STUBP256NOATTACH ||
                                            rowMessage_type == Props.MSG_VOICENOTIFICATION ||
                                            rowMessage_type == Props.MSG_CLASS_OTHER_A ||
                                            rowMessage_type == Props.MSG_CLASS_OTHER_B ||
                                            rowMessage_type.Contains(Props.MSG_VOICENOTIFICATION_RULES_UN) ||
                                            rowMessage_type.Contains(Props.MSG_NOTE_RULES_V)
                                            ))
                                        {
                                            string rowMessage_header_id = GetRowValue(Props.ROW_MESSAGE_ENTRYID, rows);
                                            string rowMessage_hasattachment = GetRowValue(Props.ROW_MESSAGE_ATTACHMENT, rows);
                                            string rowMessage_from = GetRowValue(Props.ROW_MESSAGE_SENDER_EMAIL_ADDRESS, rows);
                                            string rowTransport_Headers = GetRowValue(Props.ROW_MESSAGE_TRANSPORT_HEADERS, rows);
                                            string rowMessage_to = GetRowValue(Props.ROW_MESSAGE_TO, rows);
                                            // The recipient, sender and content columns are hex
                                            // text and are decoded to UTF-8 before any parsing.
                                            rowMessage_to = HexToUtf8(rowMessage_to);
                                            rowMessage_from = HexToUtf8(rowMessage_from);
                                            string strSenderName = Props.NO_STRING;
                                            string strMessageSubject = Props.NO_STRING;
                                            string strMessageTo = Props.NO_STRING;
                                            string strMessageCc = Props.NO_STRING;
                                            string strMessageBcc = Props.NO_STRING;
                                            string strMessageContent = GetRowValue(Props.ROW_MESSAGE_CONTENT_HW, rows);
                                            strMessageContent = HexToUtf8(strMessageContent);
                                            // Headers parsed from the decoded content, with the
                                            // message class passed along. message_cc and
                                            // message_bcc take the HEADER_CONTENT_TYPE and
                                            // HEADER_CREATED_DATE values from this list.
                                            List<MimeHeader> MimeHeaderInfo = ParseMimeHeaders(strMessageContent, rowMessage_type);
                                            strSenderName = GetHeaderValue(MimeHeaderInfo, Props.HEADER_FROM);
                                            strMessageSubject = GetHeaderValue(MimeHeaderInfo, Props.HEADER_SUBJECT);
                                            strMessageTo = GetHeaderValue(MimeHeaderInfo, Props.HEADER_EX);
                                            strMessageCc = GetHeaderValue(MimeHeaderInfo, Props.HEADER_CONTENT_TYPE);
                                            strMessageBcc = GetHeaderValue(MimeHeaderInfo, Props.HEADER_CREATED_DATE);
                                            if (string.IsNullOrEmpty(strSenderName))
                                            {
                                                // No From header in the content, so AddSenderHeaders
                                                // builds one from the decoded sender column before
                                                // the value is read again.
                                                AddSenderHeaders(rowMessage_from, MimeHeaderInfo);
                                                strSenderName = GetHeaderValue(MimeHeaderInfo, Props.HEADER_FROM);
                                            }
                                            if (string.IsNullOrEmpty(strMessageSubject))
                                            { 
                                                // The subject is rebuilt from the decoded sender
                                                // column, not from the content. A result equal to
                                                // the sender name is cleared, so the sender is not
                                                // shown as the subject.
                                                ExtractHeaderText(rowMessage_from, MimeHeaderInfo);
                                                strMessageSubject = GetHeaderValue(MimeHeaderInfo, Props.HEADER_SUBJECT);
                                                if (strMessageSubject == strSenderName)
                                                {
                                                    strMessageSubject = Props.NO_STRING;
                                                }
                                            }
                                            // The test is case-insensitive because of ToLower, but
                                            // the replacements are case-sensitive. They run in
                                            // this order: AMP_RE_SPACE becomes NEW_LINE, then
                                            // AMP_RE_COLON, then AMP_RE are removed. When AMP_RE
                                            // occurs inside the longer forms, removing it first
                                            // would stop them from matching.
                                            if (strMessageSubject.ToLower().Contains(Props.AMP_RE_COLON_LC))
                                            {
                                                strMessageSubject = strMessageSubject.Replace(Props.AMP_RE_SPACE, Props.NEW_LINE);
                                                strMessageSubject = strMessageSubject.Replace(Props.AMP_RE_COLON, Props.NO_STRING);
                                                strMessageSubject = strMessageSubject.Replace(Props.AMP_RE, Props.NO_STRING);
                                            }

                                            // The row's recipient text is merged into HEADER_EX.
                                            // If that yields nothing while the row had recipient
                                            // text, the header value is read directly.
                                            strMessageTo = ExtractAddresses(rowMessage_to, MimeHeaderInfo);
                                            if (string.IsNullOrEmpty(strMessageTo) && !string.IsNullOrEmpty(rowMessage_to))
                                            {
                                                strMessageTo = GetHeaderValue(MimeHeaderInfo, Props.HEADER_EX);
                                            }
                                            if (!string.IsNullOrEmpty(rowTransport_Headers))
                                            {
                                                // Transport headers, when present, are put in front
                                                // of the subject text.
                                                strMessageSubject = rowTransport_Headers + strMessageSubject;
                                            }

                                            // Sent date order: the local sent time, then the GMT
                                            // sent time, then the local sent time once more, each
                                            // formatted with MESSAGE_DATE_FORMAT. An empty
                                            // formatted result moves on to the next source.
                                            string strSentDate = GetRowValue(Props.ROW_MESSAGE_SENT_TIMELOCAL, rows);
                                            if (!string.IsNullOrEmpty(strSentDate))
                                            {
                                                strSentDate = FormatFileTime(strSentDate, Props.MESSAGE_DATE_FORMAT);
                                            }
                                            if (string.IsNullOrEmpty(strSentDate))
                                            {
                                                strSentDate = GetRowValue(Props.ROW_MESSAGE_SENT_TIMEGMT, rows);
                                                if (!string.IsNullOrEmpty(strSentDate))
                                                {
                                                    strSentDate = FormatFileTime(strSentDate, Props.MESSAGE_DATE_FORMAT);
                                                }
                                            }
                                            if (string.IsNullOrEmpty(strSentDate))
                                            {
                                                strSentDate = GetRowValue(Props.ROW_MESSAGE_SENT_TIMELOCAL, rows);
                                                if (!string.IsNullOrEmpty(strSentDate))
                                                {
                                                    strSentDate = FormatFileTime(strSentDate, Props.MESSAGE_DATE_FORMAT);
                                                }
                                            }
                                            // The creation time is formatted separately and never
                                            // replaces the sent date.
                                            string strCreatedDate = GetRowValue(Props.ROW_MESSAGE_CREATION_TIME, rows);
                                            if (!string.IsNullOrEmpty(strCreatedDate))
                                            {
                                                strCreatedDate = FormatFileTime(strCreatedDate, Props.MESSAGE_DATE_FORMAT);
                                            }



                                            MessageHeaderInfo.message_folder_id = rowMessage_folder_id;
                                            MessageHeaderInfo.message_header_id = rowMessage_header_id;
                                            MessageHeaderInfo.message_type = rowMessage_type;
                                            MessageHeaderInfo.message_from = strSenderName;
                                            MessageHeaderInfo.message_hasattachment = rowMessage_hasattachment;
                                            MessageHeaderInfo.message_subject = strMessageSubject;
                                            MessageHeaderInfo.message_date = strSentDate;
                                            // The whole parsed header list is kept with the
                                            // message, including any headers added above.
                                            MessageHeaderInfo.Header2013Info = MimeHeaderInfo;
                                            MessageHeaderInfo.message_cc = strMessageCc;
                                            MessageHeaderInfo.message_bcc = strMessageBcc;
                                            MessageHeaderInfo.message_to = strMessageTo;
                                            MessageHeaderInfo.message_createddate = strCreatedDate;
                                            MessageHeaderList.Add(MessageHeaderInfo);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return MessageHeaderList;
        }

        /// <summary>
        /// Lists the messages of one folder from the 2010-style header table. Every row of the
        /// table is read without a reader-side filter. Rows of other folders and rows whose class
        /// is in the exclusion list are dropped only after all fields are worked out. Sender, date
        /// and subject each come from the first non-empty of several columns.
        /// </summary>
        public List<MailBoxMessageHeader> ListMailboxMessages(MailboxFolder folder, vsplclsapi.Mailbox mailbox)
        {
            List<MailBoxMessageHeader> MessageHeaderList = new List<MailBoxMessageHeader>();
            if (folder != null)
            {
                string strTable = Props.NO_STRING;
                Esedb_table_info tableInfo = null;
                // For S_2010_VERSION, the folder's table_name is part of the table name. Otherwise
                // the base table name is used and table_name goes to GetTableInfo as a separate
                // argument.
                if (SourcePath == Props.S_2010_VERSION)
                {
                    strTable = Props.MESSAGE_HEADER_TABLE + folder.table_name;
                    tableInfo = GetTableInfo(strTable, Props.NO_STRING);
                }
                else
                {
                    strTable = Props.MESSAGE_HEADER_TABLE;  
                    tableInfo = GetTableInfo(strTable, folder.table_name);
                }
                if (tableInfo != null)
                {
                    // The column set comes from the comma-separated HEADER_2010_COLUMN list.
                    List<ColumnInfo> columns = GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.HEADER_2010_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        // No filter arguments, so rows from all folders in the table come back and
                        // are checked at the end of the loop.
                        List<Esedb_Data_Rows> data = ReadTableRows2(tableInfo.Table_Name, columns, false, Props.NO_STRING, Props.NO_STRING);
                        if (data != null)
                        {
                            foreach (Esedb_Data_Rows esedb_Data_Rows in data)
                            {
                                MailBoxMessageHeader MessageHeaderInfo = new MailBoxMessageHeader();
                                List<Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    // The folder id read here is compared with folder.folder_id
                                    // before a header is added.
                                    string strMessage_folder_id = GetRowValue(Props.HEADER_EFBB, rows);
                                    string strMessage_header_id = GetRowValue(Props.MESSAGE_ENTRY_ID, rows);
                                    string strMessage_type = GetRowValue(Props.MESSAGE_CLASS_STR, rows);
                                    string strMessage_from = GetRowValue(Props.SENDER_EMAIL_ADDRESS, rows);
                                    string strMessage_hasattachment = GetRowValue(Props.MESSAGE_ATTACHMENTS, rows);
                                    string strSenderName = GetRowValue(Props.MESSAGE_SENDER, rows);
                                    // An empty sender address falls back to
                                    // MESSAGE_SENDER_ADDRESS, which is hex text decoded with
                                    // DecodeHexSubject. The first column's value is used as read.
                                    if (string.IsNullOrEmpty(strMessage_from))
                                    {
                                        strMessage_from = GetRowValue(Props.MESSAGE_SENDER_ADDRESS, rows);
                                        if (!string.IsNullOrEmpty(strMessage_from))
                                        {
                                            strMessage_from = DecodeHexSubject(strMessage_from);
                                        }
                                    }
                                    // A sender name is kept only if it holds LESS_THAN_SEPARATOR.
                                    // Otherwise MESSAGE_SENDER_NAME is tried, then FILE_UNDER,
                                    // each decoded. The last one read is kept even without the
                                    // separator.
                                    if (string.IsNullOrEmpty(strSenderName) || !strSenderName.Contains(Props.LESS_THAN_SEPARATOR))
                                    {
                                        strSenderName = GetRowValue(Props.MESSAGE_SENDER_NAME, rows);
                                        if (!string.IsNullOrEmpty(strSenderName))
                                        {
                                            strSenderName = DecodeHexSubject(strSenderName);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(strSenderName) || !strSenderName.Contains(Props.LESS_THAN_SEPARATOR))
                                    {
                                        strSenderName = GetRowValue(Props.FILE_UNDER, rows);
                                        if (!string.IsNullOrEmpty(strSenderName))
                                        {
                                            strSenderName = DecodeHexSubject(strSenderName);
                                        }
                                    }
                                    // Date order: client submit time, delivery time, then last
                                    // modification time, each formatted with SHORT_DATE_FORMAT.
                                    string strMessageDate = GetRowValue(Props.MESSAGE_CLIENT_SUBMIT_TIME, rows);
                                    if (!string.IsNullOrEmpty(strMessageDate))
                                    {
                                        strMessageDate = FormatFileTime(strMessageDate, Props.SHORT_DATE_FORMAT);
                                    }
                                    if (string.IsNullOrEmpty(strMessageDate))
                                    {
                                        strMessageDate = GetRowValue(Props.MESSAGE_DELIVERY_TIME, rows);
                                        if (!string.IsNullOrEmpty(strMessageDate))
                                        {
                                            strMessageDate = FormatFileTime(strMessageDate, Props.SHORT_DATE_FORMAT);
                                        }
                                    }
                                    if (string.IsNullOrEmpty(strMessageDate))
                                    {
                                        strMessageDate = GetRowValue(Props.LAST_MODIFICATION_TIME, rows);
                                        if (!string.IsNullOrEmpty(strMessageDate))
                                        {
                                            strMessageDate = FormatFileTime(strMessageDate, Props.SHORT_DATE_FORMAT);
                                        }
                                    }
                                    // Subject order: MESSAGE_SUBJECT_NW, MESSAGE_SUBJECT, then
                                    // NORMALIZED_SUBJECT.
                                    string strMessageSubject = GetRowValue(Props.MESSAGE_SUBJECT_NW, rows);
                                    if (string.IsNullOrEmpty(strMessageSubject))
                                    {
                                        strMessageSubject = GetRowValue(Props.MESSAGE_SUBJECT, rows);
                                    }
                                    if (string.IsNullOrEmpty(strMessageSubject))
                                    {
                                        strMessageSubject = GetRowValue(Props.NORMALIZED_SUBJECT, rows);
                                    }
                                    string strBodyShort = GetRowValue(Props.MESSAGE_BODY, rows);
                                    string ExtractedText = GetRowValue(Props.EXTRACTED_TEXT, rows);
                                    string rowCreationTime = GetRowValue(Props.CREATION_TIME, rows);
                                    // A bracketed sender name is appended to the address unless
                                    // SENDER_NAME_START is already there. With address "a@x" and
                                    // name "Ann <a@x>", the result is "a@x" + SENDER_NAME_START +
                                    // "Ann <a@x>" + SENDER_NAME_END.
                                    if (!string.IsNullOrEmpty(strSenderName) && !strMessage_from.Contains(Props.SENDER_NAME_START) && strSenderName.Contains(Props.LESS_THAN_SEPARATOR))
                                    {
                                        strMessage_from = strMessage_from + Props.SENDER_NAME_START + strSenderName + Props.SENDER_NAME_END;
                                    }
                                    // HTML_LINE goes between subject and extracted text only when
                                    // a subject exists. If both are empty, the raw creation time
                                    // column is used as the subject, unformatted.
                                    if (!string.IsNullOrEmpty(strMessageSubject))
                                    {
                                        strMessageSubject += Props.HTML_LINE;
                                    }
                                    strMessageSubject += ExtractedText;
                                    if (string.IsNullOrEmpty(strMessageSubject))
                                    {
                                        strMessageSubject = rowCreationTime;
                                    }
                                    // This exclusion list is shorter than the one in
                                    // ListFolderMessages. Stub, voice, schedule and plain S/MIME
                                    // classes pass here.
                                    if (!(
                                            strMessage_type == Props.MSG_NOTE ||
                                            strMessage_type == Props.MSG_NOTE_REMOTE_NOTE ||
                                            strMessage_type == Props.MSG_NOTE_REMOTE_POST ||
                                            strMessage_type == Props.MSG_NOTE_REPORT ||
                                            strMessage_type == Props.MSG_NOTE_SMIME ||
                                            strMessage_type == Props.MSG_REPORT ||
                                            strMessage_type == Props.MSG_REPORT_AUTO_FORWARD ||
                                            strMessage_type == Props.MSG_REPORT_AUTO_FORWARD_SMIME ||
                                            strMessage_type == Props.MSG_REPORT_AUTO_REPLY ||
                                            strMessage_type == Props.MSG_REPORT_AUTO_REPLY_SMIME ||
                                            strMessage_type == Props.MSG_REPORT_DELIVERY ||
                                            strMessage_type == Props.MSG_REPORT_DELIVERY_SMIME ||
                                            strMessage_type == Props.MSG_REPORT_ENCRYPTION ||
                                            strMessage_type == Props.MSG_REPORT_SMIME
                                            ) && (folder.folder_id == strMessage_folder_id)
                                     )
                                    {
                                        MessageHeaderInfo.message_folder_id = strMessage_folder_id;
                                        MessageHeaderInfo.message_header_id = strMessage_header_id;
                                        MessageHeaderInfo.message_type = strMessage_type;
                                        MessageHeaderInfo.message_from = strMessage_from;
                                        MessageHeaderInfo.message_hasattachment = strMessage_hasattachment;
                                        MessageHeaderInfo.message_subject = strMessageSubject;
                                        MessageHeaderInfo.message_date = strMessageDate;
                                        // short_body is the MESSAGE_BODY column as read, with no
                                        // decoding.
                                        MessageHeaderInfo.short_body = strBodyShort;
                                        MessageHeaderList.Add(MessageHeaderInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return MessageHeaderList;
        }

        /// <summary>
        /// Builds the folder list from the FOLDERS table on the first call and derives mailboxes
        /// from it. It then adds one root node per mailbox under rootNode, with that mailbox's
        /// folders below it.
        /// </summary>
        public void LoadFolderTree(System.Windows.Forms.TreeNode rootNode)
        {
            // Carries the tree root to MailboxRootNodeContext, whose methods run on the UI thread
            // through Invoke.
            MailboxParentHolder treeContext = new MailboxParentHolder();
            treeContext.ParentNode = rootNode;
            // The folder cache is filled only while MailboxFolders is null. Later calls reuse it
            // and do not read FOLDERS again.
            if (MailboxFolders == null)
            {
                MailboxFolders = new List<MailboxFolder>();
                Esedb_table_info tableInfo = GetTableInfo(Props.FOLDERS, Props.NO_STRING);
                if (tableInfo != null)
                {
                    List<ColumnInfo> columns = GetTableColumnInfos(tableInfo.Table_Name, DatabaseHeaderInfo.FOLDER_20032007_COLUMN.Split(new char[] { ',' }));
                    if (columns != null)
                    {
                        List<Esedb_Data_Rows> data = ReadTableRows2(tableInfo.Table_Name, columns, false, Props.NO_STRING, Props.NO_STRING);
                        if (data != null)
                        {
                            foreach (Esedb_Data_Rows esedb_Data_Rows in data)
                            {
                                MailboxFolder folder = new MailboxFolder();
                                List<Hashtable> rows = esedb_Data_Rows.Rows;
                                if (rows != null)
                                {
                                    // The folder id is hex text. Its first sixteen characters give
                                    // the folder's message table suffix below.
                                    string FolderId = GetRowValue(Props.HEADER_EFBB, rows);
                                    string ParentFolderId = GetRowValue(Props.HEADER_PARENT_FOLDER_ID, rows);
                                    string folderName = GetRowValue(Props.DISPLAY_NAME, rows);
                                    string MailboxId = GetRowValue(Props.MAILBOX_NUMBER, rows);
                                    string FolderClass = GetRowValue(Props.FOLDER_TYPE, rows);
                                    string MailboxName = GetMailboxName(MailboxId);
                                    string table_name = Props.NO_STRING;
                                    if (!string.IsNullOrEmpty(MailboxName))
                                    {
                                        MailboxName = MailboxName.TrimEnd('\0');
                                    }
                                    if (FolderId != null)
                                    {
                                        string firstPart = Props.NO_STRING;
                                        string secondPart = Props.NO_STRING;
                                        // table_name from the folder id: the first 8 characters
                                        // lose trailing zeros and are read as hex, giving decimal
                                        // text. Characters 8 to 15 lose leading zeros. For
                                        // "1A00000000000005", "1A000000" becomes "1A" and then
                                        // "26", and "00000005" becomes "5", giving "26" +
                                        // UNDER_SCORE + "5". Ids of 8 to 15 characters leave
                                        // secondPart at NO_STRING.
                                        if (FolderId.Length >= 8)
                                        {
                                            if (FolderId.Length >= 8)
                                            {
                                                firstPart = FolderId.Substring(0, 8);
                                                firstPart = firstPart.TrimEnd('0');
                                                if (!string.IsNullOrEmpty(firstPart))
                                                {
                                                    // Non-hex text makes int.Parse throw, and this
                                                    // method has no handler around it.
                                                    firstPart = int.Parse(firstPart, System.Globalization.NumberStyles.HexNumber).ToString();
                                                }
                                            }
                                            if (FolderId.Length >= 16)
                                            {
                                                secondPart = FolderId.Substring(8, 8);
                                                secondPart = secondPart.TrimStart('0');
                                            }
                                            table_name = firstPart + Props.UNDER_SCORE + secondPart;
                                        }
                                    }
                                    // Listed marker strings are replaced with NO_STRING, and
                                    // SanitizeFileName then runs on the name.
                                    folderName = folderName.Replace(Props.DOUBLE_A_SYMBOL, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.GT_STRING, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.LESS_THAN_STR, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.HEADER_EFFS, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.DOUBLE_AT_SYMBOL, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.DOUBLE_AMP, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.DOUBLE_DOWNARROW, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.BACK_QUOTES, Props.NO_STRING);
                                    folderName = folderName.Replace(Props.HTML_HTTP_SYMBOL, Props.NO_STRING);
                                    folderName = SanitizeFileName(folderName);
                                    folder.folder_id = FolderId;
                                    folder.parent_folder_id = ParentFolderId;
                                    folder.folder_name = folderName;
                                    folder.mailbox_id = MailboxId;
                                    folder.mailbox_name = MailboxName;
                                    folder.folder_class = FolderClass;
                                    folder.table_name = table_name;
                                    MailboxFolders.Add(folder);
                                }
                            }
                        }
                    }
                }
            }
            // AddMailbox runs for every cached folder on each call, after ClearMailboxes drops
            // the mailboxes of an earlier call.
            ClearMailboxes();
            // Every cached folder is offered to AddMailbox, which keeps only top-level folders as
            // mailboxes.
            foreach (MailboxFolder folder in MailboxFolders)
            {
                AddMailbox(folder.mailbox_id, folder.parent_folder_id, folder.folder_name);
            }
            if (Mailboxes != null)
            {
                foreach (vsplclsapi.Mailbox mailbox in Mailboxes)
                {
                    var mbox = new MailboxRootNodeContext();
                    mbox.Context = treeContext;
                    mbox.TargetMailbox = mailbox;
                    string MailboxId = mbox.TargetMailbox.mailbox_id;
                    // TreeNode changes must run on the thread that owns FolderTree. From another
                    // thread the work goes through Invoke to mbox.EnsureRootNode. On the owner
                    // thread the node is added directly, at most once per mailbox, and errors are
                    // swallowed.
                    if (FolderTree.InvokeRequired)
                    {
                        FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(mbox.EnsureRootNode));
                    }
                    else
                    {
                        try
                        {
                            if (mbox.TargetMailbox.RootMailBoxNode == null)
                            {
                                mbox.TargetMailbox.RootMailBoxNode = mbox.Context.ParentNode.Nodes.Add(mbox.TargetMailbox.mailbox_name);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Folders whose mailbox_id matches become the mailbox's FolderList and are
                    // added as nodes under its root node.
                    List<MailboxFolder> rootlevelfolders = GetFoldersByMailbox(MailboxId);
                    mbox.TargetMailbox.FolderList = rootlevelfolders;
                    AddFolderNodes(rootlevelfolders, mbox.TargetMailbox.RootMailBoxNode, MailboxId);
                    // Expansion follows the same thread rule as node creation.
                    if (FolderTree.InvokeRequired)
                    {
                        FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(mbox.ExpandAllRootNode));
                    }
                    else
                    {
                        try
                        {
                            mbox.TargetMailbox.RootMailBoxNode.ExpandAll();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the root nodes of the mailboxes an earlier load made and empties the list, so a
        /// repeated load derives each mailbox and its nodes once.
        /// </summary>
        private void ClearMailboxes()
        {
            if (Mailboxes != null)
            {
                foreach (vsplclsapi.Mailbox mailbox in Mailboxes)
                {
                    if (mailbox.RootMailBoxNode != null)
                    {
                        // Remove runs through Invoke when called off the UI thread, as every tree
                        // change here does.
                        if (FolderTree.InvokeRequired)
                        {
                            FolderTree.Invoke(new System.Windows.Forms.MethodInvoker(mailbox.RootMailBoxNode.Remove));
                        }
                        else
                        {
                            mailbox.RootMailBoxNode.Remove();
                        }
                    }
                }
                // Nulling the list makes the next AddMailbox call start a fresh one.
                Mailboxes = null;
            }
        }

        /// <summary>
        /// Adds a Mailbox for a folder that counts as a mailbox top. Its name must not be one of
        /// the three ROOT_MAILBOX names, and its parent id must be one of four HEADER_ values or
        /// NO_STRING. The folder name, with semicolons replaced and sanitized, becomes the mailbox
        /// name. Qualifying folders are added as they come, so one mailbox id can appear more than
        /// once.
        /// </summary>
        private void AddMailbox(string mailboxid, string parentfolderid, string folderName)
        {
            // The list is created lazily here after ClearMailboxes has set it to null.
            if (Mailboxes == null)
            {
                Mailboxes = new List<vsplclsapi.Mailbox>();
            }
            try
            {
                if ((!(folderName == Props.ROOT_MAILBOX_STR_ENTRY)) && (!(folderName == Props.ROOT_MAILBOX_STR)) && (!(folderName == Props.ROOT_MAILBOX_STR_EN)))
                {
                    if (
                        (parentfolderid == Props.HEADER_EFEE) ||
                        (parentfolderid == Props.HEADER_EFFE) ||
                        (parentfolderid == Props.HEADER_EFFF) ||
                        (parentfolderid == Props.HEADER_EFEF) ||
                        (parentfolderid == Props.NO_STRING)
                        )
                    {
                        folderName = folderName.Replace(Props.STRING_SEMICOLON, Props.NO_STRING);
                        vsplclsapi.Mailbox mb = new vsplclsapi.Mailbox();
                        mb.mailbox_id = mailboxid;
                        folderName = SanitizeFileName(folderName);
                        mb.mailbox_name = folderName;
                        Mailboxes.Add(mb);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends status to the log and shows it as status text. The log path falls back to
        /// NR_XML_DIR_PATH. LogWriter stays open across calls, so the file is opened only on the
        /// first write. Any exception, including one from SetStatusText, is swallowed.
        /// </summary>
        public void WriteLog(string status)
        {
            if (string.IsNullOrEmpty(LogFilePath))
            {
                LogFilePath = Props.NR_XML_DIR_PATH;
            }
            try
            {
                if (LogWriter == null)
                {
                    // FileMode.OpenOrCreate does not truncate. Deleting first keeps text from an
                    // older, longer log from surviving after the new lines.
                    if (System.IO.File.Exists(LogFilePath))
                    {
                        System.IO.File.Delete(LogFilePath);
                    }
                    System.IO.FileStream fs = new System.IO.FileStream(LogFilePath, System.IO.FileMode.OpenOrCreate);
                    LogWriter = new System.IO.StreamWriter(fs);
                    // The first write starts the log with the current local time.
                    LogWriter.WriteLine(System.DateTime.Now.ToString());
                }
                WriteLogLine(status, LogWriter);
                SetStatusText(status);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes one entry: status formatted through TIMESPAMP_STD, then STACK_TRACE and NO_STRING
        /// as separate lines. Flush pushes each entry to disk at once, because the writer is kept
        /// open and never closed here.
        /// </summary>
        private static void WriteLogLine(string status, System.IO.TextWriter tw)
        {
            try
            {
                tw.WriteLine(Props.TIMESPAMP_STD, status);
                tw.WriteLine(Props.STACK_TRACE);
                tw.WriteLine(Props.NO_STRING);
                tw.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs PYG_PROCESS on DatabasePath with no window and reads its standard output to the
        /// end. The text after the last HEADER_EFFS on a PYG_FILE_SIZE line becomes PageSize. The
        /// same cut on a PYG_SCHEMA_VER line becomes SourcePath. Any failure, including a tool that
        /// cannot start, is swallowed and leaves both properties unchanged.
        /// </summary>
        public void RunExternalTool()
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

                psi.FileName = Props.PYG_PROCESS;
                psi.WorkingDirectory = System.Environment.SystemDirectory;
                // DatabasePath is placed between the option and recursive arguments as given, with
                // no quoting added.
                psi.Arguments = Props.PYG_OPTION_ARGS + this.DatabasePath + Props.PYG_RECURSIVE;
                psi.UseShellExecute = false;
                psi.ErrorDialog = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                string value = Props.NO_STRING;
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi);
                System.IO.StreamReader output = process.StandardOutput;
                string line;
                do
                {
                    line = output.ReadLine();
                    if (line != null && line.Contains(Props.PYG_FILE_SIZE))
                    {
                        // LastIndexOf returns -1 when HEADER_EFFS is missing, so Substring(0)
                        // takes the whole line. A line ending in HEADER_EFFS followed by " 4096"
                        // gives "4096" after Trim, and PageSize becomes 4096.
                        int lstipos = line.LastIndexOf(Props.HEADER_EFFS);
                        value = line.Substring(lstipos + 1);
                        value = value.Trim();
                        try
                        {
                            // Text that is not an integer leaves PageSize at its previous value.
                            this.PageSize = Convert.ToInt32(value);
                        }
                        catch
                        {
                        }
                    }
                    if (line != null && line.Contains(Props.PYG_SCHEMA_VER))
                    {
                        int lstipos = line.LastIndexOf(Props.HEADER_EFFS);
                        value = line.Substring(lstipos + 1);
                        value = value.Trim();
                        try
                        {
                            // The later of several matching lines wins, because each one
                            // overwrites SourcePath.
                            this.SourcePath = value;
                        }
                        catch
                        {
                        }
                    }
                }
                while (output != null && line != null);
                if (output != null)
                {
                    output.Close();
                    output.Dispose();
                }
                try
                {
                    // Kill throws if the process has already exited, so it is wrapped on its own
                    // and Dispose still runs.
                    process.Kill();
                }
                catch
                {
                }
                process.Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads one record: the first index entry equal to the key built from keyValue, with
        /// one Hashtable per requested column. Returns null when no entry matches. indexName
        /// names the index, and for FILTER_DAMAGED the key is an integer.
        /// </summary>
        public Esedb_Data_Rows ReadTableRows(string strTable, List<ColumnInfo> columns, bool header2013, string indexName, string keyValue)
        {
            Esedb_Data_Rows dataRows = null;
            // The table is opened read-only and disposed by the using block once the record is
            // read.
            using (Table tabl = new Table(Session,
                DatabaseId,
                strTable,
                OpenTableGrbit.ReadOnly))
            {
                List<Hashtable> allRows = null;
                if (indexName == Props.FILTER_DAMAGED)
                {
                    long damagedLValue = 0;
                    try
                    {
                        // A key that does not parse as a number leaves the key value at 0.
                        damagedLValue = System.Convert.ToInt64(keyValue);
                    }
                    catch
                    {
                    }
                    // The cast to int keeps the low 32 bits. For a key of 4294967297 (2^32 + 1),
                    // the key becomes 1.
                    int damagedINTValue = (int)damagedLValue;
                    // The index must be current before MakeKey, because the key is built for the
                    // current index. NewKey starts a fresh key each call.
                    Api.JetSetCurrentIndex(Session, tabl, indexName);
                    Api.MakeKey(Session, tabl, damagedINTValue, MakeKeyGrbit.NewKey);
                }
                else
                {
                    // Otherwise keyValue is hex text turned into a byte key.
                    byte[] value = HexToBytes(keyValue);
                    Api.JetSetCurrentIndex(Session, tabl, indexName);
                    Api.MakeKey(Session, tabl, value, MakeKeyGrbit.NewKey);
                }
                // SeekEQ needs an exact key match. TrySeek returns false when there is none, and
                // dataRows stays null.
                if (Api.TrySeek(Session, tabl, SeekGrbit.SeekEQ))
                {
                    dataRows = new Esedb_Data_Rows();
                    allRows = new List<Hashtable>();
                    foreach (ColumnInfo column in columns)
                    {
                        // Each column of the found record is read into its own Hashtable, in the
                        // order of columns.
                        Hashtable rowHeader = ReadRowColumns(column, tabl);
                        allRows.Add(rowHeader);
                    }
                    dataRows.Rows = allRows;
                }
            }
            return dataRows;
        }
        /// <summary>
        /// Enumerates the indexes of strTable and wraps each IndexInfo, with each of its
        /// IndexSegments, in an Esedb_table_column_index and a list of
        /// Esedb_table_column_index_segment objects.
        /// </summary>
        public void LoadTableIndexes(string strTable, string strIndex)
        {
            foreach (IndexInfo itemIndex in Api.GetTableIndexes(Session, 
                DatabaseId, 
                strTable))
            {
                var indexInfo = new Esedb_table_column_index();
                indexInfo.index = itemIndex;
                List<Esedb_table_column_index_segment> indexSegmentList = new List<Esedb_table_column_index_segment>();
                foreach (IndexSegment IndexSegmentItem in itemIndex.IndexSegments)
                {
                    var indexSegment = new Esedb_table_column_index_segment();
                    indexSegment.segment = IndexSegmentItem;
                    indexSegmentList.Add(indexSegment);
                }
            }
        }
    }
}
