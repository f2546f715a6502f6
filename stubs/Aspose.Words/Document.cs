// Stand-in for Aspose.Words in this project: the licensed library is not available here. Only
// what the library code calls is provided: load a file (RTF, HTML or plain text, told apart by
// content) and save its plain text, one line a paragraph, as UTF-8.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Aspose.Words
{
    /// <summary>
    /// Text is the only member here, while Aspose.Words defines many save formats; Save below
    /// ignores whichever value it is given.
    /// </summary>
    public enum SaveFormat { Text }

    public class Document
    {
        private readonly string _text;

        public Document(string fileName)
        {
            string content = File.ReadAllText(fileName);
            // Only RTF and HTML are recognised. Anything else is kept as its raw characters,
            // including a binary format such as DOCX or DOC that Aspose.Words would parse.
            if (content.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal)) _text = RtfToText(content);
            else if (Regex.IsMatch(content, @"<html|<body|<br\b|</[a-z][a-z0-9]*\s*>", RegexOptions.IgnoreCase)) _text = HtmlToText(content);
            else _text = content;
        }

        /// <summary>Writes the plain text; SaveFormat.Text is the only format.</summary>
        public void Save(string fileName, SaveFormat saveFormat)
        {
            File.WriteAllText(fileName, _text, new UTF8Encoding(false));
        }

        // Groups whose content is not document text.
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string> {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "object", "fldinst", "listtable",
            "listoverridetable", "filetbl", "revtbl", "rsidtbl", "generator", "themedata", "datastore",
            "colorschememapping", "latentstyles", "xmlnstbl", "header", "headerl", "headerr", "headerf",
            "footer", "footerl", "footerr", "footerf", "footnote", "nonshppict" };
        private static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> {
            { "par", "\n" }, { "line", "\n" }, { "row", "\n" }, { "tab", "\t" }, { "cell", "\t" },
            { "emdash", "\u2014" }, { "endash", "\u2013" }, { "bullet", "\u2022" }, { "lquote", "\u2018" },
            { "rquote", "\u2019" }, { "ldblquote", "\u201C" }, { "rdblquote", "\u201D" } };

        private static string RtfToText(string rtf)
        {
            Encoding ansi;
            try { ansi = Encoding.GetEncoding(1252); } catch { ansi = Encoding.GetEncoding(28591); }
            var sb = new StringBuilder();
            var stack = new Stack<(bool skip, int uc)>();
            bool skip = false; int uc = 1, fallback = 0;
            Action<string> emit = s => { if (skip) return; if (fallback > 0) { fallback--; return; } sb.Append(s); };
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { stack.Push((skip, uc)); fallback = 0; }
                else if (c == '}') { if (stack.Count > 0) (skip, uc) = stack.Pop(); fallback = 0; }
                else if (c == '\r' || c == '\n') { }
                else if (c != '\\') emit(c.ToString());
                else if (++i >= rtf.Length) break;
                else if (rtf[i] == '\\' || rtf[i] == '{' || rtf[i] == '}') emit(rtf[i].ToString());
                else if (rtf[i] == '*') skip = true;
                else if (rtf[i] == '~') emit("\u00A0");
                else if (rtf[i] == '_') emit("\u2011");
                else if (rtf[i] == '\r' || rtf[i] == '\n') { fallback = 0; emit("\n"); }
                else if (rtf[i] == '\'' && i + 2 < rtf.Length)
                {
                    // Hex escapes are always decoded with code page 1252 here, whatever \ansicpg
                    // or font charset the RTF declares, whereas Aspose.Words takes the declared
                    // code page into account.
                    if (byte.TryParse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, null, out byte b)) emit(ansi.GetString(new[] { b }));
                    i += 2;
                }
                else if (char.IsLetter(rtf[i]))
                {
                    int start = i;
                    while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                    string word = rtf.Substring(start, i - start);
                    int numStart = i;
                    if (i < rtf.Length && rtf[i] == '-') i++;
                    while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                    int? arg = i > numStart && rtf[i - 1] != '-' ? int.Parse(rtf.Substring(numStart, i - numStart)) : (int?)null;
                    if (i >= rtf.Length || rtf[i] != ' ') i--; // a space delimiter belongs to the word
                    if (SkippedDestinations.Contains(word)) skip = true;
                    else if (word == "uc") uc = arg ?? 1;
                    else if (word == "u" && arg.HasValue)
                    {
                        fallback = 0;
                        emit(((char)(arg.Value < 0 ? arg.Value + 65536 : arg.Value)).ToString());
                        if (!skip) fallback = uc;
                    }
                    else if (Symbols.TryGetValue(word, out string s)) { fallback = 0; emit(s); }
                }
                // other control symbols (\- optional hyphen, \| ...) are dropped
            }
            return sb.ToString();
        }

        private static string HtmlToText(string html)
        {
            const RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            string s = Regex.Replace(html, @"<!--.*?-->|<(script|style|head)\b.*?</\1\s*>", "", o);
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<br\b[^>]*>|</(p|div|tr|li|h[1-6])\s*>", "\n", o);
            s = Regex.Replace(s, @"<[^>]*>", "", o);
            s = WebUtility.HtmlDecode(s).Replace('\u00A0', ' ');
            return Regex.Replace(s, @"[ \t]*\n[ \t]*", "\n").Trim(' ');
        }
    }
}
