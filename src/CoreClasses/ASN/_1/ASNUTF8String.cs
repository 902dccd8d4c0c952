/*
 * Holds a UTF-8 string as its raw value octets and writes them back out under the UTF8String tag.
 * The string constructor turns its text into UTF-8 bytes once, and the length, encoding and
 * display methods all work from those stored bytes. The display method decodes the bytes and folds
 * certain two-character sequences into single characters before it returns the text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// A container pour an ASNUTF8 string.
    /// </summary>
    public class ASNUTF8String : ASNObject
    {
        public const int kASNAnnotation = DER.TAG_UTF8_STRING;

        public ASNUTF8String(byte[] valueDer)
        {
            init(valueDer);
        }

        // Strings are converted and stored as UTF8.
        public ASNUTF8String(string str)
        {
            valueDer = Encoding.UTF8.GetBytes(str);
            init(valueDer);
        }

        // Return the length of the DER encoding of the value.
        public override long getValueDerLength()
        {
            return valueDer.Length;
        }

        // Return the length of the DER encoding.
        public override long getDerLength()
        {
            try
            {
                Stream baosJ = new MemoryStream();
                long valueLen = getValueDerLength();
                // Only the header size is wanted here, so the tag and length bytes go to a scratch
                // stream that is then discarded. Any tag below 31 gives a header of the same size,
                // e.g. 5 value bytes give 1 + 1 + 5 = 7.
                long tagLenLen = DER.encodeTagAndLength(baosJ, DER.TAG_OCTET_STRING, false, false, valueLen);
                return valueLen + tagLenLen;
            }
            catch (IOException e)
            {
                throw new Exception("IOException baosJ: " + e.Message);
            }
        }

        // Write the DER encoding of 'this' to 'derStream'.
        public override void getEncoded(Stream derStream)
        {
            DER.encodeTagAndLength(derStream, DER.TAG_UTF8_STRING, false, false, getValueDerLength());
            derStream.Write(valueDer, 0, valueDer.Length);
        }

        public bool isString()
        {
            return true;
        }

        // Output implementation for the ASN1 UTF8 String.
        public override string toString(string indent, bool indentFirstLine)
        {
            var buf = new StringBuilder();
            if (indentFirstLine)
            {
                buf.Append(indent);
            }

            var utf8 = Encoding.UTF8.GetString(valueDer);

            // Each pass replaces the first char 200 that has a character after it. The loop ends
            // when no char 200 is left, or when the only one left is the last character, which
            // then stays in the text.
            while (true)
            {
                var position = utf8.IndexOf((char)200);
                if (0 <= position && position < utf8.Length - 1)
                {
                    var t = utf8.ElementAt<char>(position + 1);
                    // A letter outside these six cases leaves t as that letter, so only the char
                    // 200 is dropped, e.g. char 200 followed by 'x' becomes 'x'.
                    switch (t)
                    {
                        case 'a':
                            t = (char)228;
                            break;
                        case 'o':
                            t = (char)246;
                            break;
                        case 'u':
                            t = (char)252;
                            break;
                        case 'A':
                            t = (char)196;
                            break;
                        case 'O':
                            t = (char)214;
                            break;
                        case 'U':
                            t = (char)220;
                            break;
                    }

                    var prefix = utf8.Substring(0, position);
                    // When the pair ends the string there is no suffix; otherwise the text after
                    // the two replaced characters is kept, e.g. 'b' + char 200 + 'a' + 'c' becomes
                    // 'b' + char 228 + 'c'.
                    var suffix = position < utf8.Length - 2 ? utf8.Substring(position + 2) : "";
                    utf8 = prefix + t.ToString() + suffix;
                }
                else
                {
                    break;
                }
            }

            buf.Append(utf8);

            return buf.ToString();
        }
    }
}
