/*
 * Converts text content to plain text with Aspose.Words. It writes the content to a temporary
 * file, loads it as a Document, saves it in the text format and reads the result back line by
 * line. Blank lines become line breaks, and lines containing the ConversionHelpers.fl() marker are
 * dropped.
 */
using Aspose.Words;
using System;
using System.IO;
using a;

namespace Esedb.Mailbox
{
    public class DocumentTextConverter
    {
        public static string ConvertDocumentToText(string content)
        {
            // The result starts from ConversionHelpers.fi(). It is returned unchanged when content
            // is null or empty, or when a failure happens before any line is appended.
            string result = ConversionHelpers.fi();

            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    string outputPath = Path.Combine(Path.GetTempPath(), ConversionHelpers.fj());
                    string inputPath = Path.Combine(Path.GetTempPath(), ConversionHelpers.fk());
                    File.WriteAllText(inputPath, content);
                    if (File.Exists(inputPath))
                    {
                        new Document(inputPath).Save(outputPath, SaveFormat.Text);
                    }

                    if (File.Exists(outputPath))
                    {
                        string[] lines = File.ReadAllLines(outputPath);

                        if (lines != null)
                        {
                            foreach (string line in lines)
                            {
                                if (string.IsNullOrEmpty(line))
                                {
                                    result += Environment.NewLine;
                                }
                                else if (!line.Contains(ConversionHelpers.fl()))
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
            catch { }

            // The empty catch swallows every exception, so the caller gets whatever lines were
            // appended before the failure.
            return result;
        }
    }
}
