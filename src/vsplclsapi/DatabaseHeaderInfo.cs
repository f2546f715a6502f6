using a;

namespace vsplclsapi
{
    /// <summary>
    /// The column lists the loaders read, each a comma-separated list (no spaces) of the column
    /// names the code reads back from that list's rows. The names come from the same accessors
    /// and Props members that read them back, so the two sides cannot drift apart.
    /// </summary>
    public static class DatabaseHeaderInfo
    {
        /// <summary>2003/2007 message list (LoadMessageHeaders).</summary>
        public static readonly string HEADER_2003_2007_COLUMN = string.Join(",",
            ConversionHelpers.tv(), ConversionHelpers.tw(), ConversionHelpers.tx(), ConversionHelpers.ty(),
            ConversionHelpers.ks(), ConversionHelpers.tz(), ConversionHelpers.ua(), ConversionHelpers.ub(),
            ConversionHelpers.uc(), ConversionHelpers.mn(), ConversionHelpers.ud(), ConversionHelpers.ue(),
            ConversionHelpers.uf(), ConversionHelpers.ug(), ConversionHelpers.uh(), ConversionHelpers.ui(),
            ConversionHelpers.uj());

        /// <summary>2010 message list (ListMailboxMessages).</summary>
        public static readonly string HEADER_2010_COLUMN = string.Join(",",
            Props.HEADER_EFBB, Props.MESSAGE_ENTRY_ID, Props.MESSAGE_CLASS_STR, Props.SENDER_EMAIL_ADDRESS,
            Props.MESSAGE_ATTACHMENTS, Props.MESSAGE_SENDER, Props.MESSAGE_SENDER_ADDRESS, Props.MESSAGE_SENDER_NAME,
            Props.FILE_UNDER, Props.MESSAGE_CLIENT_SUBMIT_TIME, Props.MESSAGE_DELIVERY_TIME, Props.LAST_MODIFICATION_TIME,
            Props.MESSAGE_SUBJECT_NW, Props.MESSAGE_SUBJECT, Props.NORMALIZED_SUBJECT, Props.MESSAGE_BODY,
            Props.EXTRACTED_TEXT, Props.CREATION_TIME);

        /// <summary>2013-2019 message list (ListFolderMessages); ROW_MESSAGE_FOLDER_ID is wu(), the column the DAMAGED (zw()) index filter needs.</summary>
        public static readonly string HEADER_2013_COLUMN = string.Join(",",
            Props.ROW_MESSAGE_FOLDER_ID, Props.ROW_MESSAGE_CLASS, Props.ROW_MESSAGE_ENTRYID, Props.ROW_MESSAGE_ATTACHMENT,
            Props.ROW_MESSAGE_SENDER_EMAIL_ADDRESS, Props.ROW_MESSAGE_TRANSPORT_HEADERS, Props.ROW_MESSAGE_TO,
            Props.ROW_MESSAGE_CONTENT_HW, Props.ROW_MESSAGE_SENT_TIMELOCAL, Props.ROW_MESSAGE_SENT_TIMEGMT,
            Props.ROW_MESSAGE_CREATION_TIME);

        /// <summary>2003/2007 message: the columns read for every message type.</summary>
        public static readonly string MESSAGE_20032007_COLUMN = string.Join(",",
            ConversionHelpers.kb(), ConversionHelpers.kc(), ConversionHelpers.km(), ConversionHelpers.kn(),
            ConversionHelpers.kq(), ConversionHelpers.kr(), ConversionHelpers.ks(), ConversionHelpers.kt());

        /// <summary>2003/2007 appointment: the common columns and the appointment's own.</summary>
        public static readonly string MESSAGE_20032007_COLUMN_APPOINTMENT = string.Join(",",
            MESSAGE_20032007_COLUMN,
            ConversionHelpers.kz(), ConversionHelpers.la(), ConversionHelpers.lb(), ConversionHelpers.lc(),
            ConversionHelpers.ld(), ConversionHelpers.le(), ConversionHelpers.lf(), ConversionHelpers.lg(),
            ConversionHelpers.lh(), ConversionHelpers.li(), ConversionHelpers.lj(), ConversionHelpers.lk(),
            ConversionHelpers.ll(), ConversionHelpers.lm(), ConversionHelpers.lo(), ConversionHelpers.lp(),
            ConversionHelpers.lq(), ConversionHelpers.lr(), ConversionHelpers.ls(), ConversionHelpers.lt(),
            ConversionHelpers.lu(), ConversionHelpers.lv(), ConversionHelpers.lw(), ConversionHelpers.lx(),
            ConversionHelpers.ly(), ConversionHelpers.lz(), ConversionHelpers.ma(), ConversionHelpers.mb(),
            ConversionHelpers.mc(), ConversionHelpers.md(), ConversionHelpers.me(), ConversionHelpers.mf());

        /// <summary>2003/2007 task: the common columns and the task's own.</summary>
        public static readonly string MESSAGE_20032007_COLUMN_TASK = string.Join(",",
            MESSAGE_20032007_COLUMN,
            ConversionHelpers.mg(), ConversionHelpers.mh(), ConversionHelpers.pp(), ConversionHelpers.mi(),
            ConversionHelpers.mj(), ConversionHelpers.mk(), ConversionHelpers.ml(), ConversionHelpers.mm(),
            ConversionHelpers.pq(), ConversionHelpers.pr(), ConversionHelpers.ps(), ConversionHelpers.pt(),
            ConversionHelpers.ly(), ConversionHelpers.mn(), ConversionHelpers.pu(), ConversionHelpers.pv(),
            ConversionHelpers.pw(), ConversionHelpers.lt(), ConversionHelpers.li(), ConversionHelpers.px(),
            ConversionHelpers.py(), ConversionHelpers.qa());

        /// <summary>2003/2007 contact: the common columns and the contact's own.</summary>
        public static readonly string MESSAGE_20032007_COLUMN_CONTACT = string.Join(",",
            MESSAGE_20032007_COLUMN,
            ConversionHelpers.mo(), ConversionHelpers.mp(), ConversionHelpers.li(), ConversionHelpers.mq(),
            ConversionHelpers.mr(), ConversionHelpers.ms(), ConversionHelpers.nw(), ConversionHelpers.mu(),
            ConversionHelpers.mv(), ConversionHelpers.mw(), ConversionHelpers.mx(), ConversionHelpers.my(),
            ConversionHelpers.mz(), ConversionHelpers.na(), ConversionHelpers.nb(), ConversionHelpers.nc(),
            ConversionHelpers.qb(), ConversionHelpers.mt(), ConversionHelpers.nd(), ConversionHelpers.mh(),
            ConversionHelpers.ne(), ConversionHelpers.nf(), ConversionHelpers.ng(), ConversionHelpers.nh(),
            ConversionHelpers.ni(), ConversionHelpers.nj(), ConversionHelpers.nk(), ConversionHelpers.nl(),
            ConversionHelpers.nm(), ConversionHelpers.nn(), ConversionHelpers.no(), ConversionHelpers.np(),
            ConversionHelpers.nq(), ConversionHelpers.nr(), ConversionHelpers.ns(), ConversionHelpers.nt(),
            ConversionHelpers.nu(), ConversionHelpers.nv(), ConversionHelpers.nx(), ConversionHelpers.ny(),
            ConversionHelpers.nz(), ConversionHelpers.oa(), ConversionHelpers.ob(), ConversionHelpers.oc(),
            ConversionHelpers.od(), ConversionHelpers.oe(), ConversionHelpers.of(), ConversionHelpers.og(),
            ConversionHelpers.oh(), ConversionHelpers.oi(), ConversionHelpers.oj(), ConversionHelpers.ok(),
            ConversionHelpers.ol(), ConversionHelpers.om(), ConversionHelpers.oo(), ConversionHelpers.op(),
            ConversionHelpers.oq(), ConversionHelpers.os(), ConversionHelpers.ot(), ConversionHelpers.ou(),
            ConversionHelpers.ov(), ConversionHelpers.ow(), ConversionHelpers.ox(), ConversionHelpers.oy(),
            ConversionHelpers.oz(), ConversionHelpers.pa(), ConversionHelpers.pb(), ConversionHelpers.pc(),
            ConversionHelpers.pd(), ConversionHelpers.pe(), ConversionHelpers.mi(), ConversionHelpers.pf(),
            ConversionHelpers.pg(), ConversionHelpers.ph(), ConversionHelpers.pi(), ConversionHelpers.pj(),
            ConversionHelpers.qc(), ConversionHelpers.pk(), ConversionHelpers.pl());

        /// <summary>2013-2019 message (ImportMessage).</summary>
        public static readonly string MESSAGE_2013_2016_2019_COLUMN = string.Join(",",
            ConversionHelpers.qf(), ConversionHelpers.qg(), ConversionHelpers.qk(), ConversionHelpers.qn(),
            ConversionHelpers.qo());

        /// <summary>2013-2019 attachment: file name and content.</summary>
        public static readonly string ATTACHMENT_2013_2016_2019_COLUMN = string.Join(",",
            ConversionHelpers.tl(), ConversionHelpers.tm());

        /// <summary>2003/2007 attachment: file name and content.</summary>
        public static readonly string ATTACHMENT_20032007_COLUMN = string.Join(",",
            ConversionHelpers.mp(), ConversionHelpers.tp());

        /// <summary>2003-2010 folders: id, parent id, mailbox id, name, class.</summary>
        public static readonly string FOLDER_20032007_COLUMN = string.Join(",",
            ConversionHelpers.xh(), ConversionHelpers.xi(), ConversionHelpers.xj(), ConversionHelpers.mp(),
            ConversionHelpers.xk());

        /// <summary>2013-2019 folders: id, parent id, name, class, message count.</summary>
        public static readonly string FOLDER_2013_2016_2019_COLUMN = string.Join(",",
            ConversionHelpers.wu(), ConversionHelpers.wv(), ConversionHelpers.wx(), ConversionHelpers.wy(),
            ConversionHelpers.wz());

        /// <summary>2003/2007 mailboxes: name and id.</summary>
        public static readonly string MAILBOX_20032007_COLUMN = string.Join(",",
            ConversionHelpers.mp(), ConversionHelpers.xj());

        /// <summary>2013-2019 mailboxes: name, id, message count.</summary>
        public static readonly string MAILBOX_2013_2016_2019_COLUMN = string.Join(",",
            ConversionHelpers.wx(), ConversionHelpers.xr(), ConversionHelpers.wz());

        /// <summary>Root object lookup (FindRootObjectId): object type, parent id, value.</summary>
        public static readonly string MYOBJECT_COLUMNS = string.Join(",",
            ConversionHelpers.vr(), ConversionHelpers.vt(), ConversionHelpers.tl());
    }
}
