/*
 * Splits a string into consecutive substrings of one fixed length.
 */
using System.Collections.Generic;
using System.Linq;

namespace Esedb.Mailbox
{
    public static class StringExtensions
    {
        public static IEnumerable<string> Chunk(
            this string source,
            int chunkSize
        )
        {
            if (string.IsNullOrEmpty(source) || chunkSize < 1) throw new System.ArgumentException();

            // Integer division drops any remainder: length 10 with chunkSize 3 gives three chunks,
            // and the last character is lost.
            return Enumerable.Range(0, source.Length / chunkSize).Select(index => source.Substring(index * chunkSize, chunkSize));
        }
    }
}
