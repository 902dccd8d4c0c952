using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// Holds an OCTET STRING value in one of three forms: a primitive byte array, the joined
    /// contents of constructed fragments, or a stream that can be read only once.
    /// </summary>
    public class ASNOctetString : ASNObject
    {
        public const int kASNAnnotation = DER.TAG_OCTET_STRING;

        // Fields.
        bool streamExhausted;
        long valueDerStreamLen;
        List<byte[]> fragments;
        byte[] value;

        /// <summary>
        /// Constructor to get ASNOctetString instance of the value
        /// in primitive 'valueDer'.
        /// </summary>
        /// <param name="valueDer"></param>
        public ASNOctetString(byte[] valueDer)
        {
            init(valueDer);
            // value is the same array that was passed in, not a copy.
            value = valueDer;
        }

        ///**
        // * Constructor to get ASNOctetString instance of the value
        // * in the constructed octets in 'fragmentSeq'.
        // */
        public ASNOctetString(ASNSequenceOrSet fragmentSeq)
        {
            // valueDer here is the fragment sequence's own encoding, while value becomes the
            // joined fragment contents.
            init(fragmentSeq.getValueDer());
            initFromFragmentSequence(fragmentSeq);
        }

        ///**
        // * Constructor to get ASNOctetString instance of the value
        // * in the DER primitive 'valueDer'. If the boolean 'fragmented' is true:
        // * 'valueDer' is constructed, meaning that 'valueDer' is
        // * a series of primitive octets, possibly fragmented.
        // * The value of the constructed type is obtained by appending the primitive
        // * octets together.
        // * If the boolean 'fragmented' is false 'valueDer' is not fragmented.
        // * Note that constructed OCTET STRINGs are only allowed in CMS
        // * (PKCS#7) and PKCS#12, and are not allowed in DER.
        // * <br>from RFC 3852, Section 6.2:
        // * Note that some implementations may require additional tag and length
        // * octets for constructed string sequences.
        // * <p>
        // *
        // * @param valueDer a DER primitive
        // * @param fragmented true if 'valueDer' is constructed.
        // */
        public ASNOctetString(byte[] valueDer, bool fragmented)
        {
            init(valueDer);
            if (!fragmented)
            {
                value = valueDer;
            }
            else
            {
                // A constructed value is parsed as a SEQUENCE whose components must all be
                // ASNOctetString; the cast in initFromFragmentSequence enforces this.
                var fragmentSeq = new ASNSequenceOrSet(valueDer, ASNSequenceOrSet.SEQUENCE);
                initFromFragmentSequence(fragmentSeq);
            }
        }

        ///**
        // * Constructor to get ASNOctetString instance of the value
        // * in the DER primitive 'valueDerStream'.
        // * @param valueDerStream an InputStream of the DER encoding of the value.
        // * @param valueDerStreamLen the length of the DER encoding.
        // */
        public ASNOctetString(Stream valueDerStream, long valueDerStreamLen)
        {
            init(valueDerStream);
            // value stays null, so getValue and getValueDer read the stream, and they can do so
            // only once.
            this.valueDerStreamLen = valueDerStreamLen;
        }

        /// <summary>
        /// The first pass collects each fragment and adds up the lengths, and the second pass
        /// copies the fragments end to end. For example, fragments of 3 and 5 bytes give an 8-byte
        /// value with the second fragment at offset 3. An empty sequence gives a zero-length value.
        /// </summary>
        void initFromFragmentSequence(ASNSequenceOrSet fragmentSeq)
        {
            fragments = new List<byte[]>();
            int resultLen = 0;
            for (int i = 0; i < fragmentSeq.size(); i++)
            {
                // A component that is not an ASNOctetString throws InvalidCastException, and the
                // IOException handler below does not catch it.
                var thisFrag = (ASNOctetString)fragmentSeq.getComponentAt(i);
                try
                {
                    byte[] b = thisFrag.getValue();
                    fragments.Add(b);
                    resultLen += b.Length;
                }
                catch (IOException e)
                {
                    Log.write(e);
                    throw new FormatException("Cannot reassemble OctetString: " + e);
                }
            }
            value = new byte[resultLen];
            int posPrim = 0;
            for (int i = 0; i < fragments.Count; i++)
            {
                byte[] b = fragments.ElementAt(i);
                Array.Copy(b, 0, value, posPrim, b.Length);
                posPrim += b.Length;
            }
        }

        /// <summary>
        ///  Return the length of the DER encoding of the value.
        /// </summary>
        /// <returns></returns>
        public override long getValueDerLength()
        {
            // When valueDer is absent the object is stream-backed, and the length comes from the
            // constructor argument.
            if (valueDer != null)
            {
                return valueDer.Length;
            }
            else
            {
                return valueDerStreamLen;
            }
        }

        /// <summary>
        /// Return the length of the DER encoding.
        /// </summary>
        /// <returns></returns>
        public override long getDerLength()
        {
            try
            {
                Stream baosC = new MemoryStream();
                long valueLen = getValueDerLength();
                // The header is written to a throwaway stream only to count its octets. A 200-byte
                // value takes a 3-octet header (tag, 0x81, 0xC8), so the total is 203.
                long tagLenLen = DER.encodeTagAndLength(baosC, DER.TAG_OCTET_STRING, false, false, valueLen);
                return valueLen + tagLenLen;
            }
            catch (IOException e)
            {
                throw new Exception("IOException baosC: " + e.Message);
            }
        }

        public override void getEncoded(Stream derStream)
        {
            // The constructed bit is set only for instances reassembled from fragments.
            DER.encodeTagAndLength(derStream, DER.TAG_OCTET_STRING, false, fragments != null, getValueDerLength());
            getValueDer(derStream);
        }

        /// <summary>
        /// Return the DER octet representation of the value.
        /// </summary>
        /// <returns></returns>
        public byte[] getValueDer()
        {
            // For a stream-backed instance this consumes the stream, so a second call throws. The
            // cast to int limits the result to int range.
            Stream baosD = new MemoryStream();
            getValueDer(baosD);
            byte[] result = new byte[baosD.Length];
            baosD.Seek(0, SeekOrigin.Begin);
            baosD.Read(result, 0, (int)baosD.Length);
            return result;
        }

        /// <summary>
        /// Write the DER-straing 'valueDer' to the OutputStream.
        /// </summary>
        /// <param name="derStream"></param>
        public void getValueDer(Stream derStream)
        {
            if (valueDer != null)
            {
                derStream.Write(valueDer, 0, valueDer.Length);
            }
            else if (streamExhausted)
            {
                throw new IOException(
                  "The stream with the DER encoding cannot be read twice.");
            }
            else
            {
                // The flag is set before reading, so a read that fails partway also blocks a retry
                // on the partly consumed stream.
                streamExhausted = true;
                int DER_COPY_SIZE = 2000;
                byte[] derBuf = new byte[DER_COPY_SIZE];
                long lenRemaining = valueDerStreamLen;
                while (lenRemaining > 0)
                {
                    // Read may return fewer bytes than asked for, and the loop keeps going. For
                    // 4500 bytes, the requests are at most 2000, 2000 and 500.
                    int len = (int)Math.Min(lenRemaining, DER_COPY_SIZE);
                    int nrRead = valueDerStream.Read(derBuf, 0, len);
                    // A zero-byte read before the declared length is reached means the stream
                    // ended early.
                    if (nrRead <= 0)
                    {
                        throw new IOException("EOF when reading InputStream in ASNOctetString.");
                    }
                    derStream.Write(derBuf, 0, nrRead);
                    lenRemaining -= nrRead;
                }
            }
        }

        /// <summary>
        /// Return the value.
        /// </summary>
        /// <returns>the value.</returns>
        public byte[] getValue()
        {
            // A stream-backed instance returns the raw bytes without caching them, so only the
            // first call succeeds.
            if (value == null)
            {
                return getValueDer();
            }
            return value;
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return toString(indent, indentFirstLine, true);
        }

        public string toString(string indent, bool indentFirstLine, bool dumpComplete)
        {
            var buf = new StringBuilder();
            try
            {
                // With dumpComplete false the value is never read, which leaves a stream-backed
                // instance unconsumed.
                if (dumpComplete)
                {
                    dumpHex(getValueDer(), buf, indent, indentFirstLine);
                }
                else
                {
                    if (indentFirstLine)
                    {
                        buf.Append(indent);
                    }
                    buf.Append("<...>");
                }
            }
            catch (IOException e)
            {
                if (indentFirstLine)
                {
                    buf.Append(indent);
                }
                buf.Append("<error getting value of ASNOctetString: ");
                buf.Append(e.Message);
                buf.Append('>');
            }
            return buf.ToString();
        }
    }
}
