using System;
using System.IO;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 BIT STRING. The content octets are the number of unused bits followed by the bits.
    /// </summary>
    public class ASNBitString : ASNObject
    {
        public ASNBitString(byte[] valueDer)
        {
            init(valueDer);
        }

        public ASNBitString(byte unusedBits, byte[] bits)
        {
            byte[] content = new byte[bits.Length + 1];
            content[0] = unusedBits;
            Array.Copy(bits, 0, content, 1, bits.Length);
            init(content);
        }

        /// <summary>
        /// The bits without the leading unused-bits octet.
        /// </summary>
        public byte[] getValue()
        {
            byte[] bits = new byte[valueDer.Length - 1];
            Array.Copy(valueDer, 1, bits, 0, bits.Length);
            return bits;
        }

        /// <summary>
        /// Bit 0 is the most significant bit of the first octet.
        /// </summary>
        public bool getBit(int bit)
        {
            int octet = 1 + bit / 8;
            return octet < valueDer.Length && (valueDer[octet] & (0x80 >> (bit % 8))) != 0;
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_BIT_STRING);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            StringBuilder buf = new StringBuilder();
            dumpHex(getValue(), buf, indent, indentFirstLine);
            return buf.ToString();
        }
    }
}
