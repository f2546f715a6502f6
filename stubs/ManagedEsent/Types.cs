// Stand-in for ManagedEsent (the ESE engine) in this project: handle structs, enums and the
// Instance/Session/Table/ColumnInfo/IndexInfo types. A database is a DataSet XML file (see Engine.cs).
using System;
using System.Collections.Generic;

namespace Microsoft.Isam.Esent.Interop
{
    public struct JET_INSTANCE { internal IntPtr Value; }
    public struct JET_SESID { internal IntPtr Value; }
    public struct JET_DBID { internal uint Value; }
    public struct JET_COLUMNID { internal uint Value; }

    public struct JET_TABLEID
    {
        internal IntPtr Value;
        public override string ToString() { return string.Format("JET_TABLEID(0x{0:x})", Value.ToInt64()); }
    }

    public enum JET_coltyp
    {
        Nil = 0, Bit = 1, UnsignedByte = 2, Short = 3, Long = 4, Currency = 5, IEEESingle = 6,
        IEEEDouble = 7, DateTime = 8, Binary = 9, Text = 10, LongBinary = 11, LongText = 12,
    }

    public enum JET_CP { None = 0, Unicode = 1200, ASCII = 1252 }

    public enum JET_wrn { Success = 0 }

    [Flags] public enum OpenTableGrbit { None = 0, ReadOnly = 0x4 }
    [Flags] public enum AttachDatabaseGrbit { None = 0, ReadOnly = 0x1 }
    [Flags] public enum OpenDatabaseGrbit { None = 0, ReadOnly = 0x1 }
    [Flags] public enum MakeKeyGrbit { None = 0, NewKey = 0x1 }
    [Flags] public enum SeekGrbit { SeekEQ = 0x1, SeekGE = 0x8 }
    [Flags] public enum SetTableSequentialGrbit { None = 0 }
    [Flags] public enum ResetTableSequentialGrbit { None = 0 }

    public static class SystemParameters
    {
        internal static int PageSize = 8192;
        public static int DatabasePageSize { get { return PageSize; } set { PageSize = value; } }
    }

    public class InstanceParameters
    {
        internal InstanceParameters() { }
        public bool Recovery { get; set; } = true;
    }

    public class Instance
    {
        private readonly IntPtr handle;
        internal bool Initialized;

        /// <summary>
        /// The name is ignored in this stub, whereas ManagedEsent passes it to the engine when it
        /// creates the instance.
        /// </summary>
        public Instance(string name)
        {
            Parameters = new InstanceParameters();
            handle = Engine.Register(this);
        }

        public InstanceParameters Parameters { get; }
        /// <summary>
        /// Init only sets a flag here, whereas in ManagedEsent it starts the engine instance
        /// through JetInit.
        /// </summary>
        public void Init() { Initialized = true; }
        public void Close() { Engine.Unregister(handle); }
        public static implicit operator JET_INSTANCE(Instance instance) { return new JET_INSTANCE { Value = instance.handle }; }
    }

    public class Session : IDisposable
    {
        private readonly IntPtr handle;
        // Databases attached in this session, by full path.
        internal readonly Dictionary<string, System.Data.DataSet> Attached = new Dictionary<string, System.Data.DataSet>(StringComparer.OrdinalIgnoreCase);

        public Session(JET_INSTANCE instance)
        {
            if (!Engine.Get<Instance>(instance.Value, "JET_errInvalidInstance").Initialized)
                throw Engine.Error("JET_errNotInitialized", "the instance has not been initialised");
            handle = Engine.Register(this);
        }

        public void Dispose() { Engine.Unregister(handle); }
        public static implicit operator JET_SESID(Session session) { return new JET_SESID { Value = session.handle }; }
    }

    public class Table : IDisposable
    {
        private readonly IntPtr handle;

        /// <summary>
        /// The grbit is ignored in this stub, whereas ManagedEsent passes it to JetOpenTable, so
        /// ReadOnly has no effect here.
        /// </summary>
        public Table(JET_SESID sesid, JET_DBID dbid, string name, OpenTableGrbit grbit)
        {
            Engine.Get<Session>(sesid.Value, "JET_errInvalidSesid");
            System.Data.DataTable data = Engine.FindTable(dbid, name);
            Name = data.TableName;
            Cursor = new Cursor(data);
            handle = Engine.Register(this);
        }

        internal Cursor Cursor { get; }
        public string Name { get; }
        public JET_TABLEID JetTableid { get { return new JET_TABLEID { Value = handle }; } }
        public void Dispose() { Engine.Unregister(handle); }
        public static implicit operator JET_TABLEID(Table table) { return table.JetTableid; }
    }

    public sealed class ColumnInfo
    {
        internal ColumnInfo(string name, JET_COLUMNID columnid, JET_coltyp coltyp, JET_CP cp)
        {
            Name = name; Columnid = columnid; Coltyp = coltyp; Cp = cp;
        }

        public string Name { get; }
        public JET_COLUMNID Columnid { get; }
        public JET_coltyp Coltyp { get; }
        public JET_CP Cp { get; }
    }

    public class IndexSegment
    {
        internal IndexSegment(string columnName) { ColumnName = columnName; }
        public string ColumnName { get; }
    }

    public class IndexInfo
    {
        internal IndexInfo(string name, IList<IndexSegment> segments) { Name = name; IndexSegments = segments; }
        public string Name { get; }
        public IList<IndexSegment> IndexSegments { get; }
    }
}

namespace Microsoft.Isam.Esent.Interop.Vista
{
    public static class VistaColtyp
    {
        public const JET_coltyp UnsignedLong = (JET_coltyp)14;
        public const JET_coltyp LongLong = (JET_coltyp)15;
        public const JET_coltyp GUID = (JET_coltyp)16;
        public const JET_coltyp UnsignedShort = (JET_coltyp)17;
    }
}
