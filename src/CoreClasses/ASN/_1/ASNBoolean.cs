/*
 * Wraps BOOLEAN content octets. A decoded object keeps the octets it was read with, so a true that
 * is not 0xFF is written back as it was read. The bool constructor always produces a single octet.
 */
using System.IO;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 BOOLEAN: true is written as 0xFF; any non-zero octet reads as true.
    /// </summary>
    public class ASNBoolean : ASNObject
    {
        public ASNBoolean(byte[] valueDer)
        {
            init(valueDer);
        }

        public ASNBoolean(bool value)
        {
            init(new byte[] { (byte)(value ? 0xFF : 0x00) });
        }

        public bool getValue()
        {
            // Empty content reads as false instead of throwing.
            return valueDer.Length > 0 && valueDer[0] != 0;
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_BOOLEAN);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + (getValue() ? "TRUE" : "FALSE");
        }
    }
}
