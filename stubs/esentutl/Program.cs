// Stand-in for Windows' `esentutl /mh` (ESE database header dump) in this project: it reads the header
// (DataSet extended properties PageSize and FormatVersion) of a stand-in DataSet-XML database.
using System;
using System.Data;
using System.IO;

namespace EsentUtl
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine();
            Console.WriteLine("Extensible Storage Engine Utilities (stand-in)");
            Console.WriteLine();
            if (args.Length != 2 || !string.Equals(args[0], "/mh", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("Usage: esentutl /mh <database>");
                return 1;
            }
            string path = args[1].Trim('"');
            Console.WriteLine("Initiating FILE DUMP mode...");
            Console.WriteLine("         Database: " + path);
            Console.WriteLine();
            try
            {
                if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
                var data = new DataSet();
                data.ReadXml(path, XmlReadMode.ReadSchema);
                object pageSize = data.ExtendedProperties["PageSize"];
                object formatVersion = data.ExtendedProperties["FormatVersion"];
                if (pageSize == null || formatVersion == null) throw new InvalidDataException("no database header");
                Console.WriteLine("DATABASE HEADER:");
                Console.WriteLine("  Format ulVersion: " + formatVersion);
                Console.WriteLine("        cbDbPage: " + pageSize);
                // The state line is fixed here, whereas esentutl /mh prints the state recorded in
                // the header, such as Dirty Shutdown.
                Console.WriteLine("      State: Clean Shutdown");
                Console.WriteLine();
                Console.WriteLine("Operation completed successfully in 0.0 seconds.");
                return 0;
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("Operation terminated with error -1811 (JET_errFileNotFound, File not found) after 0.0 seconds.");
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Operation terminated with error -1206 (JET_errDatabaseCorrupted, " + ex.Message + ") after 0.0 seconds.");
                return 1;
            }
        }
    }
}
