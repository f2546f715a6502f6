using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using a;
using Esedb.Mailbox;
using Microsoft.Isam.Esent.Interop;

namespace Esedb.Mailbox.Tests
{
    /// <summary>
    /// Test helper: builds stand-in database files (a DataSet written with its schema, as the
    /// ManagedEsent stand-in reads them) and opens them the way OpenDatabase does after its key
    /// check, handing the handles to the loader through its public properties.
    /// </summary>
    internal static class TestDb
    {
        public static DataSet New(int pageSize)
        {
            DataSet data = new DataSet("db");
            data.ExtendedProperties["PageSize"] = pageSize.ToString();
            data.ExtendedProperties["FormatVersion"] = "0x620,20";
            return data;
        }

        public static DataTable Table(DataSet data, string name, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns)
            {
                table.Columns.Add(column, typeof(string));
            }
            return table;
        }

        /// <summary>Adds a column; coltyp names the JET type where the DataType can't tell.</summary>
        public static DataColumn Column(DataTable table, string name, Type type, string coltyp = null, int cp = 0)
        {
            DataColumn column = table.Columns.Add(name, type);
            if (coltyp != null)
            {
                column.ExtendedProperties["coltyp"] = coltyp;
            }
            if (cp != 0)
            {
                column.ExtendedProperties["cp"] = cp.ToString();
            }
            return column;
        }

        public static void Index(DataTable table, string index, string keyColumn)
        {
            table.ExtendedProperties["index:" + index] = keyColumn;
        }

        public static string Save(DataSet data)
        {
            string path = Path.Combine(TempFolder(), "mailbox.edb");
            data.WriteXml(path, XmlWriteMode.WriteSchema);
            return path;
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "esedb-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Opens the file as OpenDatabase does once the key is accepted: the page size and the
        /// layout flags, an Instance with recovery off, a Session, attach and open read-only, then
        /// ListTables.
        /// </summary>
        public static EsedbMailboxLoader Open(DataSet data)
        {
            int pageSize = int.Parse((string)data.ExtendedProperties["PageSize"]);
            string path = Save(data);
            EsedbMailboxLoader loader = new EsedbMailboxLoader();
            loader.FolderTree = new TreeView();
            loader.LogFilePath = Path.Combine(TempFolder(), "loader.log");
            loader.TempDirectory = Path.Combine(TempFolder(), "temp");
            loader.OutputDirectory = Path.Combine(TempFolder(), "output");
            loader.DatabasePath = path;
            loader.PageSize = pageSize;
            loader.LogDirectory = ConversionHelpers.fp();
            loader.SystemPath = pageSize == 4096 ? ConversionHelpers.fq() : pageSize == 8192 ? ConversionHelpers.fr()
                : pageSize == 16384 ? ConversionHelpers.fs() : ConversionHelpers.ft();
            SystemParameters.DatabasePageSize = pageSize;
            Instance instance = new Instance("tests");
            instance.Parameters.Recovery = false;
            instance.Init();
            Session session = new Session(instance);
            Api.JetAttachDatabase(session, path, AttachDatabaseGrbit.ReadOnly);
            JET_DBID dbid;
            Api.JetOpenDatabase(session, path, null, out dbid, OpenDatabaseGrbit.ReadOnly);
            loader.Instance = instance;
            loader.Session = session;
            loader.DatabaseId = dbid;
            loader.IsOpen = true;
            loader.ListTables();
            return loader;
        }

        public static byte[] Hex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
