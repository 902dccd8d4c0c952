using System;
using System.IO;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// A ASNTaggedObject will be chosen if a CHOICE structure contains
    /// a tagged value OR if a SEQUENCE or SET strucure contains a 
    /// tagge element. all other DERObjects will be decoded in to the corresponding
    /// ASNXXX object.
    /// </summary>
    public class ASNTaggedObject : ASNObject
    {
        // Values of outerTag according to CLASS.
        // These are tags in the range of 0-30. Tags > 30 are not
        // supported (and not used in ElleBex ID).
        private readonly int outerTag;

        // Tag in range 0-30.
        private int innerTag;

        // Primitive or constructed, depending in the class and value of the content.
        private ASNObject underlyingObject;

        // Length of the original DER encoding of the value. This is used
        // to decide if the tag has to be changed and parsing of
        // 'valueDer' has to restart from the beginning.
        private long originalValueDerStreamLen;

        // Value of the implicitlyTagged flag if 'valueDer' or the
        // underlying object has been set.
        private bool implicitlyTagged;

        // true if the tag is a TAG of the APPLICATION type.
        private readonly bool tagIsApplicationSpecific;

        // true if the tag is a TAG of the PRIVATE type (class [context specific]).
        private readonly bool tagIsContextSpecific;

        // Use as a design-time flag that indicates if the implicitly tag 
        // should be replaced by the correct one during later running phases.
        public static bool IMPLICIT = true;

        /// <summary>
        /// Counterpart of IMPLICIT, for passing the tagging mode as a bool.
        /// </summary>
        public static bool EXPLICIT = false;

        // For all changes the 'valueDer' field is being reset because
        // the application may want to change the state
        // again and re-use this object. For example, decryption
        // twice in a row (the second time the wrong key is used.)
        byte[] originalValueDer;
        /// <summary>
        /// tagTypeKnown stays false until one of the get or replace methods runs, or until the
        /// object is built from an underlying object. Until then needsParsing returns false and
        /// getValueDer returns the raw bytes unchanged.
        /// </summary>
        bool tagTypeKnown;
        bool tagIsConstructed;

        /// <summary>
        /// Construct a ASNTaggedObject deferring parsing until the underlyingObject is requested in
        /// getExplicitUnderlyingObject() or getImplicitUnderlyingObject(innerTypeTag). This is in
        /// to propagate code for parsing.
        /// Hence most DER-encoded data is parsed if valueDer is set, and not being in a stream in PKCS7 style.
        ///
        /// @param outerTag
        /// @param tagIsApplicationSpecific
        /// @param valueDer
        /// @param valueDerLength
        /// @throws FormatException
        public ASNTaggedObject(int outerTag, bool tagIsApplicationSpecific, bool tagIsContextSpecific, bool tagIsConstructed, byte[] valueDer)
        {
            init(valueDer);
            // A private copy is kept because parse clears valueDer. Switching between implicit and
            // explicit reading reparses from this copy.
            originalValueDer = (byte[])valueDer.Clone();
            this.outerTag = outerTag;
            this.tagIsApplicationSpecific = tagIsApplicationSpecific;
            this.tagIsContextSpecific = tagIsContextSpecific;
            this.tagIsConstructed = tagIsConstructed;
        }

        /// <summary>
        /// Construct a ASNTaggedObject deferring parsing until the underlyingObject is requested in
        /// getExplicitUnderlyingObject() or getImplicitUnderlyingObject(innerTypeTag). This constructor
        /// is used if the value is in a stream is used in PKCS7 style.
        /// </summary>
        /// <param name="outerTag"></param>
        /// <param name="tagIsApplicationSpecific"></param>
        /// <param name="valueDerStream"></param>
        /// <param name="valueDerLen"></param>
        /// <exception cref="FormatException"></exception>
        public ASNTaggedObject(int outerTag, bool tagIsApplicationSpecific, bool tagIsContextSpecific, bool tagIsConstructed, Stream valueDerStream, long valueDerLen)
        {
            init(valueDerStream);
            // This form has no saved copy, so a later switch of interpretation re-encodes the
            // current underlying object instead.
            originalValueDerStreamLen = valueDerLen;
            this.outerTag = outerTag;
            this.tagIsApplicationSpecific = tagIsApplicationSpecific;
            this.tagIsContextSpecific = tagIsContextSpecific;
            this.tagIsConstructed = tagIsConstructed;
        }

        /// <summary>
        /// Construct a ASNTaggedObject as part of the reading/decoding function.
        /// The outerTag will be context specific.
        /// </summary>
        /// <param name="underlyingObject"></param>
        /// <param name="outerTag"></param>
        /// <param name="implicitlyTagged"></param>
        public ASNTaggedObject(ASNObject underlyingObject, int outerTag, bool implicitlyTagged)
            : this(underlyingObject, outerTag, false, true, implicitlyTagged)
        {
        }

        /// <summary>
        /// Construct a ASNTaggedObject as part of the reading/decoding function.
        /// </summary>
        /// <param name="underlyingObject"></param>
        /// <param name="outerTag"></param>
        /// <param name="tagIsApplicationSpecific"></param>
        /// <param name="tagIsContextSpecific"></param>
        /// <param name="implicitlyTagged"></param>
        public ASNTaggedObject(ASNObject underlyingObject, int outerTag, bool tagIsApplicationSpecific, bool tagIsContextSpecific, bool implicitlyTagged)
        {
            valueDer = null;
            this.outerTag = outerTag;
            this.tagIsApplicationSpecific = tagIsApplicationSpecific;
            this.tagIsContextSpecific = tagIsContextSpecific;
            this.underlyingObject = underlyingObject;
            this.implicitlyTagged = implicitlyTagged;
            this.tagTypeKnown = true;
            // An explicit tag wraps a complete inner TLV, so it is always constructed. An implicit
            // tag takes the constructed bit from the inner type.
            this.tagIsConstructed = !implicitlyTagged || (underlyingObject is ASNConstructedType);
        }

        /// <summary>
        /// Get the underlying object in case the DER tag is to be implicitly 
        /// changed. functions as a JIT-decoder.
        /// 
        /// @param innerTypeTag tag of the underlying object.
        /// @return the underlying object.
        /// @throws FormatException
        /// </summary>
        /// <param name="innerObjTag"></param>
        /// <returns></returns>
        public ASNObject getImplicitUnderlyingObject(int innerObjTag)
        {
            // This must be set before needsParsing, which returns false while the tag type is
            // unknown.
            this.tagTypeKnown = true;
            // Parsing happens on the first call and on a switch from explicit. Later implicit
            // calls return the cached object even if innerObjTag differs.
            if (needsParsing(true))
            {
                // Both fields are read by parse, so they must be set first.
                implicitlyTagged = true;
                innerTag = innerObjTag;
                parse();
            }
            return underlyingObject;
        }

        /// <summary>
        /// Get the underlying object in case the DER tag will not be changes. functions as
        /// a JIT-decoder.
        /// </summary>
        /// <returns>the underlying object.</returns>
        public ASNObject getExplicitUnderlyingObject()
        {
            tagTypeKnown = true;
            if (needsParsing(false))
            {
                implicitlyTagged = false;
                parse();
            }
            return underlyingObject;
        }

        /// <summary>
        /// Replaces the underlying object in the case the DER tag will
        /// be changed.
        /// </summary>
        /// <param name="underlyingObj"></param>
        public void replaceImplicitlyUnderlyingObject(ASNObject underlyingObj)
        {
            tagTypeKnown = true;
            if (needsParsing(true))
            {
                implicitlyTagged = true;
                parse();
            }
            this.underlyingObject = underlyingObj;
            // With implicit tagging the constructed bit follows the new object.
            tagIsConstructed = (underlyingObj is ASNConstructedType);
        }

        /// <summary>
        /// Replaces the underlying object in the case the DER tag will
        /// stay.
        /// </summary>
        /// <param name="underlyingObj"></param>
        public void replaceExplicitlyUnderlyingObject(ASNObject underlyingObj)
        {
            tagTypeKnown = true;
            if (needsParsing(false))
            {
                implicitlyTagged = false;
                parse();
            }
            this.underlyingObject = underlyingObj;
            // An explicit tag always wraps a full TLV, so it is constructed.
            tagIsConstructed = true;
        }

        public int getOuterTag()
        {
            return outerTag;
        }

        /// <summary>
        /// Returns false while the tag type is unknown. Returns true when nothing has been parsed
        /// yet, or when the requested interpretation differs from the current one. In that case
        /// valueDer is restored first, because parse cleared it.
        /// </summary>
        bool needsParsing(bool implicitbool)
        {
            if (!tagTypeKnown)
            {
                return false;
            }

            if (underlyingObject == null)
            {
                return true;
            }

            var needsParsing = implicitbool != implicitlyTagged;
            if (needsParsing)
            {
                try
                {
                    if (originalValueDer != null)
                    {
                        valueDer = (byte[])originalValueDer.Clone();
                    }
                    else
                    {
                        // Without a saved copy, the bytes come from re-encoding the current
                        // underlying object.
                        valueDer = getValueDer();
                    }
                }
                catch (IOException e)
                {
                    throw new FormatException("Cannot change implicit tag: " + e.Message);
                }
            }
            return needsParsing;
        }

        void parse()
        {
            if (!tagTypeKnown)
            {
                throw new FormatException("tagTypeUnknown");
            }

            Stream @in = null;
            if (valueDerStream == null)
            {
                @in = new MemoryStream(valueDer);
            }
            else
            {
                @in = valueDerStream;
            }

            try
            {
                if (implicitlyTagged)
                {
                    // Implicit reading treats the content as bare value octets of innerTag. The
                    // outer constructed bit is passed on, which matters for constructed octet
                    // strings.
                    underlyingObject = DER.decodeImplicitlyTagged(innerTag, valueDer, tagIsConstructed);
                }
                else
                {   // explicitly
                    // Explicit reading treats the content as a complete inner TLV.
                    underlyingObject = DER.decode(@in);
                }
            }
            catch (IOException e)
            {
                throw new FormatException("DER decoder cannot read ASN tagged object: " + e.Message);
            }
            catch (FormatException)
            {
                Log.write("DER decoder cannot parse ASN tagged object. Implicitly tagged = " + implicitlyTagged);
                throw new FormatException("DER decoder cannot parse ASN tagged object. Implicitly tagged = " + implicitlyTagged);
            }
            // valueDer is cleared so that getValueDer rebuilds it from the underlying object.
            // originalValueDer is kept.
            valueDer = null;
        }

        public override long getDerLength()
        {
            long valueLen = getValueDerLength();
            try
            {
                Stream baosG = new MemoryStream();
                // The class and constructed flags change only bits of the first octet, not how
                // many octets there are, so passing false does not alter the count.
                var totalLen = valueLen + DER.encodeTagAndLength(baosG, outerTag, false, false, valueLen);
                return totalLen;
            }
            catch (IOException e)
            {
                throw new IOException("IOException in ByteArrayOutputStream: " + e.Message);
            }
        }

        /// <summary>
        /// Return the length of the DER encoding of the value (not including
        /// the tag and the length.
        /// </summary>
        /// <returns></returns>
        public override long getValueDerLength()
        {
            long valueLen;
            // Once interpreted, an implicit tag counts only the inner value, and an explicit tag
            // counts the inner TLV. For example, an explicit tag over a 1-byte INTEGER value gives
            // 3.
            if (tagTypeKnown && underlyingObject != null)
            {
                if (implicitlyTagged)
                {
                    valueLen = underlyingObject.getValueDerLength();
                }
                else
                {
                    valueLen = underlyingObject.getDerLength();
                }
            }
            else if (originalValueDer != null)
            {
                valueLen = originalValueDer.Length;
            }
            else
            {
                valueLen = originalValueDerStreamLen;
            }
            return valueLen;
        }

        /// <summary>
        /// Return the DER encoding of the value of the tagged object in a byte aray.
        /// </summary>
        /// <returns></returns>
        public byte[] getValueDer()
        {
            try
            {
                if (needsParsing(implicitlyTagged))
                {
                    parse();
                }
            }
            catch (Exception e)
            {
                throw new IOException("taggedGetValParse " + e.ToString());
            }

            if (tagTypeKnown)
            {
                if (implicitlyTagged)
                {
                    // A nested tagged object keeps its own tag and length octets even under
                    // implicit tagging.
                    if (underlyingObject is ASNTaggedObject)
                    {
                        valueDer = underlyingObject.getEncoded();
                    }
                    else
                    {
                        valueDer = underlyingObject.getValueDer();
                    }
                }
                else
                {   // explicitly
                    valueDer = underlyingObject.getEncoded();
                }
            }
            return valueDer;
        }

        /// <summary>
        /// Return the DER encoding of the complete object.
        /// </summary>
        /// <returns></returns>
        public override void getEncoded(Stream derStream)
        {
            // The header length comes from getValueDerLength and the body from valueDer, so the
            // two must describe the same bytes.
            valueDer = getValueDer();

            DER.encodeTagAndLength(derStream, outerTag, tagIsContextSpecific,
              tagIsApplicationSpecific, tagIsConstructed, getValueDerLength());
            derStream.Write(valueDer, 0, valueDer.Length);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            var indentMore = indent + "    ";
            var buf = new StringBuilder();
            if (indentFirstLine)
            {
                buf.Append(indent);
            }

            buf.Append("[" + outerTag + "] {\n");
            if (underlyingObject != null)
            {
                buf.Append(underlyingObject.toString(indentMore, true));
            }
            else
            {
                // An object that was never interpreted is shown as hex of its raw content.
                dumpHex(valueDer, buf, indentMore, true);
            }

            buf.Append('\n');
            buf.Append(indent);
            buf.Append("}");

            return buf.ToString();
        }
    }
}
