// Stand-in for ManagedEsent (the ESE engine) in this project: the Api calls the library makes,
// answered from the DataSet-XML database loaded by Engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Isam.Esent.Interop
{
    public static class Api
    {
        /// <summary>
        /// The grbit, such as ReadOnly, is ignored here, and the whole file is read into memory
        /// when it is attached.
        /// </summary>
        public static JET_wrn JetAttachDatabase(JET_SESID sesid, string database, AttachDatabaseGrbit grbit)
        {
            Session session = Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid");
            DataSet data = Engine.Load(database);
            session.Attached[Path.GetFullPath(database)] = data;
            return JET_wrn.Success;
        }

        /// <summary>
        /// ESE fails to open a database that has not been attached in the session, but this stub
        /// loads the file itself when no attachment matches; connect and grbit are ignored.
        /// </summary>
        public static JET_wrn JetOpenDatabase(JET_SESID sesid, string database, string connect, out JET_DBID dbid, OpenDatabaseGrbit grbit)
        {
            dbid = Engine.OpenDatabase(Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid"), database);
            return JET_wrn.Success;
        }

        public static IEnumerable<string> GetTableNames(JET_SESID sesid, JET_DBID dbid)
        {
            Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid");
            return Engine.Database(dbid).Tables.Cast<DataTable>().Select(t => t.TableName).ToList();
        }

        public static IEnumerable<ColumnInfo> GetTableColumns(JET_SESID sesid, JET_DBID dbid, string tablename)
        {
            Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid");
            return Engine.FindTable(dbid, tablename).Columns.Cast<DataColumn>().Select(Engine.Describe).ToList();
        }

        public static IEnumerable<IndexInfo> GetTableIndexes(JET_SESID sesid, JET_DBID dbid, string tablename)
        {
            Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid");
            return Engine.Indexes(Engine.FindTable(dbid, tablename));
        }

        public static void JetSetCurrentIndex(JET_SESID sesid, JET_TABLEID tableid, string index)
            => Engine.CursorOf(sesid, tableid).SetIndex(index);

        /// <summary>
        /// The grbit is ignored, and each call replaces the key with one value for the index's
        /// single column. ESE instead appends key columns to the key being built and starts a new
        /// key only with MakeKeyGrbit.NewKey.
        /// </summary>
        public static void MakeKey(JET_SESID sesid, JET_TABLEID tableid, byte[] data, MakeKeyGrbit grbit)
            => Engine.CursorOf(sesid, tableid).MakeKey(data ?? new byte[0]);

        public static void MakeKey(JET_SESID sesid, JET_TABLEID tableid, int data, MakeKeyGrbit grbit)
            => Engine.CursorOf(sesid, tableid).MakeKey(data);

        public static bool TrySeek(JET_SESID sesid, JET_TABLEID tableid, SeekGrbit grbit)
            => Engine.CursorOf(sesid, tableid).Seek(grbit);

        public static void MoveBeforeFirst(JET_SESID sesid, JET_TABLEID tableid)
            => Engine.CursorOf(sesid, tableid).MoveBeforeFirst();

        public static bool TryMoveNext(JET_SESID sesid, JET_TABLEID tableid)
            => Engine.CursorOf(sesid, tableid).MoveNext();

        // Sequential-scan hints: they change nothing here.
        public static void JetSetTableSequential(JET_SESID sesid, JET_TABLEID tableid, SetTableSequentialGrbit grbit)
            => Engine.CursorOf(sesid, tableid);

        public static void JetResetTableSequential(JET_SESID sesid, JET_TABLEID tableid, ResetTableSequentialGrbit grbit)
            => Engine.CursorOf(sesid, tableid);

        // The raw stored bytes of the current record's column, or null for an empty field.
        public static byte[] RetrieveColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            Cursor cursor = Engine.CursorOf(sesid, tableid);
            int ordinal = (int)columnid.Value - 1;
            if (ordinal < 0 || ordinal >= cursor.Data.Columns.Count) throw Engine.Error("JET_errColumnNotFound", "no column with id " + columnid.Value);
            DataColumn column = cursor.Data.Columns[ordinal];
            return Engine.ToBytes(cursor.Current[column], Engine.CodePage(column));
        }

        public static string RetrieveColumnAsString(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, Encoding encoding)
        {
            byte[] data = RetrieveColumn(sesid, tableid, columnid);
            return data == null ? null : encoding.GetString(data);
        }

        private static T? As<T>(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) where T : struct
        {
            byte[] data = RetrieveColumn(sesid, tableid, columnid);
            return data == null ? (T?)null : (T)Engine.FromBytes(typeof(T), data, 0);
        }

        public static bool? RetrieveColumnAsBoolean(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<bool>(sesid, tableid, columnid); }
        public static byte? RetrieveColumnAsByte(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<byte>(sesid, tableid, columnid); }
        public static short? RetrieveColumnAsInt16(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<short>(sesid, tableid, columnid); }
        public static ushort? RetrieveColumnAsUInt16(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<ushort>(sesid, tableid, columnid); }
        public static int? RetrieveColumnAsInt32(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<int>(sesid, tableid, columnid); }
        public static uint? RetrieveColumnAsUInt32(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<uint>(sesid, tableid, columnid); }
        public static long? RetrieveColumnAsInt64(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<long>(sesid, tableid, columnid); }
        public static float? RetrieveColumnAsFloat(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<float>(sesid, tableid, columnid); }
        public static double? RetrieveColumnAsDouble(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<double>(sesid, tableid, columnid); }
        public static DateTime? RetrieveColumnAsDateTime(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<DateTime>(sesid, tableid, columnid); }
        public static Guid? RetrieveColumnAsGuid(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid) { return As<Guid>(sesid, tableid, columnid); }
    }
}
