/*
 * Reads rows of an ESE table through the ManagedEsent API and turns each column value into text.
 * ReadRowColumns converts one column of the cursor's current record into a Hashtable keyed by the
 * column name, choosing the retrieval call by column type and using an a.ConversionHelpers value
 * when a read throws. ReadTableRows2 opens a table read-only on the shared Session and DatabaseId
 * and walks either every record or the records from a seek point in a named index, calling
 * ReadRowColumns once per requested column per record. ExportTableToFile seeks one record by exact
 * key and appends its name and value lines to a file, repeating the same type switch inline. Read
 * errors are caught and dropped, so callers get partial or empty results rather than exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Isam.Esent.Interop;
using Microsoft.Isam.Esent.Interop.Vista;
using System.IO;
using System.Text;
using vsplclsapi;

namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        // Maps the column name to the column's value as text
        public  Hashtable ReadRowColumns(ColumnInfo column, Table table)
        {
            // The returned table holds at most one entry, keyed by column.Name. ReadTableRows2
            // stores one such table per requested column, so a record becomes a list of
            // single-entry tables in the order of the columns list.
            Hashtable row = new Hashtable();

            // A null table or column yields the empty Hashtable instead of an exception, so a
            // caller looking up the column name finds nothing.
            if(table == null || column == null)
            {
                return row;
            }

            // Every retrieval below reads the cursor's current record, so the caller must position
            // table by a seek or move first. With no current record the retrieval throws, and that
            // case's catch stores the fallback value.
            JET_COLUMNID columnId = column.Columnid;
            string name = column.Name;

            // Without a name there is no key to store the value under, so the column is skipped
            // and the empty table is returned.
            if (name == null)
            {
                return row;
            }


            // Each case picks the ManagedEsent retrieval that matches the column's storage type
            // and formats the result with string.Format and a.ConversionHelpers.tt(). When the
            // read throws, the catch adds a fallback from a.ConversionHelpers under the same name,
            // so a failed read still leaves an entry for the column.
            switch (column.Coltyp)
            {                           
                case JET_coltyp.Bit:
                    {
                        bool value;
                        try
                        {
                            // GetValueOrDefault turns an unset Bit column into false, so a null
                            // value and a stored false produce the same text.
                            bool? retrieved = Api.RetrieveColumnAsBoolean(Session, table, columnId);
                            value= retrieved.GetValueOrDefault();
                            // A bool is rendered by its ToString, giving True or False in the
                            // placeholder.
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), value));
                            break;

                        }
                        catch 
                        {
                            // Only the Bit case falls back to a.ConversionHelpers.abg(). Every
                            // other case in this switch uses a.ConversionHelpers.fi().
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.abg()));
                            break;
                        }                       
                   }

                // ESE stores Currency as an 8-byte signed integer, so it shares the Int64 read
                // with LongLong. The raw integer is written with no decimal scaling applied.
                case JET_coltyp.Currency:
                case VistaColtyp.LongLong:
                    {
                        long value;
                        try
                        {
                            // As with Bit, an unset column becomes 0 here. For example, a null
                            // LongLong column and a stored 0 both format as 0.
                            long ?retrieved = Api.RetrieveColumnAsInt64(Session, table, columnId);
                            value = retrieved.GetValueOrDefault();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), value));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                case JET_coltyp.IEEEDouble:
                    {
                        double value;
                        try
                        {
                            // Doubles and floats go through string.Format without a format
                            // provider, so the current culture chooses the decimal separator in
                            // the text.
                            double? retrieved = Api.RetrieveColumnAsDouble(Session, table, columnId);
                            value = retrieved.GetValueOrDefault();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), value));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                case JET_coltyp.IEEESingle:
                    {
                        float value;
                        try
                        {
                            // An unset float column becomes 0 through GetValueOrDefault, the same
                            // as the other numeric cases.
                            float ?retrieved = Api.RetrieveColumnAsFloat(Session, table, columnId);
                            value = retrieved.GetValueOrDefault();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), value));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }

                    }

                case JET_coltyp.Long:
                    {
                        int value;
                        try
                        {
                            // Long is ESE's 32-bit signed type. A null value again becomes 0
                            // rather than the fallback.
                            int? retrieved = Api.RetrieveColumnAsInt32(Session, table, columnId);
                            value= retrieved.GetValueOrDefault();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), value));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                case JET_coltyp.LongText:
                    {
                        Encoding encoding;
                        string str;
                        try
                        {

                            // JET_CP.Unicode (code page 1200) is UTF-16, as in ExportTableToFile.
                            // Every other code page is decoded with its own
                            // encoding (1252 for JET_CP.ASCII), so bytes above 0x7F keep their
                            // letters.
                            if (column.Cp == JET_CP.Unicode)
                            {
                                encoding = Encoding.Unicode;
                            }
                            else
                            {
                                // Encoding.GetEncoding throws for a code page the runtime does not
                                // provide. That exception lands in the catch below, which stores
                                // the fallback value.
                                encoding = Encoding.GetEncoding((int)column.Cp);
                            }

                            // RetrieveColumnAsString returns null for an unset column, and ??
                            // replaces it with a.ConversionHelpers.fi(). A null text column and a
                            // failed read therefore store the same value.
                            str = Api.RetrieveColumnAsString(Session, table, columnId, encoding) ?? a.ConversionHelpers.fi();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), str));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }               

                // Text uses the same code-page choice and null fallback as LongText. Only the
                // column type that routes here differs.
                case JET_coltyp.Text:
                    {
                        Encoding encoding1;
                        string str1;
                        try
                        {
                            if (column.Cp == JET_CP.Unicode)
                            {
                                encoding1 = Encoding.Unicode;
                            }
                            else
                            {
                                encoding1 = Encoding.GetEncoding((int)column.Cp);
                            }

                            str1 = Api.RetrieveColumnAsString(Session, table, columnId, encoding1) ?? a.ConversionHelpers.fi();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), str1));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                case JET_coltyp.Short:
                    {
                        int @short;
                        try
                        {
                            // The short is widened to int before formatting, which leaves the
                            // printed digits unchanged.
                            short? retrieved = Api.RetrieveColumnAsInt16(Session, table, columnId);
                            @short = retrieved.GetValueOrDefault();
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), @short));
                            break;

                        }
                        catch
                        {

                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }

                    }

                case JET_coltyp.UnsignedByte:
                    {

                        try
                        {
                            // Unlike the numeric cases above, the nullable is formatted as it is.
                            // string.Format renders a null argument as an empty string, so an
                            // unset byte column gives an empty placeholder instead of 0.
                            byte? retrieved = Api.RetrieveColumnAsByte(Session, table, columnId);
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), retrieved));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }                  

                case JET_coltyp.DateTime:
                    {                       
                        try
                        {
                            // When SystemPath equals a.ConversionHelpers.ft(), DateTime columns
                            // are not converted. Their stored bytes go through BytesToHex instead.
                            if (SystemPath == a.ConversionHelpers.ft())
                            {
                                byte[] rawBytes = Api.RetrieveColumn(Session, table, columnId);
                                row.Add(name, string.Format(a.ConversionHelpers.tt(), BytesToHex(rawBytes)));
                                break;
                            }
                            else
                            {
                                // RetrieveColumnAsDateTime reads the stored 8 bytes as an OLE
                                // Automation date. A null column formats as an empty placeholder,
                                // as in the unsigned cases.
                                DateTime? dateTime = Api.RetrieveColumnAsDateTime(Session, table, columnId);
                                row.Add(name, string.Format(a.ConversionHelpers.tt(), dateTime));
                                break;
                            }
                        }
                        catch 
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));                            
                            break;
                        }

                    }

                case VistaColtyp.UnsignedShort:
                    {
                        try
                        {
                            // VistaColtyp types are read with the matching unsigned retrieval. A
                            // null value formats as an empty placeholder here too, not as 0.
                            ushort?  retrieved = Api.RetrieveColumnAsUInt16(Session, table, columnId);
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), retrieved));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                case VistaColtyp.UnsignedLong:
                    {
                        try
                        {
                            // Same handling as UnsignedShort, for the 32-bit unsigned type.
                            uint? retrieved = Api.RetrieveColumnAsUInt32(Session, table, columnId);
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), retrieved));
                            break;

                        }
                        catch
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }

                    }

                case VistaColtyp.GUID:
                    {
                        try
                        {
                            // A null Guid likewise gives an empty placeholder, while a failed read
                            // gives a.ConversionHelpers.fi().
                            Guid? retrieved = Api.RetrieveColumnAsGuid(Session, table, columnId);
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), retrieved));
                            break;

                        }
                        catch 
                        {
                            row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                            break;
                        }
                    }

                // All types without a case, such as Binary and LongBinary, are read as raw bytes
                // and stored through BytesToHex. ExportTableToFile differs here by also passing
                // the hex through HexToUtf8.
                default:

                    try
                    {
                        byte[] bytes = Api.RetrieveColumn(Session, table, columnId);

                        row.Add(name, string.Format(a.ConversionHelpers.tt(), BytesToHex(bytes)));
                        
                        break;
                       
                    }
                    catch
                    {
                        row.Add(name, string.Format(a.ConversionHelpers.tt(), a.ConversionHelpers.fi()));
                        break;
                    }
            }
            
            // Every column type reaches some case or default, so only the early returns above
            // leave row empty.
            return row;
        }
        /// <summary>
        /// Returns one Esedb_Data_Rows per accepted record. Each one holds one single-entry
        /// Hashtable per entry of columns, in the same order. With useIndex false, every record is
        /// read. With useIndex true, the cursor seeks indexName at or after the key built from
        /// keyValue and reads from there to the end of that index.
        /// </summary>
        public List<Esedb_Data_Rows> ReadTableRows2(string tableName, List<ColumnInfo> columns, bool useIndex, string indexName, string keyValue)
        {
            // result stays null unless the table opens, so callers must tell a null result from an
            // empty list.
            List<Esedb_Data_Rows> result = null;
            
            try
            {
                // The using block disposes Table, which closes the cursor even when an inner step
                // throws.
                using (Table table = new Table(Session, DatabaseId, tableName, OpenTableGrbit.ReadOnly))
                {
                    try
                    {
                        // rowColumns is recreated for each record, so every Esedb_Data_Rows gets
                        // its own list.
                        List<Hashtable> rowColumns = null;
                        result = new List<Esedb_Data_Rows>();


                        if (useIndex == true)
                        {

                            try
                            {
                                // Tells ESE the cursor will scan forward, which lets it read pages
                                // ahead of the cursor.
                                Api.JetSetTableSequential(Session, table, SetTableSequentialGrbit.None);


                                // HexToBytes turns keyValue into the bytes for the index's first
                                // key column. The unconverted keyValue string is used again later
                                // in the text comparison.
                                byte[] keyBytes = HexToBytes(keyValue);
                                // The index must be current before MakeKey, because the key is
                                // built for the current index's first column. NewKey starts a
                                // fresh key and drops any earlier one.
                                Api.JetSetCurrentIndex(Session, table, indexName);
                                Api.MakeKey(Session, table, keyBytes, MakeKeyGrbit.NewKey);


                                // SeekGE lands on the first index entry whose key is equal to or
                                // greater than the made key. For example, with entries 5, 7 and 9
                                // and a made key of 6, the cursor lands on 7. When no entry
                                // qualifies, TrySeek returns false and result stays empty.
                                if (Api.TrySeek(Session, table, SeekGrbit.SeekGE))
                                {
                                    ColumnInfo keyColumn = null;

                                    try
                                    {
                                        // A key column is looked up only for the index named by
                                        // a.ConversionHelpers.zw(). It is the first entry of
                                        // columns whose Name equals a.ConversionHelpers.wu(). For
                                        // any other index, keyColumn stays null and no record is
                                        // filtered.
                                        if (indexName == a.ConversionHelpers.zw())
                                        {
                                            foreach (ColumnInfo candidate in columns)
                                            {
                                                if (candidate.Name == a.ConversionHelpers.wu())
                                                {
                                                    keyColumn = candidate;
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                    catch
                                    {

                                    }


                                    // The do/while reads the record the seek landed on before
                                    // TryMoveNext advances. It then continues through every later
                                    // entry of the index until TryMoveNext returns false at the
                                    // end.
                                    do
                                    {
                                        // An Esedb_Data_Rows is built for each visited record, but
                                        // it is added to result only when the record matches.
                                        Esedb_Data_Rows dataRow = new Esedb_Data_Rows();
                                        rowColumns = new List<Hashtable>();

                                        // Records count as matches by default. Only the key check
                                        // below can reject one, and if that check throws, the
                                        // record is kept.
                                        bool isMatch = true;

                                        try
                                        {

                                            if (indexName == a.ConversionHelpers.zw())
                                            {

                                                // When no key column was found, the check is skipped
                                                // and every record from the seek point onward is
                                                // accepted.
                                                if (keyColumn != null)
                                                {
                                                    // ReadRowColumns returns at most the one entry for
                                                    // the key column. The loop over its Keys either
                                                    // finds the wu() entry or leaves currentKey at
                                                    // a.ConversionHelpers.fi().
                                                    Hashtable rowData = ReadRowColumns(keyColumn, table);
                                                    string currentKey = a.ConversionHelpers.fi();
                                                    foreach (string key in rowData.Keys)
                                                    {
                                                        if (key == a.ConversionHelpers.wu())
                                                        {
                                                            // The value is already text from ReadRowColumns and
                                                            // is formatted once more with tt() before the
                                                            // comparison.
                                                            currentKey = string.Format(a.ConversionHelpers.tt(), rowData[key]);
                                                            break;
                                                        }
                                                    }

                                                    // String inequality here is ordinal and
                                                    // case-sensitive, so keyValue must equal the
                                                    // rendered text character for character. For
                                                    // example, a Binary key column is rendered by
                                                    // BytesToHex and must match keyValue exactly in that
                                                    // form. A rejected record is skipped, but the scan
                                                    // continues with the next entry.
                                                    if (currentKey != keyValue)
                                                    {
                                                        isMatch = false;
                                                    }


                                                }
                                            }


                                        }
                                        catch 
                                        {

                                        }



                                        try
                                        {
                                            // dataRow is added only after every requested column
                                            // has been read. If an exception escapes a read, the
                                            // whole record is dropped.
                                            if (isMatch == true)  
                                            {
                                                foreach (ColumnInfo columnInfo in columns)
                                                {

                                                    // The key column, if it is in columns, is read again
                                                    // here along with the others.
                                                    rowColumns.Add(ReadRowColumns(columnInfo, table));
                                                }

                                                dataRow.Rows = rowColumns;

                                                result.Add(dataRow);
                                            }
                                            
                                        }
                                        catch
                                        {
                                        }


                                    } while (Api.TryMoveNext(Session, table));

                                }
                               
                            }
                            catch                        
                            {
                            }                         

                        }
                        else
                        {
                            // Without an index, keyValue and indexName are ignored. The scan
                            // follows the primary index, which a freshly opened table uses, from
                            // the first record to the last.
                            try
                            {
                                Api.JetSetTableSequential(Session, table, SetTableSequentialGrbit.None);
                                // MoveBeforeFirst places the cursor before the first record, so
                                // the first TryMoveNext lands on it. On an empty table,
                                // TryMoveNext returns false at once and result stays an empty
                                // list.
                                Api.MoveBeforeFirst(Session, table);

                                while (Api.TryMoveNext(Session, table))
                                {
                                    // A record whose column reads throw is skipped, and the scan
                                    // carries on with the next record.
                                    try
                                    {
                                        Esedb_Data_Rows dataRow = new Esedb_Data_Rows();
                                        rowColumns = new List<Hashtable>();

                                        foreach (ColumnInfo columnInfo in columns)
                                        {
                                            // Each column is read at the record TryMoveNext just
                                            // reached, in the order given by columns.
                                            rowColumns.Add(ReadRowColumns(columnInfo, table));
                                        }

                                        dataRow.Rows = rowColumns;

                                        result.Add(dataRow);

                                    }
                                    catch
                                    {
                                    }

                                }


                                // Ends the forward-scan hint set before the loop, once the last
                                // record has been read.
                                Api.JetResetTableSequential(Session, table, ResetTableSequentialGrbit.None);


                            }
                            catch 
                            {
                            }
                           

                        }



                    }
                    catch 
                    {                     
                    }
                  
                }
            }
            catch 
            {
            }

            // result is null only when the table could not be opened. Otherwise it is the list of
            // records read before any failure stopped the scan.
            return result;
        }

        // Save the row found at the key to a file on local disk
        public  void ExportTableToFile(Session session, JET_DBID databaseId, string tableName, string folderName, string keyValue, string indexName)
        {

            

            // The output folder is a.ConversionHelpers.abh() followed by folderName, and it is
            // created if missing. This check sits outside the try, so a failure here reaches the
            // caller.
            if (!(Directory.Exists(a.ConversionHelpers.abh() + folderName)))
            {
                Directory.CreateDirectory(a.ConversionHelpers.abh() + folderName);
            }
                // writer is declared outside the try so that the catch can close it when a later
                // step fails.
                StreamWriter writer = null;
                try
                {

                // The path joins abh(), folderName, xc(), tableName, xl(), keyValue and abi(). The
                // true argument opens the file for appending, so exporting the same key again adds
                // to the file instead of replacing it. The file is created even when the seek
                // below finds nothing.
                writer = new StreamWriter(a.ConversionHelpers.abh() + folderName + a.ConversionHelpers.xc() + tableName + a.ConversionHelpers.xl() + keyValue + a.ConversionHelpers.abi(), true);                                    
                    List<string> strs = new List<string>();
                   
                    // GetTableColumns uses the session passed in. Its result is enumerated again
                    // in the value loop below, in the same column order.
                    IEnumerable<ColumnInfo> columns = Api.GetTableColumns(session, databaseId, tableName);

                    foreach (ColumnInfo column in columns)
                    {
                        strs.Add(column.Name);
                    }

                    // The table is opened with the session passed in, but every seek and retrieval
                    // below uses Session. A cursor can only be used in the session that
                    // opened it, so the caller must pass that same session.
                    using (Table table = new Table(session, databaseId, tableName, OpenTableGrbit.ReadOnly))
                    {
                        try
                        {                            
                            // The key is prepared the same way as in ReadTableRows2: bytes from
                            // HexToBytes, index made current, then a fresh key.
                            byte[] jetSeekKeys = HexToBytes(keyValue);
                            Api.JetSetCurrentIndex(Session, table, indexName);
                            Api.MakeKey(Session, table, jetSeekKeys, MakeKeyGrbit.NewKey);

                            // SeekEQ needs an exact key match, so at most the one record at that
                            // key is exported, unlike the SeekGE scan in ReadTableRows2. With no
                            // match, nothing is written and the file keeps its earlier content.
                            if (Api.TrySeek(Session, table, SeekGrbit.SeekEQ))
                            {
                                List<string> values = null;

                                try
                                {
                                    // values gets one line per column. A failure anywhere in this
                                    // block drops the whole record's output, because nothing is
                                    // written until the loop ends.
                                    values = new List<string>();

                                    foreach (ColumnInfo column in columns)
                                    {
                                        // Each line is built with string.Format from
                                        // a.ConversionHelpers.abj(), column.Name and the value.
                                        // The name and value therefore share one formatted string,
                                        // whereas ReadRowColumns keys the value by name.
                                        JET_COLUMNID columnid = column.Columnid;
                                          switch (column.Coltyp)
                                        {

                                            case JET_coltyp.Bit:
                                                {
                                                    bool flag;
                                                    try
                                                    {
                                                        // An unset Bit column becomes false through
                                                        // GetValueOrDefault, as in ReadRowColumns.
                                                        bool? nullable = Api.RetrieveColumnAsBoolean(Session, table, columnid);
                                                        flag = nullable.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, flag));

                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        // As in ReadRowColumns, the Bit fallback is
                                                        // a.ConversionHelpers.abg() and not fi().
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.abg()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.Currency:
                                            case VistaColtyp.LongLong:
                                                {
                                                    long num;
                                                    
                                                    try
                                                    {

                                                        // Currency shares the 8-byte integer read with
                                                        // LongLong. A null value becomes 0, not the
                                                        // fallback.
                                                        long? nullable1 = Api.RetrieveColumnAsInt64(Session, table, columnid);
                                                        num = nullable1.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, num));


                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.IEEEDouble:
                                                {
                                                    double num1;                                                   

                                                    try
                                                    {

                                                        // Double and float values are written with
                                                        // current-culture formatting, since no format
                                                        // provider is passed.
                                                        double? nullable2 = Api.RetrieveColumnAsDouble(Session, table, columnid);
                                                        num1 = nullable2.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, num1));


                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.IEEESingle:
                                                {
                                                    float num2;

                                                    try
                                                    {

                                                        float? nullable3 = Api.RetrieveColumnAsFloat(Session, table, columnid);
                                                        num2 = nullable3.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, num2));


                                                        break;

                                                    }
                                                    catch
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.Long:
                                                {
                                                    int num3;

                                                    try
                                                    {

                                                        // A null Long column writes 0, the same text as a
                                                        // stored 0.
                                                        int? nullable4 = Api.RetrieveColumnAsInt32(Session, table, columnid);
                                                        num3 = nullable4.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, num3));

                                                        break;

                                                    }
                                                    catch
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.LongText:
                                                {
                                                    Encoding encoding;
                                                    string value;

                                                    try
                                                    {
                                                        // The code-page choice and null fallback match the
                                                        // LongText case of ReadRowColumns.
                                                        if (column.Cp == JET_CP.Unicode)
                                                        {
                                                            encoding = Encoding.Unicode;
                                                        }
                                                        else
                                                        {
                                                            encoding = Encoding.GetEncoding((int)column.Cp);
                                                        }

                                                        value = Api.RetrieveColumnAsString(Session, table, columnid, encoding) ?? a.ConversionHelpers.fi();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, value));


                                                        break;

                                                    }
                                                    catch
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }
                                            case JET_coltyp.Text:
                                                {
                                                    Encoding encoding1;
                                                    string value1;

                                                    try
                                                    {
                                                        // Text uses the same handling as LongText just
                                                        // above.
                                                        if (column.Cp == JET_CP.Unicode)
                                                        {
                                                            encoding1 = Encoding.Unicode;
                                                        }
                                                        else
                                                        {
                                                            encoding1 = Encoding.GetEncoding((int)column.Cp);
                                                        }

                                                        value1 = Api.RetrieveColumnAsString(Session, table, columnid, encoding1) ?? a.ConversionHelpers.fi();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, value1));


                                                        break;

                                                    }
                                                    catch
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.Short:
                                                {
                                                    short num4;

                                                    try
                                                    {

                                                        // Here the value stays a short when formatted,
                                                        // unlike the widening to int in ReadRowColumns. The
                                                        // printed digits are the same.
                                                        short? nullable5 = Api.RetrieveColumnAsInt16(Session, table, columnid);
                                                        num4 = nullable5.GetValueOrDefault();
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, num4));

                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.UnsignedByte:
                                                {

                                                    try
                                                    {

                                                        // The nullable is formatted directly, so an unset
                                                        // byte column writes the name with an empty value in
                                                        // place of 0.
                                                        byte? nullable6 = Api.RetrieveColumnAsByte(Session, table, columnid);
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, nullable6));


                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case JET_coltyp.DateTime:
                                                {
                                                     try
                                                    {

                                                        // The same SystemPath test as in ReadRowColumns
                                                        // chooses between the raw hex bytes and a converted
                                                        // DateTime.
                                                        if (SystemPath == a.ConversionHelpers.ft())
                                                        {
                                                            byte[] bytes = Api.RetrieveColumn(Session, table, columnid);
                                                            // This branch reaches the break after the if/else
                                                            // rather than one inside it. Both branches leave the
                                                            // switch after adding exactly one line.
                                                            values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, BytesToHex(bytes)));                                                            

                                                        }
                                                        else
                                                        {
                                                            // A null DateTime formats as an empty value, while a
                                                            // read that throws writes a.ConversionHelpers.fi().
                                                            DateTime? nullable8 = Api.RetrieveColumnAsDateTime(Session, table, columnid);
                                                            values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, nullable8));
                                                            break;
                                                        }

                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case VistaColtyp.UnsignedShort:
                                                {                                                    

                                                    try
                                                    {

                                                        // Unsigned columns pass their nullable straight to
                                                        // string.Format, so null gives an empty value here,
                                                        // as in ReadRowColumns.
                                                        ushort? nullable9 = Api.RetrieveColumnAsUInt16(Session, table, columnid);
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, nullable9));

                                                        break;

                                                    }

                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            case VistaColtyp.UnsignedLong:
                                                {

                                                    try
                                                    {

                                                        // Same handling as UnsignedShort, for the 32-bit
                                                        // unsigned type.
                                                        uint? nullable10 = Api.RetrieveColumnAsUInt32(Session, table, columnid);
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, nullable10));

                                                        break;

                                                    }

                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }
                                           
                                            case VistaColtyp.GUID:
                                                {
                                                    
                                                    try
                                                    {

                                                        // A null Guid writes an empty value. A failed read
                                                        // writes the fi() fallback.
                                                        Guid? nullable11 = Api.RetrieveColumnAsGuid(Session, table, columnid);
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, nullable11));

                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                                }

                                            default:
                                                

                                                    try
                                                    {
                                                        byte[] bytes = Api.RetrieveColumn(Session, table, columnid);

                                                        // Raw columns go through BytesToHex and then
                                                        // HexToUtf8, whereas ReadRowColumns stores the
                                                        // BytesToHex output directly.
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, HexToUtf8(BytesToHex(bytes))));


                                                        break;

                                                    }
                                                    catch 
                                                    {
                                                        values.Add(string.Format(a.ConversionHelpers.abj(), column.Name, a.ConversionHelpers.fi()));

                                                        break;
                                                    }
                                           
                                            
                                        }
                                    }

                                    // The column lines are joined with Environment.NewLine, and
                                    // WriteLine adds one more break. For example, three columns
                                    // produce three lines followed by a line break, so the next
                                    // appended export starts on a new line.
                                    writer.WriteLine(string.Join(Environment.NewLine, values.ToArray()));

                                }
                                catch 
                                {


                                }

                            }
                        }
                        catch 
                        {
                        }

                    }
                    // Close flushes buffered text to the file. It runs only when no exception
                    // escaped the block above; otherwise the catch below closes the writer.
                    writer.Close();
                }
                catch 
                {
                    // A failure after the file was opened still closes it.
                    writer?.Close();
                }
            
        }
      

    }
}
