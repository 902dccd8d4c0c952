/*
 * Keeps BMPString content octets exactly as given and writes them back unchanged under the
 * BMPString tag. Only toString reads them, as big-endian UTF-16 text after the optional indent.
 */
using System.IO;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 BMPString: UTF-16 big-endian text.
    /// </summary>
    public class ASNBMPString : ASNObject
    {
        public ASNBMPString(byte[] valueDer)
        {
            init(valueDer);
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_BMP_STRING);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + Encoding.BigEndianUnicode.GetString(valueDer);
        }
    }
}
