/*
 * Exports an ESENT table as delimited text, builds the list of the database's tables, and supplies
 * static text helpers for mail data. ExportTableToFile scans a table row by row and writes one
 * cell per column, hex-encoding raw values through BytesToHex. ListTables uses the Session and
 * DatabaseId members to read table names, derives a padded table_id for some of them, and stores
 * the result in Tables, LogDirectory and SystemPath. The helpers form chains: DecodeHexSubject
 * runs HexToBytes, BytesToUtf8 and then ExtractPrimaryValue, which trims with trimChars.
 * DecodeDocumentText runs FilterEvenCharsToBytes, then MailboxDecoder, then optionally
 * ConvertDocToText.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using vsplclsapi;
using Microsoft.Isam.Esent.Interop;
using Microsoft.Isam.Esent.Interop.Vista;
using System.Text.RegularExpressions;
using Aspose.Words;
using System.Linq;


namespace Esedb.Mailbox
{
    public partial class EsedbMailboxLoader
    {
        /// <summary>
        /// Characters that ExtractPrimaryValue strips from both ends of a piece with Trim; their
        /// order and the repeated entry do not change what Trim removes.
        /// </summary>
        private static char[] trimChars = new char[] { '�', '\u0018', '\u0004', '\u0008', '\u0006', '\u000B', '\u000E', '\u0010', '\u001D', '\u001C', '\u0001', '\u0005', '"', '\u000F', '\u0013', '\u0015', '\u0012', '\u0002', '\u0015', '\u0011', '\r', '\u0007', '\u0014', '\u000C', '�' };

        /// <summary>
        /// Writes one table to a delimited text file under a.ConversionHelpers.abh() + folderName:
        /// first a header row of column names, then one line per record. Each cell is written
        /// through the a.ConversionHelpers.abl() format string, and a.ConversionHelpers.ge() is the
        /// separator. Every failure is caught inside the method, so it never throws to the caller,
        /// and a failure partway through leaves a partly written file.
        /// </summary>
        public void ExportTableToFile(Session session, JET_DBID dbid, string tableName, string folderName)
        {
            string separator = a.ConversionHelpers.ge();
            // The folder is created only when missing, so an existing folder and its files are
            // kept.
            if (!Directory.Exists(a.ConversionHelpers.abh() + folderName))
            {
                Directory.CreateDirectory(a.ConversionHelpers.abh() + folderName);
            }
            StreamWriter writer = null;
            try
            {
                // The second StreamWriter argument opens the file in append mode, so exporting the
                // same table twice adds a second header and a second copy of the rows to one file.
                writer = new StreamWriter(a.ConversionHelpers.abh() + folderName + a.ConversionHelpers.xc() + tableName + a.ConversionHelpers.abk(), true);
                List<string> colHeader = new List<string>();
                var columns = Microsoft.Isam.Esent.Interop.Api.GetTableColumns(session, dbid, tableName);

                foreach (var columnInfo in columns)
                {
                    colHeader.Add(columnInfo.Name);
                }
                // The header takes its column order from the same columns list that the row loop
                // walks, so header names and cells line up by position.
                writer.WriteLine(string.Join(separator, colHeader.ToArray()));

                using (var table = new Table(session, dbid, tableName, OpenTableGrbit.ReadOnly))
                {
                    try
                    {
                        // This hint to ESENT applies only to this scan; the matching
                        // JetResetTableSequential comes after the last row.
                        Microsoft.Isam.Esent.Interop.Api.JetSetTableSequential(session, table, SetTableSequentialGrbit.None);
                        // Placing the cursor before the first record lets the first TryMoveNext
                        // land on record one, and the while loop ends when it returns false. An
                        // empty table writes only the header.
                        Microsoft.Isam.Esent.Interop.Api.MoveBeforeFirst(session, table);
                        List<string> colvalues = null;

                        while (Microsoft.Isam.Esent.Interop.Api.TryMoveNext(session, table))
                        {
                            try
                            {
                                //set new colvalues for each rows
                                colvalues = new List<string>();
                                
                                // Every case of the switch, including its catch blocks, adds
                                // exactly one entry to colvalues. This keeps each data line at the
                                // same cell count as the header even when a value cannot be read.
                                foreach (var columnInfo in columns)
                                {
                                    var columnid = columnInfo.Columnid;
                                    bool v;
                                    long v2;
                                    double v3;
                                    float v4;
                                    int v5;
                                    string v6, v7;
                                    short v8;
                                    byte? v9;
                                    DateTime? v10;
                                    ushort? v11;
                                    uint? v12;
                                    Guid? v13;

                                    // The retrieval call matches the column type. Fixed-size
                                    // numeric types replace a null column with 0, and text types
                                    // replace it with a.ConversionHelpers.fi(). Nullable types
                                    // (byte, DateTime, ushort, uint, Guid) are passed as they are,
                                    // and string.Format writes a null argument as an empty string.
                                    switch (columnInfo.Coltyp)
                                    {
                                        case JET_coltyp.Bit:
                                            try
                                            {
                                                // A null bit column is written as false. A read
                                                // failure here writes a.ConversionHelpers.abg(),
                                                // while every other type falls back to
                                                // a.ConversionHelpers.fi().
                                                v = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsBoolean(session, table, columnid) ?? false;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.abg()));
                                            }
                                            break;
                                        case JET_coltyp.Currency:
                                        case VistaColtyp.LongLong:
                                            try
                                            {
                                                // Currency and LongLong share this branch because
                                                // both are read as a 64-bit integer.
                                                v2 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsInt64(session, table, columnid) ?? 0;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v2));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.IEEEDouble:
                                            try
                                            {
                                                v3 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsDouble(session, table, columnid) ?? 0;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v3));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.IEEESingle:
                                            try
                                            {
                                                v4 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsFloat(session, table, columnid) ?? 0;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v4));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.Long:
                                            try
                                            {
                                                v5 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsInt32(session, table, columnid) ?? 0;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v5));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.LongText:
                                            try
                                            {
                                                // Columns whose code page is not Unicode are decoded
                                                // with their own code page (1252 for JET_CP.ASCII).
                                                var encoding = columnInfo.Cp == JET_CP.Unicode ? Encoding.Unicode : Encoding.GetEncoding((int)columnInfo.Cp);
                                                // Long text uses the same code-page rule as the Text
                                                // case below.
                                                v6 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsString(session, table, columnid, encoding) ?? a.ConversionHelpers.fi();
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v6));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.Text:
                                            try
                                            {
                                                var encoding = columnInfo.Cp == JET_CP.Unicode ? Encoding.Unicode : Encoding.GetEncoding((int)columnInfo.Cp);
                                                v7 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsString(session, table, columnid, encoding) ?? a.ConversionHelpers.fi();
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v7));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.Short:
                                            try
                                            {
                                                v8 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsInt16(session, table, columnid) ?? 0;
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v8));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.UnsignedByte:
                                            try
                                            {
                                                // A null byte column yields a null byte?, which
                                                // string.Format writes as an empty cell, not as 0.
                                                v9 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsByte(session, table, columnid);
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v9));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case JET_coltyp.DateTime:
                                            try
                                            {
                                                v10 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsDateTime(session, table, columnid);
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v10));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case VistaColtyp.UnsignedShort:
                                            try
                                            {
                                                v11 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsUInt16(session, table, columnid); 
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v11));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case VistaColtyp.UnsignedLong:
                                            try
                                            {
                                                v12 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsUInt32(session, table, columnid); 
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v12));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        case VistaColtyp.GUID:
                                            try
                                            {
                                                v13 = Microsoft.Isam.Esent.Interop.Api.RetrieveColumnAsGuid(session, table, columnid);
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), v13));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            break;
                                        default:
                                            try
                                            {
                                                // Any type not listed above, such as binary columns,
                                                // is written as hex through BytesToHex. If
                                                // RetrieveColumn gives null, BytesToHex returns
                                                // null, which becomes an empty cell.
                                                var objectBytes = Microsoft.Isam.Esent.Interop.Api.RetrieveColumn(session, table, columnid);
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), BytesToHex(objectBytes)));
                                            }
                                            catch
                                            {
                                                colvalues.Add(string.Format(a.ConversionHelpers.abl(), a.ConversionHelpers.fi()));
                                            }
                                            // Nothing follows the switch in the column loop, so
                                            // continue moves to the next column just as break
                                            // would.
                                            continue;
                                    }
                                }

                                // The line is written only after all columns of the row were
                                // collected, so a row is either written whole or not at all.
                                writer.WriteLine(string.Join(separator, colvalues.ToArray()));
                            }
                            //Continue to next row
                            catch
                            {
                                // An exception that escapes the column loop drops only this row,
                                // and the scan goes on with the next record.
                                continue;
                            }
                        }

                        // This runs only after a complete scan. If anything in the scan throws,
                        // the empty catch below skips the reset.
                        Microsoft.Isam.Esent.Interop.Api.JetResetTableSequential(session, table, ResetTableSequentialGrbit.None);
                    }
                    catch
                    {
                    }
                }
                // Closing flushes the buffered lines. An exception before this line reaches the
                // outer catch, which closes the writer if it was created.
                writer.Close();
            }
            catch
            {
                // A failure after the file was opened still closes it.
                writer?.Close();
            }
        }

        /// <summary>
        /// Returns the table list for the open database and also stores it in Tables. The first
        /// entry is always a fixed placeholder named by a.ConversionHelpers.vq(). It is followed by
        /// one entry per ESENT table whose processing did not throw. While walking the names, it
        /// also sets LogDirectory and SystemPath when certain table names are seen.
        /// </summary>
        public List<Esedb_table_info> ListTables()
        {
            List<Esedb_table_info> list = new List<Esedb_table_info>();
            WriteLog(a.ConversionHelpers.abm());
            // This first entry has no real table behind it and no table_id, so callers see it at
            // index 0 before any table.
            Esedb_table_info Esedb_table_info = new Esedb_table_info();
            Esedb_table_info.Table_Name =  a.ConversionHelpers.vq();
            list.Add(Esedb_table_info);

            // Session and DatabaseId must already refer to an open database before this is called.
            foreach (string table_name in Microsoft.Isam.Esent.Interop.Api.GetTableNames(Session, DatabaseId))
            {
                try
                {
                    Esedb_table_info = new Esedb_table_info();
                    Esedb_table_info.Table_Name = table_name;

                    // Only names containing a.ConversionHelpers.xl() get a table_id; all other
                    // entries keep the default value.
                    if (table_name.Contains( a.ConversionHelpers.xl()))
                    {
                        if ((table_name.Contains( a.ConversionHelpers.pm())) || (table_name.Contains( a.ConversionHelpers.abn())) || (table_name.Contains( a.ConversionHelpers.xm())))
                        {
                            // Names containing one of the three markers take parts 1 and 2 of the
                            // dash split, so they need at least two dashes. With fewer, the index
                            // throws, the catch shows the message, and that table is left out of
                            // the list.
                            string[] mlistname = table_name.Split('-');
                            string firstpart = mlistname[1];
                            int firstpart_len = firstpart.Length;
                            string secondpart = mlistname[2];
                            int secondpart_len = secondpart.Length;
                            int combined_len = firstpart_len + secondpart_len;
                            string spaces =  a.ConversionHelpers.fi();
                            // The padding count depends on the first part's length: the loop runs
                            // 15, 16 or 17 minus combined_len times for lengths 1, 2 and 3. For
                            // example, a first part of 2 characters and a second part of 5 give
                            // combined_len 7, and i runs 0 to 8, so nine a.ConversionHelpers.tu()
                            // pieces are appended. A first part of any other length gets no
                            // padding.
                            if (firstpart_len == 1)
                            {
                                for (int i = 0; i <= 14 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            else if (firstpart_len == 2)
                            {
                                for (int i = 0; i <= 15 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            else if (firstpart_len == 3)
                            {
                                for (int i = 0; i <= 16 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            string mlis = firstpart + spaces + secondpart;

                            // An identifier of exactly 15 characters is given one more
                            // a.ConversionHelpers.tu() in front. Other lengths are left as built.
                            if (mlis.Length == 15)
                            {
                                mlis =  a.ConversionHelpers.tu() + mlis;
                            }
                            Esedb_table_info.table_id = mlis;
                        }
                        else
                        {
                            // Without those markers, parts 0 and 1 are used, so at least one dash
                            // is needed. The padding rules are the same as above.
                            string[] mlistname = table_name.Split('-');
                            string firstpart = mlistname[0];
                            int firstpart_len = firstpart.Length;
                            string secondpart = mlistname[1];
                            int secondpart_len = secondpart.Length;
                            int combined_len = firstpart_len + secondpart_len;
                            string spaces =  a.ConversionHelpers.fi();
                            if (firstpart_len == 1)
                            {
                                for (int i = 0; i <= 14 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            else if (firstpart_len == 2)
                            {
                                for (int i = 0; i <= 15 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            else if (firstpart_len == 3)
                            {
                                for (int i = 0; i <= 16 - combined_len; i++)
                                {
                                    spaces +=  a.ConversionHelpers.tu();
                                }
                            }
                            string mlis = firstpart + spaces + secondpart;
                            if (mlis.Length == 15)
                            {
                                mlis =  a.ConversionHelpers.tu() + mlis;
                            }
                            Esedb_table_info.table_id = mlis;
                        }
                    }

                    // An exact, case-sensitive match on the table name sets LogDirectory.
                    if (table_name ==  a.ConversionHelpers.xp())
                    {
                        LogDirectory = a.ConversionHelpers.abo();
                    }

                    // The name is lower-cased before the check, so this match ignores the case of
                    // the table name.
                    if (table_name.ToLower().Contains( a.ConversionHelpers.abp()))
                    {
                        SystemPath = a.ConversionHelpers.fs();
                    }

                    WriteLog( a.ConversionHelpers.abq() + Esedb_table_info.Table_Name);
                    
                    

                    list.Add(Esedb_table_info);
                }
                catch (System.Exception ex)
                {
                    // A failure on one table shows a message box and goes on with the next name.
                    // The failed table is not added because list.Add comes after the failing step.
                    MessageBox.Show(ex.Message);
                }
            }
            // Tables is replaced with the list built here, placeholder entry included.
            Tables = list;

            return list;
        }

        /// <summary>
        /// Checks for an exact, case-sensitive match in addresses, after first reducing address to
        /// the text after its last a.ConversionHelpers.kl() or a.ConversionHelpers.ki() piece. The
        /// marker is searched in the lower-cased address, but the split runs on the original text.
        /// If the marker appears only in another letter case, the split finds nothing and the whole
        /// address is compared.
        /// </summary>
        static bool ContainsAddress(List<string> addresses, string address)
        {
            bool found = false;
            if (address.ToLower().Contains( a.ConversionHelpers.kl()))
            {
                string[] ary;
                ary =address.Split( new [] { a.ConversionHelpers.kl(),  a.ConversionHelpers.ki() }, StringSplitOptions.None);
                address = ary[ary.Length - 1];
            }
            foreach (string aa in addresses)
            {
                // The loop does not stop at the first hit; duplicates in addresses give the same
                // true result.
                if (aa == address)
                {
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the text of every match of the a.ConversionHelpers.abr() pattern, in first-seen
        /// order and without duplicates. Matching ignores case, but the duplicate check does not,
        /// so two matches differing only in case are both kept. No match gives an empty list; a
        /// null text throws from Regex.Match.
        /// </summary>
        static List<string> ExtractUniqueMatches(string text)
        {
            Regex rx = new Regex( a.ConversionHelpers.abr(),
              RegexOptions.Compiled | RegexOptions.IgnoreCase);

            Match m;
            List<string> list = new List<string>();

            for (m = rx.Match(text); m.Success; m = m.NextMatch())
            {
                // List.Contains scans the list for each match, so the cost grows with the square
                // of the number of distinct matches.
                if(!list.Contains(m.Value))
                    list.Add(m.Value);               
            }

            return list;
        }

        /// <summary>
        /// An address counts as valid when the a.ConversionHelpers.abs() pattern matches it and it
        /// does not end with a.ConversionHelpers.sy(). Null or empty input is rejected before the
        /// regex runs.
        /// </summary>
        static bool IsValidAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            Regex reg = new Regex( a.ConversionHelpers.abs());
            return reg.IsMatch(address) && ! address.EndsWith( a.ConversionHelpers.sy());
        }

        /// <summary>
        /// Decodes a hex string into bytes, passes them to MailboxDecoder, and can also convert the
        /// result to plain text with ConvertDocToText. If decoding or conversion fails, the result
        /// is a.ConversionHelpers.fi() or the unconverted decode output.
        /// </summary>
        static string DecodeDocumentText(string hexText, bool convertToText)
        {
            // This call is outside the try blocks, so an odd-length or non-hex input throws to the
            // caller (see FilterEvenCharsToBytes).
            byte[] bytes = FilterEvenCharsToBytes(hexText);
            string result =  a.ConversionHelpers.fi();

            try
            {
                try
                {
                    MailboxDecoder decoder = new MailboxDecoder();

                    // If Decode throws, result keeps its a.ConversionHelpers.fi() start value.
                    result = decoder.Decode(bytes);
                }
                catch
                {
                }

                
            }
            catch
            {
            }
            
            try
            {
                // Conversion runs only on a non-empty decode result, and only when the caller asks
                // for it.
                if (convertToText && !string.IsNullOrEmpty(result))
                {
                    result = ConvertDocToText(result);
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Converts document content to plain text with Aspose.Words. It writes the content to a
        /// temp file, saves that file in text format to a second temp file, and reads it back line
        /// by line. Both paths are fixed by a.ConversionHelpers.fk() and a.ConversionHelpers.fj(),
        /// so every call reuses the same two files and calls must not overlap. If any step throws,
        /// the deletes are skipped and whatever result has gathered so far is returned.
        /// </summary>
        static string ConvertDocToText(string content)
        {
            string result =  a.ConversionHelpers.fi();

            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    string outputPath = Path.Combine(Path.GetTempPath(),  a.ConversionHelpers.fj());
                    string inputPath = Path.Combine(Path.GetTempPath(),  a.ConversionHelpers.fk());

                    // File.WriteAllText writes the content as UTF-8, and the document loader reads
                    // this file from disk.
                    File.WriteAllText(inputPath, content);

                    if (File.Exists(inputPath))
                    {
                        // Loading the input into the document.
                        Aspose.Words.Document doc = new Aspose.Words.Document(inputPath);

                        // Save the document in text format.
                        doc.Save(outputPath, Aspose.Words.SaveFormat.Text);
                    }

                    if (File.Exists(outputPath))
                    {
                        // Empty lines are kept as bare line breaks. Lines containing
                        // a.ConversionHelpers.fl() are dropped entirely. Every kept line gets a
                        // trailing Environment.NewLine, so a non-empty result always ends with
                        // one.
                        string[] lines = File.ReadAllLines(outputPath);

                        if (lines != null)
                        {
                            foreach (var line in lines)
                            {
                                if(string.IsNullOrEmpty(line))
                                {
                                    result += Environment.NewLine;
                                }
                                else if (!line.Contains( a.ConversionHelpers.fl()))
                                {
                                    result += line;
                                    result += Environment.NewLine;
                                }
                            }
                        }
                    }
                    // The temporary copies of the message text are not left behind.
                    File.Delete(inputPath);
                    File.Delete(outputPath);
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Splits on NUL and line-feed characters, drops the empty pieces, and ends each remaining
        /// piece with Environment.NewLine. For example, "ab\0\0cd\n" becomes "ab", NewLine, "cd",
        /// NewLine. A carriage return is not a split character, so "a\r\nb" keeps "a\r" as its
        /// first line. Null or empty input gives an empty string.
        /// </summary>
        static string NormalizeNulNewlines(string text)
        {
            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(text))
            {
                string[] ary = text.Split(new[] { '\0', '\n' });

                foreach (string txtline in ary)
                {
                    if (!string.IsNullOrEmpty(txtline))
                    {
                        builder.Append(txtline);
                        builder.Append(Environment.NewLine);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the text before the first occurrence of any listed separator, skipping leading
        /// separators because empty pieces are removed. Null or empty input returns
        /// a.ConversionHelpers.fi().
        /// </summary>
        static string FirstSegment(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return  a.ConversionHelpers.fi();
            }
            
            // If the text consists only of separators, the split gives an empty array and indexing
            // [0] throws IndexOutOfRangeException to the caller. Listing a.ConversionHelpers.jd()
            // twice does not change the split.
            return text.Split(new string[] {  a.ConversionHelpers.jd(),  a.ConversionHelpers.io(),  a.ConversionHelpers.jd(),  a.ConversionHelpers.rj(),  a.ConversionHelpers.rq(),  a.ConversionHelpers.ii(),  a.ConversionHelpers.rr(),  a.ConversionHelpers.se(),  a.ConversionHelpers.abt() }, StringSplitOptions.RemoveEmptyEntries)[0];
        }

        /// <summary>
        /// Rewrites the body with three replacements, keeps only the pieces matched by the
        /// a.ConversionHelpers.abx() pattern, and returns them one per line. Null or empty input
        /// skips all of this, so the result stays a.ConversionHelpers.fi() before the final
        /// replacement.
        /// </summary>
        static string StripBodyMarkup(string body)
        {
            string result =  a.ConversionHelpers.fi();

            if (!string.IsNullOrEmpty(body))
            {
                // The replacements run in this order, so each one sees the output of the one
                // before. The Contains checks only skip a Replace that would change nothing.
                if (body.Contains( a.ConversionHelpers.ki()))
                {
                    body = body.Replace( a.ConversionHelpers.ki(),  a.ConversionHelpers.abu());
                }

                if(body.Contains( a.ConversionHelpers.yr()))
                {
                    body = body.Replace( a.ConversionHelpers.yr(),  a.ConversionHelpers.abv());
                }

                if (body.Contains( a.ConversionHelpers.re()))
                {
                    body = body.Replace( a.ConversionHelpers.re(),  a.ConversionHelpers.abw());
                }

                Regex regex = new Regex( a.ConversionHelpers.abx(), RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(body);
                StringBuilder sb = new StringBuilder();

                foreach (Match match in matches)
                {
                    string newValue = match.Value;
                    // TrimEnd removes every trailing repeat, and the order matters. "textQM" loses
                    // the M and then the Q, giving "text". "textMQ" keeps the M because the Q is
                    // only removed afterwards, giving "textM".
                    newValue = newValue.TrimEnd('M');
                    newValue = newValue.TrimEnd('Q');
                    newValue = newValue.Trim();

                    // Matches containing a.ConversionHelpers.aby() are left out. AppendLine ends
                    // each kept piece with a line break.
                    if (!newValue.Contains( a.ConversionHelpers.aby()))
                    {
                        sb.AppendLine(newValue);
                    }
                   
                }

                result = sb.ToString();
            }

            // This replacement also runs on an empty result. a.ConversionHelpers.ge() is the same
            // value ExportTableToFile uses as its separator.
            if(result.Contains( a.ConversionHelpers.jq()))
            {
                result = result.Replace( a.ConversionHelpers.jq(),  a.ConversionHelpers.ge());
            }

            return result;
        }

        /// <summary>
        /// Returns the text between the first start marker and the next end marker after it. For
        /// example, "a[b]c" with start "[" and end "]" gives startIndex 2 and endIndex 3, and so
        /// returns "b". If either marker is missing, the result is empty. A null text or marker
        /// throws.
        /// </summary>
        static string ExtractBetween2(string text, string start, string end)
        {
            int startIndex = 0;
            int endIndex = 0;

            if (text.Contains(start) && text.Contains(end))
            {
                startIndex = text.IndexOf(start, 0) + start.Length;
                // Contains checked for end anywhere in the text, but this search starts after
                // start. If end occurs only before start, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException.
                endIndex = text.IndexOf(end, startIndex);
                return text.Substring(startIndex, endIndex - startIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the value of the first header whose trimmed name equals the trimmed name
        /// argument; the comparison is case-sensitive. If none match, it returns
        /// a.ConversionHelpers.fi(). Later headers with the same name are ignored.
        /// </summary>
        static string GetHeaderValue(List<MimeHeader> headers, string name)
        {
            string value= a.ConversionHelpers.fi();

            foreach (MimeHeader mh in headers)
            {
                if(mh.propertyName.Trim() == name.Trim())
                {
                    value = mh.propertyValue;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Formats a Windows FILETIME given as text. With format a.ConversionHelpers.ln(), value is
        /// a decimal number. With a.ConversionHelpers.aaq(), it is hex for eight bytes. Any other
        /// format, an unusable value or any exception returns a.ConversionHelpers.fi().
        /// </summary>
        static string FormatFileTime(string value, string format)
        {
            string result =  a.ConversionHelpers.fi();
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (format ==  a.ConversionHelpers.ln())
                    {
                        // Convert.ToInt64 parses decimal text. long.MaxValue is excluded, and
                        // FromFileTime gives local time, turned into a string with the current
                        // culture's default pattern. A negative value makes FromFileTime throw,
                        // which the catch turns into the fallback.
                        long fileTime = Convert.ToInt64(value);
                        if (!fileTime.Equals(long.MaxValue))
                        {
                            result = DateTime.FromFileTime(fileTime).ToString();
                            return result;
                        }
                    }
                    else if (format ==  a.ConversionHelpers.aaq())
                    {
                        // Exactly 16 hex digits are needed to give 8 bytes; 14 digits give 7 bytes
                        // and fall through to the fallback. BitConverter reads the bytes in the
                        // machine's byte order, and FromFileTimeUtc keeps the time in UTC without
                        // converting it to local time.
                        byte[] bytes = HexToBytes(value);

                        if (bytes.Length == 8)
                        {
                            result = DateTime.FromFileTimeUtc(BitConverter.ToInt64(bytes, 0)).ToString();
                            return result;
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Turns a hex-encoded subject into text: hex to bytes, bytes to UTF-8, then
        /// ExtractPrimaryValue picks the part to keep. A null input gives a null string, and the
        /// Split in ExtractPrimaryValue then throws.
        /// </summary>
        static string DecodeHexSubject(string text)
        {
            text = BytesToUtf8(HexToBytes(text));
            text = ExtractPrimaryValue(text);
            return text;
        }

        /// <summary>
        /// Splits text on three separators (empty pieces dropped) and picks a value. If a piece
        /// equals a.ConversionHelpers.ki(), the pieces on either side are joined between
        /// a.ConversionHelpers.ga() and a.ConversionHelpers.gc(). Otherwise the first piece that is
        /// not empty after trimming trimChars is returned, trimmed.
        /// </summary>
        static string ExtractPrimaryValue(string text)
        {
            int num1 = 0;
            string[] strArray = text.Split(new[] { a.ConversionHelpers.kk(), a.ConversionHelpers.xb(), a.ConversionHelpers.abz() }, StringSplitOptions.RemoveEmptyEntries);
            bool bln = false;

            foreach(string str in strArray)
            {
                if(str ==  a.ConversionHelpers.ki())
                {
                    bln = true;
                    break;
                }

                ++num1;
            }

            if (bln)
            {
                try
                {
                    // Only the piece before the match is trimmed with trimChars; the piece after
                    // it is used as it is.
                    text = strArray[num1 - 1].Trim(trimChars) + a.ConversionHelpers.ga() + strArray[num1 + 1] + a.ConversionHelpers.gc();

                }
                catch
                {
                    // If the matched piece is first (num1 - 1 is -1) or last (num1 + 1 is past the
                    // end), indexing throws and the result is the matched piece itself.
                    text = strArray[num1];
                }
            }
            else
            { 
                num1 = 0;

                // The loop leaves at the first piece that is not empty after trimming, or as soon
                // as indexing throws. An exception falls through to the break after the catch.
                while(true)
                {
                    try
                    {
                        text = strArray[num1];

                        text = text.Trim(trimChars);

                        if (string.IsNullOrEmpty(text))
                        {
                            num1++;
                            // This check does not stop at the end of the array. When num1 equals
                            // the count, the next strArray[num1] throws, the catch falls through
                            // to break, and text keeps the last trimmed, empty piece. If the split
                            // gave no pieces at all, strArray[0] throws first and the original
                            // text is returned unchanged.
                            if (strArray.Count() < num1)
                            {
                                break;
                            }
                            continue;
                        }
                    }
                    catch
                    {
                    }
                    break;
                }
                
            }

            return text;
        }

        /// <summary>
        /// Decodes bytes as UTF-8; null input gives null. Encoding.UTF8 replaces invalid byte
        /// sequences with U+FFFD instead of throwing, so the a.ConversionHelpers.fi() fallback is
        /// reached only by other failures.
        /// </summary>
        static string BytesToUtf8(byte[] bytes)
        {
            try
            {
                if (bytes == null)
                {
                    return null;
                }

                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return  a.ConversionHelpers.fi();
            }
        }

        /// <summary>
        /// Decodes bytes as UTF-16 little-endian; null input gives null. An odd final byte cannot
        /// form a character and is decoded as a replacement character.
        /// </summary>
        static string BytesToUnicode(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Reads two hex digits per byte, in either letter case. Null gives null and an empty
        /// string gives an empty array. An odd length drops the last digit because length rounds
        /// down: "ABC" gives one byte, 0xAB. A non-hex pair throws FormatException.
        /// </summary>
        static byte[] HexToBytes(string hex)
        {
            if (hex == null)
            {
                return null;
            }
            if (hex.Length == 0)
            {
                return new byte[0];
            }

            int length = hex.Length / 2;
            byte[] buffer = new byte[length];
            for (int i = 0; i < length; i++)
            {
                buffer[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return buffer;
        }

        /// <summary>
        /// Same hex parsing as HexToBytes followed by UTF-8 decoding, but with no null check, so a
        /// null hex throws NullReferenceException. An odd last digit is dropped in the same way.
        /// </summary>
        static string HexToUtf8(string hex)
        {
            byte[] array = new byte[hex.Length / 2];
            for (int i = 0; i < array.Length; i=i+1)
            {
                array[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return Encoding.UTF8.GetString(array);
        }

        /// <summary>
        /// Parses a pair of hex digits at each even index 0, 2, 4 and so on. Unlike HexToBytes, an
        /// odd length throws: for "0A1", index 2 asks for two characters where only one remains,
        /// and Substring throws ArgumentOutOfRangeException. An empty string gives an empty array.
        /// </summary>
        static byte[] FilterEvenCharsToBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length).Where(index => index % 2 == 0).Select(index => Convert.ToByte(hex.Substring(index, 2), 16)).ToArray();
        }

        /// <summary>
        /// Returns the first count bytes of the file, or null when the file is not longer than
        /// count. A file of exactly count bytes also gives null because the check is strict. A
        /// missing file throws from File.OpenRead, and both streams are disposed by the using
        /// blocks.
        /// </summary>
        static byte[] ReadFilePrefix(string path, int count)
        {
            byte[] result = null;

            using (FileStream fs = File.OpenRead(path))
            {

                using (BinaryReader reader = new BinaryReader(fs))
                {

                    if (fs.Length > count)
                    {
                        result = reader.ReadBytes(count);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Formats each byte with the a.ConversionHelpers.aca() format and joins them in order. The
        /// builder starts with room for two characters per byte. Null input gives null, which
        /// ExportTableToFile writes as an empty cell.
        /// </summary>
        static string BytesToHex(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            StringBuilder builder = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.AppendFormat( a.ConversionHelpers.aca(), bytes[i]);
            }
            return builder.ToString();
        }
    }

}
