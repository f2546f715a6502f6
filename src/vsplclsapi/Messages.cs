/*
 * Plain data holders that the loaders fill and the rest of the program reads. A Mailbox owns its
 * MailboxFolder list, and each folder and mailbox keeps a reference to its own WinForms tree node.
 * A MailBoxMessageHeader carries the listing text for one message and links to an ESEmessageInfo
 * for its bodies, attachments and item details, and to the parsed Mime files. The Esedb_ classes
 * wrap ManagedEsent schema descriptions (columns, indexes, index segments) next to the names the
 * code looks them up by.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Isam.Esent.Interop;

namespace vsplclsapi
{
    /// <summary>
    /// One message as listed from a folder. The fields hold what the loaders give them; dates
    /// and flags are kept as text.
    /// </summary>
    public class MailBoxMessageHeader
    {
        public string message_header_id;
        public string message_type;
        public string message_from;
        public string message_to;
        public string message_cc;
        public string message_bcc;
        public string message_subject;
        public string message_date;
        /// <summary>
        /// Kept as text like the other fields, so code that tests it must compare strings rather
        /// than read a bool.
        /// </summary>
        public string message_hasattachment;
        public string message_folder_id;
        public string message_createddate;
        public string message_emlPath;
        public string short_body;
        /// <summary>
        /// DatabaseHeaderInfo keeps a separate 2003/2007 column list for appointments, tasks and
        /// contacts, which matches the three item-detail fields held here.
        /// </summary>
        public ESEmessageInfo messageInfo;
        /// <summary>The parsed MIME file of the message, when one was read.</summary>
        public Mime mimeheader;
        /// <summary>
        /// A list of name/value pairs rather than a dictionary, so a header name that occurs more
        /// than once keeps each of its values, in the order they were added.
        /// </summary>
        public List<MimeHeader> Header2013Info;
    }

    /// <summary>The bodies, attachments and item details read for one message.</summary>
    public class ESEmessageInfo
    {
        public string html_body;
        public string rtf_body;
        public string txt_body;
        /// <summary>
        /// Each entry pairs an attachment id with a file name and a path; the attachment column
        /// lists read only file name and content.
        /// </summary>
        public List<clsAttachment> message_attachments;
        public clsAppointment calendar;
        public clsTask task;
        public clsContact contact;
        public Mime MimeMessage;
    }

    public class clsAttachment
    {
        public string attachment_id;
        public string attachment_filename;
        public string attachment_filepath;
    }

    public class clsAppointment
    {
        public string appointment_timezone;
        public string appointment_location;
        public string appointment_subject;
        public string appointment_showas;
        public string appointment_start;
        public string appointment_end;
    }

    public class clsTask
    {
        public string task_owner;
        public string task_category;
        public string task_start;
        public string task_due;
        public string task_reminder;
        public string task_subject;
        public string task_timezone;
    }

    public class clsContact
    {
        public string fullname;
        public string subject;
        public string display_as;
        public string file_as1;
        public string file_as2;
        public string email1;
        public string email2;
        public string email3;
        public string birthday;
        public string anniversary;
        public string display_as2;
        public string displayas3;
        public string state;
        public string city;
        public string country;
        public string job_title;
        public string mobile_no;
        public string home_address;
        public string home_address_street;
        public string home_address_state;
        public string home_address_city;
        public string home_address_postal_code;
        public string home_address_country;
        public string home_phone;
        public string business_address;
        public string business_street;
        public string business_city;
        public string business_state;
        public string business_postal_code;
        public string business_country;
        public string business_phone;
        public string business_phone2;
        public string business_fax_number;
        public string personal_homepage;
        public string business_homepage;
        public string company_name;
        public string title_nick_name;
        public string nickname;
        public string initials;
        public string middle_name;
        public string last_name;
        public string first_name;
        public string suffix;
        public string categories;
        public string office_location;
        public string department;
        public string profession;
        public string otherphoneno;
        public string otherfaxno;
        public string homephone2;
        public string fallowupflag;
    }

    public class Mailbox
    {
        public string mailbox_id;
        public string mailbox_name;
        /// <summary>
        /// Links the data to the tree shown in the form, so a selected node can be traced back to
        /// its mailbox.
        /// </summary>
        public TreeNode RootMailBoxNode;
        public List<MailboxFolder> FolderList;
        /// <summary>
        /// Only the 2013-2019 mailbox and folder column lists carry a message count column; the
        /// 2003/2007 lists do not.
        /// </summary>
        public string message_count;
    }

    public class MailboxFolder
    {
        public string folder_id;
        /// <summary>
        /// Folder ids are compared as text, so the parent id must be written in the same form as
        /// folder_id for the tree to link up.
        /// </summary>
        public string parent_folder_id;
        public string folder_name;
        /// <summary>
        /// Copies of the owning mailbox's id and name, kept so a folder can be handled without its
        /// Mailbox.
        /// </summary>
        public string mailbox_id;
        public string mailbox_name;
        public string folder_class;
        public string message_count;
        /// <summary>The table that holds the folder's messages, or the mailbox id, by layout.</summary>
        public string table_name;
        public TreeNode folder_node;
    }

    public class Esedb_table_info
    {
        public string Table_Name;
        public string table_id;
    }

    public class Esedb_table_column_info
    {
        public string Column_Name;
        /// <summary>
        /// The ManagedEsent description of the column, with its id and type, used to read values
        /// from that column.
        /// </summary>
        public ColumnInfo columnInfo;
    }

    /// <summary>One record: a single-entry Hashtable (column name, value text) per column read.</summary>
    public class Esedb_Data_Rows
    {
        public List<Hashtable> Rows;
    }

    public class Esedb_table_column_index
    {
        /// <summary>
        /// The ManagedEsent description of one index; each of its key columns is an IndexSegment,
        /// wrapped by the class below.
        /// </summary>
        public IndexInfo index;
    }

    public class Esedb_table_column_index_segment
    {
        public IndexSegment segment;
    }

    /// <summary>A header name and its value.</summary>
    public class MimeHeader
    {
        public string propertyName;
        public string propertyValue;
    }
}
