// Stand-in for ManagedEsent (the ESE engine) in this project: the "engine" behind the Api calls.
// A database is one file written by DataSet.WriteXml(path, XmlWriteMode.WriteSchema): DataTables are
// tables, DataColumns are columns, the extended properties carry the header (PageSize,
// FormatVersion), column types (coltyp, cp) and indexes (index:NAME = key column).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Isam.Esent.Interop.Vista;

namespace Microsoft.Isam.Esent.Interop
{
    // Thrown for engine errors; the message starts with the JET_err name.
    internal sealed class EsentErrorException : Exception
    {
        /// <summary>
        /// ManagedEsent's EsentErrorException is public, carries a JET_err value in Error and has a
        /// subclass per error. This one is internal and carries the error name as a string, so code
        /// outside can catch it only as Exception.
        /// </summary>
        internal EsentErrorException(string error, string detail) : base(error + ": " + detail) { Error = error; }
        internal string Error { get; }
    }

    internal static class Engine
    {
        private static readonly Dictionary<long, object> handles = new Dictionary<long, object>();
        private static long nextHandle = 0x1000;

        private static readonly Dictionary<Type, JET_coltyp> coltypByType = new Dictionary<Type, JET_coltyp>
        {
            { typeof(bool), JET_coltyp.Bit }, { typeof(byte), JET_coltyp.UnsignedByte },
            { typeof(short), JET_coltyp.Short }, { typeof(int), JET_coltyp.Long },
            { typeof(long), JET_coltyp.Currency }, { typeof(float), JET_coltyp.IEEESingle },
            { typeof(double), JET_coltyp.IEEEDouble }, { typeof(DateTime), JET_coltyp.DateTime },
            { typeof(string), JET_coltyp.Text }, { typeof(byte[]), JET_coltyp.Binary },
            { typeof(Guid), VistaColtyp.GUID }, { typeof(ushort), VistaColtyp.UnsignedShort },
            { typeof(uint), VistaColtyp.UnsignedLong },
        };

        internal static Exception Error(string error, string detail) { return new EsentErrorException(error, detail); }

        internal static IntPtr Register(object item)
        {
            lock (handles) { long h = nextHandle++; handles[h] = item; return new IntPtr(h); }
        }

        internal static void Unregister(IntPtr handle) { lock (handles) handles.Remove(handle.ToInt64()); }

        internal static T Get<T>(IntPtr handle, string error) where T : class
        {
            object item;
            lock (handles) handles.TryGetValue(handle.ToInt64(), out item);
            T found = item as T;
            if (found == null) throw Error(error, "the handle is not valid");
            return found;
        }

        internal static Cursor CursorOf(JET_SESID sesid, JET_TABLEID tableid)
        {
            Get<Session>(sesid.Value, "JET_errInvalidSesid");
            return Get<Table>(tableid.Value, "JET_errInvalidTableId").Cursor;
        }

        // Reads the database file and checks its header against the engine's page size.
        internal static DataSet Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw Error("JET_errFileNotFound", "File not found: " + path);
            var data = new DataSet();
            try { data.ReadXml(path, XmlReadMode.ReadSchema); }
            catch (Exception ex) { throw Error("JET_errDatabaseCorrupted", path + " (" + ex.Message + ")"); }
            int pageSize;
            int.TryParse(Convert.ToString(data.ExtendedProperties["PageSize"], CultureInfo.InvariantCulture), out pageSize);
            if (pageSize != SystemParameters.PageSize)
                throw Error("JET_errPageSizeMismatch", string.Format("database page size {0} differs from the engine page size {1}", pageSize, SystemParameters.PageSize));
            return data;
        }

        internal static JET_DBID OpenDatabase(Session session, string path)
        {
            DataSet data;
            if (!session.Attached.TryGetValue(Path.GetFullPath(path), out data)) data = Load(path);
            return new JET_DBID { Value = (uint)Register(data).ToInt64() };
        }

        internal static DataSet Database(JET_DBID dbid) { return Get<DataSet>(new IntPtr(dbid.Value), "JET_errInvalidDatabaseId"); }

        internal static DataTable FindTable(JET_DBID dbid, string name)
        {
            DataSet data = Database(dbid);
            if (name == null || !data.Tables.Contains(name)) throw Error("JET_errObjectNotFound", "no table named " + name);
            return data.Tables[name];
        }

        internal static JET_coltyp Coltyp(DataColumn column)
        {
            string name = column.ExtendedProperties["coltyp"] as string;
            if (!string.IsNullOrEmpty(name))
            {
                var vista = typeof(VistaColtyp).GetField(name);
                if (vista != null) return (JET_coltyp)vista.GetValue(null);
                return (JET_coltyp)Enum.Parse(typeof(JET_coltyp), name);
            }
            JET_coltyp coltyp;
            return coltypByType.TryGetValue(column.DataType, out coltyp) ? coltyp : JET_coltyp.Binary;
        }

        internal static int CodePage(DataColumn column)
        {
            string cp = Convert.ToString(column.ExtendedProperties["cp"], CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(cp)) return int.Parse(cp, CultureInfo.InvariantCulture);
            return column.DataType == typeof(string) ? 1252 : 0;
        }

        internal static ColumnInfo Describe(DataColumn column)
        {
            return new ColumnInfo(column.ColumnName, new JET_COLUMNID { Value = (uint)column.Ordinal + 1 },
                Coltyp(column), (JET_CP)CodePage(column));
        }

        internal static IEnumerable<IndexInfo> Indexes(DataTable table)
        {
            var result = new List<IndexInfo>();
            foreach (string key in table.ExtendedProperties.Keys.OfType<string>().OrderBy(k => k, StringComparer.Ordinal))
                if (key.StartsWith("index:", StringComparison.Ordinal))
                    result.Add(new IndexInfo(key.Substring(6), new[] { new IndexSegment(Convert.ToString(table.ExtendedProperties[key])) }));
            return result;
        }

        internal static Encoding TextEncoding(int cp)
        {
            try { return Encoding.GetEncoding(cp == 0 ? 1252 : cp); }
            catch (Exception) { return Encoding.GetEncoding(28591); }
        }

        // The bytes ESE stores for a value: text in its code page, numbers little-endian,
        // DateTime as the OLE Automation date (a double).
        internal static byte[] ToBytes(object value, int cp)
        {
            if (value == null || value is DBNull) return null;
            if (value is byte[] bytes) return (byte[])bytes.Clone();
            if (value is string text) return TextEncoding(cp).GetBytes(text);
            if (value is bool flag) return new[] { flag ? (byte)0xFF : (byte)0 };
            if (value is byte b) return new[] { b };
            if (value is short s) return BitConverter.GetBytes(s);
            if (value is ushort us) return BitConverter.GetBytes(us);
            if (value is int i) return BitConverter.GetBytes(i);
            if (value is uint ui) return BitConverter.GetBytes(ui);
            if (value is long l) return BitConverter.GetBytes(l);
            if (value is float f) return BitConverter.GetBytes(f);
            if (value is double d) return BitConverter.GetBytes(d);
            if (value is DateTime dt) return BitConverter.GetBytes(dt.ToOADate());
            if (value is Guid g) return g.ToByteArray();
            return TextEncoding(cp).GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // Reads stored bytes back as the requested type.
        internal static object FromBytes(Type type, byte[] data, int cp)
        {
            if (type == typeof(byte[])) return data;
            if (type == typeof(string)) return TextEncoding(cp).GetString(data);
            if (type == typeof(bool)) return data[0] != 0;
            if (type == typeof(byte)) return data[0];
            if (type == typeof(short)) return BitConverter.ToInt16(data, 0);
            if (type == typeof(ushort)) return BitConverter.ToUInt16(data, 0);
            if (type == typeof(int)) return BitConverter.ToInt32(data, 0);
            if (type == typeof(uint)) return BitConverter.ToUInt32(data, 0);
            if (type == typeof(long)) return BitConverter.ToInt64(data, 0);
            if (type == typeof(float)) return BitConverter.ToSingle(data, 0);
            if (type == typeof(double)) return BitConverter.ToDouble(data, 0);
            if (type == typeof(DateTime)) return DateTime.FromOADate(BitConverter.ToDouble(data, 0));
            if (type == typeof(Guid)) return new Guid(data);
            throw Error("JET_errInvalidColumnType", "cannot read a column as " + type.Name);
        }
    }

    // A table cursor: the rows in the current index's order and a position among them.
    internal sealed class Cursor
    {
        private readonly DataTable data;
        private List<DataRow> rows;
        private DataColumn keyColumn;
        private object key;
        private int position = -1;

        internal Cursor(DataTable data)
        {
            this.data = data;
            rows = data.Rows.Cast<DataRow>().ToList();
        }

        internal DataTable Data { get { return data; } }

        internal void SetIndex(string name)
        {
            // An empty name keeps the rows in file order with no key column, so a later MakeKey
            // throws JET_errNoCurrentIndex. ESE would select the primary index instead.
            if (string.IsNullOrEmpty(name)) { keyColumn = null; rows = data.Rows.Cast<DataRow>().ToList(); }
            else
            {
                string column = data.ExtendedProperties["index:" + name] as string;
                if (column == null || !data.Columns.Contains(column)) throw Engine.Error("JET_errIndexNotFound", "no index named " + name + " on " + data.TableName);
                keyColumn = data.Columns[column];
                rows = data.Rows.Cast<DataRow>().OrderBy(r => KeyOf(r[keyColumn]), Comparer<object>.Create(Compare)).ToList();
            }
            key = null;
            position = 0;
        }

        internal void MakeKey(object value)
        {
            if (keyColumn == null) throw Engine.Error("JET_errNoCurrentIndex", "no index is set on " + data.TableName);
            Type type = keyColumn.DataType;
            bool raw = type == typeof(byte[]) || type == typeof(string) || type == typeof(Guid);
            if (value is byte[] bytes) key = raw ? bytes : Engine.FromBytes(type, bytes, Engine.CodePage(keyColumn));
            else key = raw ? Engine.ToBytes(value, 0) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal bool Seek(SeekGrbit grbit)
        {
            if (key == null) throw Engine.Error("JET_errKeyNotMade", "no key was made");
            for (int i = 0; i < rows.Count; i++)
            {
                int c = Compare(KeyOf(rows[i][keyColumn]), key);
                // Any grbit other than SeekGE is treated as an exact match, so SeekGT, SeekLT and
                // SeekLE stop on an equal row or fail. ESE would move past an equal row or to the
                // nearest row on the requested side.
                if (c == 0 || (c > 0 && grbit == SeekGrbit.SeekGE)) { position = i; return true; }
                if (c > 0) break;
            }
            return false;
        }

        internal void MoveBeforeFirst() { position = -1; }

        internal bool MoveNext()
        {
            if (position < rows.Count) position++;
            return position < rows.Count;
        }

        internal DataRow Current
        {
            get
            {
                if (position < 0 || position >= rows.Count) throw Engine.Error("JET_errNoCurrentRecord", "the cursor is not on a record");
                return rows[position];
            }
        }

        // Text, GUID and binary keys compare as their stored bytes; numbers and dates as values.
        private object KeyOf(object value)
        {
            // Text keys compare as raw bytes in the column's code page, so their order and matches
            // are case-sensitive. ESE normalizes text keys, ignoring case by default.
            if (value is string || value is Guid || value is byte[]) return Engine.ToBytes(value, Engine.CodePage(keyColumn));
            return value is DBNull ? null : value;
        }

        private static int Compare(object a, object b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            if (a is byte[] x && b is byte[] y)
            {
                for (int i = 0; i < x.Length && i < y.Length; i++)
                    if (x[i] != y[i]) return x[i].CompareTo(y[i]);
                return x.Length.CompareTo(y.Length);
            }
            return ((IComparable)a).CompareTo(b);
        }
    }
}
