/*
 * Wraps INTEGER content octets and converts them to and from the library BigInteger. Its byte
 * arrays are already big-endian two's complement, so the octets pass through unchanged in both
 * directions.
 */
using System.IO;
using GalroTo.Utilities.Mathematics;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 INTEGER: big-endian two's complement content octets.
    /// </summary>
    public class ASNInteger : ASNObject
    {
        public const int kASNAnnotation = DER.TAG_INTEGER;

        public ASNInteger(byte[] valueDer)
        {
            init(valueDer);
        }

        public ASNInteger(BigInteger value)
        {
            // toByteArray gives the minimal form, so 128 becomes 00 80, which is the DER INTEGER
            // content.
            init(value.toByteArray());
        }

        public BigInteger getValue()
        {
            return new BigInteger(valueDer);
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_INTEGER);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + getValue();
        }
    }
}
