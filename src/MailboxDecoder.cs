/*
 * Turns a byte blob with a 16-byte header into text: a little-endian raw size sits at offset 4 and
 * a magic value at offset 8, and the magic picks how the rest is read. For the compressed magic, a
 * 4096-byte ring dictionary is seeded with a fixed string. Flag bytes then choose, bit by bit from
 * the lowest, between copying one literal byte and copying a run from the ring, and every output
 * byte is also written back into the ring. The uncompressed magic takes the payload as it is, and
 * both paths turn the bytes into text through a StreamReader.
 */
using System;
using System.IO;
using System.Text;

namespace Esedb.Mailbox
{
    public class MailboxDecoder
    {
        private const int DictionarySize = 4096;
        private const int CompressedMagic = 0x75465A4C;
        private const int UncompressedMagic = 0x414C454D;

        /// <summary>
        /// Seeds the start of the ring dictionary; new bytes are written starting right after its
        /// last character.
        /// </summary>
        private string initialDictionary = a.ConversionHelpers.acb();

        public string Decode(byte[] data)
        {
            return Decompress(data);
        }

        private string Decompress(byte[] data)
        {
            ReadLittleEndian(data, 0, 4);
            // The 4-byte value is cast to int without a check, so sizes of 0x80000000 and up
            // become negative and are treated as zero below.
            int rawSize = (int)ReadLittleEndian(data, 4, 8);
            int magic = (int)ReadLittleEndian(data, 8, 12);
            ReadLittleEndian(data, 12, 16);

            if (magic == CompressedMagic)
            {
                // Each two-byte reference expands to at most 17 bytes, so the
                // payload bounds how much output can actually be produced.
                long maxOutputSize = (long)Math.Max(data.Length - 16, 0) * 9;
                // For a 116-byte blob the payload is 100 bytes, giving a cap of 900, so a header
                // claiming 5000 bytes still allocates only 900.
                int outputSize = rawSize < 0 ? 0 : (int)Math.Min(rawSize, maxOutputSize);
                byte[] output = new byte[outputSize];
                int outPos = 0;
                byte[] dictionary = new byte[DictionarySize];
                try
                {
                    // ASCII encoding gives one byte per character, so the copy length matches the
                    // string length; if the copy throws, the ring is left unseeded and decoding
                    // continues.
                    Array.Copy(Encoding.ASCII.GetBytes(initialDictionary), 0, dictionary, 0, initialDictionary.Length);
                }
                catch (Exception)
                {
                }

                int writePos = initialDictionary.Length;
                int inPos = 16;
                // Each pass reads a new flag byte and needs at least three input bytes left, the
                // flag plus one reference; it also ends once the output is full.
                while (inPos < data.Length - 2 && outPos < output.Length)
                {
                    // Each flag byte governs up to eight following items, read from its lowest
                    // bit: 1 means a two-byte reference and 0 means one literal byte.
                    int flags = data[inPos++] & 0xFF;
                    // A reference needs two more input bytes and a literal one, so a stream cut
                    // short ends decoding with the output gathered so far.
                    for (int bit = 0; bit < 8 && outPos < output.Length && inPos + (flags & 1) < data.Length; bit++)
                    {
                        bool isReference = (flags & 1) == 1;
                        flags >>= 1;
                        if (isReference)
                        {
                            int high = data[inPos++] & 0xFF;
                            int low = data[inPos++] & 0xFF;
                            // The offset takes twelve bits and the length the low four plus two,
                            // so bytes 0x12 0x34 give offset 0x123 (291) and length 6.
                            int offset = high << 4 | low >> 4;
                            int length = (low & 0x0F) + 2;
                            // An exception here ends only this reference; the remaining flag bits
                            // keep decoding.
                            try
                            {
                                // Each copied byte is written back into the ring at once, so a
                                // reference that reaches the current write position repeats bytes
                                // it has just produced; both positions wrap at 4096.
                                int readPos = offset;
                                for (int i = 0; i < length && outPos < output.Length; i++)
                                {
                                    output[outPos++] = dictionary[readPos];
                                    dictionary[writePos] = dictionary[readPos];
                                    writePos++;
                                    writePos %= DictionarySize;
                                    readPos++;
                                    readPos %= DictionarySize;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            // Literals enter the ring too, so later references can point back at
                            // them.
                            dictionary[writePos] = data[inPos];
                            writePos++;
                            writePos %= DictionarySize;
                            output[outPos++] = data[inPos++];
                        }
                    }
                }
                return ReadText(output);
            }

            if (magic == UncompressedMagic)
            {
                // No size field or dictionary applies here; everything after the header is the
                // text.
                byte[] content = new byte[data.Length - 16];
                Array.Copy(data, 16, content, 0, data.Length - 16);
                return ReadText(content);
            }

            // Any other magic value ends up here without its payload being decoded.
            return a.ConversionHelpers.fi();
        }

        private string ReadText(byte[] data)
        {
            // StreamReader uses its default UTF-8 encoding with byte-order-mark detection, so a
            // leading BOM can switch the text to another encoding such as UTF-16.
            using (MemoryStream stream = new MemoryStream(data))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Builds the value from byte end-1 down to start, so the lowest address is least
        /// significant: bytes 01 02 03 04 give 0x04030201. Both start and end must lie within the
        /// array.
        /// </summary>
        private long ReadLittleEndian(byte[] data, int start, int end)
        {
            long value = data[end - 1] & 0xFF;
            for (int i = end - 2; i >= start; i--)
            {
                value <<= 8;
                value |= data[i] & 0xFFL;
            }
            return value;
        }
    }
}
