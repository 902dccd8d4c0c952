using System.IO;
using GalroTo.Utilities.Mathematics;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 ENUMERATED: encoded like an INTEGER under its own tag, and kept a type of its own.
    /// </summary>
    public class ASNEnumerated : ASNObject
    {
        public ASNEnumerated(byte[] valueDer)
        {
            init(valueDer);
        }

        public ASNEnumerated(BigInteger value)
        {
            init(value.toByteArray());
        }

        public BigInteger getValue()
        {
            return new BigInteger(valueDer);
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_ENUMERATED);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + "ENUMERATED " + getValue();
        }
    }
}
