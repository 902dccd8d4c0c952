using System;
using System.IO;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// Marks the ASN.1 types whose encoding is constructed (SEQUENCE, SET and the structures
    /// built on them), so a tagged object around them sets the constructed bit.
    /// </summary>
    public interface ASNConstructedType
    {
    }

    /// <summary>
    /// Base of all ASN.1 objects. valueDer holds the DER content octets, without tag and length.
    /// </summary>
    public abstract class ASNObject
    {
        protected byte[] valueDer;

        protected Stream valueDerStream;

        protected void init(byte[] valueDer)
        {
            this.valueDer = valueDer;
        }

        protected void init(Stream valueDerStream)
        {
            this.valueDerStream = valueDerStream;
        }

        /// <summary>
        /// Writes tag, length and content octets to the stream.
        /// </summary>
        public abstract void getEncoded(Stream derStream);

        public abstract string toString(string indent, bool indentFirstLine);

        /// <summary>
        /// Length of the content octets.
        /// </summary>
        public virtual long getValueDerLength()
        {
            return getValueDer().Length;
        }

        /// <summary>
        /// Length of the complete encoding: tag, length and content octets.
        /// </summary>
        public virtual long getDerLength()
        {
            return getEncoded().Length;
        }

        /// <summary>
        /// Writes 'tag', the length and valueDer, for the primitive types.
        /// </summary>
        protected void getEncoded(Stream derStream, int tag)
        {
            DER.encodeTagAndLength(derStream, tag, false, false, valueDer.Length);
            derStream.Write(valueDer, 0, valueDer.Length);
        }

        public byte[] getEncoded()
        {
            MemoryStream derStream = new MemoryStream();
            getEncoded(derStream);
            return derStream.ToArray();
        }

        /// <summary>
        /// The content octets: the complete encoding with its tag and length octets removed.
        /// </summary>
        public byte[] getValueDer()
        {
            byte[] der = getEncoded();
            int pos = 1;
            if ((der[0] & 0x1F) == 0x1F)
            {
                while ((der[pos++] & 0x80) == 0x80)
                {
                }
            }
            int lengthOctet = der[pos++];
            if ((lengthOctet & 0x80) == 0x80)
            {
                pos += lengthOctet & 0x7F;
            }
            byte[] value = new byte[der.Length - pos];
            Array.Copy(der, pos, value, 0, value.Length);
            return value;
        }

        public string toString()
        {
            return toString("", false);
        }

        public bool isString()
        {
            return this is ASNUTF8String || this is ASNIA5OrVisibleOrNumericString || this is ASNBMPString;
        }

        /// <summary>
        /// Two objects are equal when their DER encodings are.
        /// </summary>
        public bool equals(object other)
        {
            return other is ASNObject && ArrayUtil.areEqual(getEncoded(), ((ASNObject)other).getEncoded());
        }

        public override bool Equals(object other)
        {
            return equals(other);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in getEncoded())
            {
                hash = hash * 31 + b;
            }
            return hash;
        }

        public override string ToString()
        {
            return toString();
        }

        /// <summary>
        /// Appends the data as hex, 16 octets a line; every line after the first is indented.
        /// </summary>
        public static void dumpHex(byte[] data, StringBuilder buf, string indent, bool indentFirstLine)
        {
            if (indentFirstLine)
            {
                buf.Append(indent);
            }
            if (data == null)
            {
                buf.Append("<null>");
                return;
            }
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                {
                    buf.Append(i % 16 == 0 ? "\n" + indent : " ");
                }
                buf.Append(data[i].ToString("X2"));
            }
        }
    }
}
