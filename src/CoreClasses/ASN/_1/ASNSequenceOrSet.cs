/*
 * Holds the components of a SEQUENCE or SET in a list and builds its encoding on demand.
 * getEncoded concatenates the components' encodings and wraps them under the constructed SEQUENCE
 * or SET tag. The decoding constructors split content octets into components by calling DER.decode
 * until the input is used up. Components keep the order in which they were added or read.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses
{
    /// <summary>
    /// An ASN.1 SEQUENCE or SET: an ordered list of components.
    /// </summary>
    public class ASNSequenceOrSet : ASNObject, ASNConstructedType
    {
        /// <summary>
        /// Pass these to the constructors as isSequence; they are plain bools, so true means
        /// SEQUENCE and false means SET.
        /// </summary>
        public const bool SEQUENCE = true;
        public const bool SET = false;

        private readonly List<ASNObject> components = new List<ASNObject>();
        private readonly bool isSequence;

        public ASNSequenceOrSet(bool isSequence)
        {
            this.isSequence = isSequence;
        }

        /// <summary>
        /// Decodes every component in the content octets 'valueDer'.
        /// </summary>
        public ASNSequenceOrSet(byte[] valueDer, bool isSequence) : this(isSequence)
        {
            MemoryStream derStream = new MemoryStream(valueDer);
            // The loop relies on each DER.decode call moving the stream past exactly one encoded
            // component; otherwise it would not reach the end.
            while (derStream.Position < derStream.Length)
            {
                components.Add(DER.decode(derStream));
            }
        }

        /// <summary>
        /// Reads valueDerStreamLen octets from the stream before decoding. The length is cast to
        /// int, so it must stay below 2^31.
        /// </summary>
        public ASNSequenceOrSet(Stream valueDerStream, long valueDerStreamLen, bool isSequence)
            : this(new BinaryReader(valueDerStream).ReadBytes((int)valueDerStreamLen), isSequence)
        {
        }

        public void addComponent(ASNObject component)
        {
            components.Add(component);
        }

        /// <summary>
        /// Returns null for an index past the last component.
        /// </summary>
        public ASNObject getComponentAt(int index)
        {
            return index < components.Count ? components[index] : null;
        }

        public void replaceComponentAt(ASNObject component, int index)
        {
            components[index] = component;
        }

        public int size()
        {
            return components.Count;
        }

        /// <summary>
        /// The content octets: the encodings of all components, one after the other.
        /// </summary>
        public new byte[] getValueDer()
        {
            // Hides the base version, which strips tag and length from getEncoded. Both yield the
            // same octets, because this class's getEncoded is built from this method.
            MemoryStream derStream = new MemoryStream();
            foreach (ASNObject component in components)
            {
                component.getEncoded(derStream);
            }
            return derStream.ToArray();
        }

        public override void getEncoded(Stream derStream)
        {
            byte[] value = getValueDer();
            // The constructed flag is true here, while the primitive types pass false.
            DER.encodeTagAndLength(derStream, isSequence ? DER.TAG_SEQUENCE : DER.TAG_SET, false, true, value.Length);
            derStream.Write(value, 0, value.Length);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            StringBuilder buf = new StringBuilder();
            if (indentFirstLine)
            {
                buf.Append(indent);
            }
            buf.Append(isSequence ? "SEQUENCE {\n" : "SET {\n");
            foreach (ASNObject component in components)
            {
                // A null component is printed as <null> rather than failing.
                buf.Append(component == null ? indent + "    <null>" : component.toString(indent + "    ", true));
                buf.Append('\n');
            }
            buf.Append(indent);
            buf.Append('}');
            return buf.ToString();
        }
    }
}
