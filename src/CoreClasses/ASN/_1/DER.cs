/*
 * Converts between BER/DER bytes and the ASNObject tree. Decoding reads an identifier, a length
 * and the value from a stream, then picks the ASNObject subclass from the tag number and class
 * bits. Context-specific and application tags become ASNTaggedObject wrappers whose contents are
 * parsed later; decodeImplicitlyTagged does that parsing once the real inner tag is known.
 * Indefinite-length values are decoded recursively up to an end-of-contents marker and then
 * regrouped. For encoding, encodeTagAndLength writes only the tag and length octets and returns
 * their count, which the ASN classes also use to size their headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrariTro.CoreClasses.ASN._1
{
    public class DER
    {

        // Tag values.
        public const int TAG_BOOLEAN = 0x01;
        public const int TAG_INTEGER = 0x02;
        public const int TAG_BIT_STRING = 0x03;
        public const int TAG_OCTET_STRING = 0x04;

        public const int TAG_NULL = 0x05;
        public const int TAG_OID = 0x06;
        public const int TAG_ENUMERATED = 0x0A;
        public const int TAG_UTF8_STRING = 0x0C;
        public const int TAG_SEQUENCE = 0x10;
        public const int TAG_SET = 0x11;
        public const int TAG_NUMERIC_STRING = 0x12;
        public const int TAG_PRINTABLE_STRING = 0x13;
        public const int TAG_T61_STRING = 0x14;
        public const int TAG_IA_STRING = 0x16;
        public const int TAG_UTC_TIME = 0x17;
        public const int TAG_GENERALIZED_TIME = 0x18;
        public const int TAG_VISIBLE_STRING = 0x1A;
        public const int TAG_GENERAL_STRING = 0x1B;
        public const int TAG_BMP_STRING = 0x1E;

        /// <summary>
        /// Decode a DER-encoded structure returning a ASNObject.
        /// </summary>
        /// <param name="valueDer"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static ASNObject decode(byte[] valueDer)
        {
            // Wraps the array so that all decoding goes through the stream reader; an IOException
            // from it is rethrown as FormatException.
            Stream bais = new MemoryStream(valueDer);
            try
            {
                return decode(bais);
            }
            catch (IOException bx)
            {
                throw new FormatException("IO error reading the DER bais: " + bx.Message);
            }
        }

        /// <summary>
        /// Decode a DER-encoded structure returning a ASNObject.
        /// </summary>
        /// <param name="derStream"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static ASNObject decode(Stream derStream)
        {
            return decode(derStream, false);
        }

        public static ASNObject decode(Stream derStream, bool allowStream)
        {
            // With int.MaxValue as the limit, the length check only rejects lengths that would not
            // fit an int.
            return decode(derStream, int.MaxValue, allowStream);
        }

        /// <summary>
        /// Builds an object from value octets whose own tag was replaced by an implicit tag, so the
        /// caller supplies the universal tag it expects. 'constructed' is used only for OCTET
        /// STRING. Fewer tags are accepted than in decode, so e.g. an OID or a time tag here throws
        /// FormatException.
        /// </summary>
        public static ASNObject decodeImplicitlyTagged(int tag, byte[] valueDer, bool constructed)
        {
            ASNObject val = null;
            switch (tag)
            {
                case TAG_BOOLEAN:
                    val = new ASNBoolean(valueDer);
                    break;
                case TAG_INTEGER:
                    val = new ASNInteger(valueDer);
                    break;
                case TAG_BIT_STRING:
                    val = new ASNBitString(valueDer);
                    break;
                case TAG_OCTET_STRING:
                    val = new ASNOctetString(valueDer, constructed);
                    break;
                case TAG_NULL:
                    val = new ASNNull();
                    break;
                case TAG_ENUMERATED:
                    val = new ASNEnumerated(valueDer);
                    break;
                case TAG_UTF8_STRING:
                    val = new ASNUTF8String(valueDer);
                    break;
                case TAG_SEQUENCE:
                    val = new ASNSequenceOrSet(valueDer, ASNSequenceOrSet.SEQUENCE);
                    break;
                case TAG_SET:
                    val = new ASNSequenceOrSet(valueDer, ASNSequenceOrSet.SET);
                    break;
                case TAG_BMP_STRING:
                    val = new ASNBMPString(valueDer);
                    break;
                default:
                    throw new FormatException(("DER decoder found unknown tag: " + tag));
            }
            return val;
        }

        /// <summary>
        /// Decode a DER-encoded structure returning a ASNObject.
        /// </summary>
        /// <param name="derStream"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public static ASNObject decode(Stream derStream, int maxLength, bool allowStream)
        {
            ASNObject val = null;

            // First byte is the identifier.
            int oneByte = derStream.ReadByte();
            // Kept to recognise the end-of-contents marker, because oneByte is reused for the
            // octets that follow.
            int firstOne = oneByte;
            if (0 > oneByte)
            {
                throw new FormatException("EOF when trying to read identifier octet");
            }
            bool tagIsContextSpecific = false;
            // Each class bit sets its own flag, so an identifier with both 0x80 and 0x40 set
            // reports both flags as true.
            if ((0x80 & oneByte) == 0x80)
            {
                tagIsContextSpecific = true;
            }
            bool tagIsApplicationSpecific = false;
            if ((0x40 & oneByte) == 0x40)
            {
                tagIsApplicationSpecific = true;
            }
            bool tagIsConstructed = false;
            if ((0x20 & oneByte) == 0x20)
            {
                tagIsConstructed = true;
            }
            int tagMasked = oneByte & 0x1F;  // Only the last five bits are allowed to be set here.
            // Determine the identifier (tag.number value). If it is 0x1F = 31 the tag value is greater than
            // 31 and encoded in several octets.
            if ((0x1f & tagMasked) == 0x1f)
            {
                tagMasked = 0;      // Precaution if no octets are read.
                do
                {
                    oneByte = derStream.ReadByte();
                    if (0 > oneByte)
                    {
                        throw new FormatException("EOF when trying to read identifier octet");
                    }
                    // Each following octet adds seven bits, and a set high bit means more octets
                    // follow; e.g. 1F 81 01 gives tag (1 << 7) | 1 = 129.
                    tagMasked = (tagMasked << 7) | (oneByte & 0x7F);
                }
                while ((0x80 & oneByte) == 0x80);
            }

            // Next byte is (part of ) the length.
            oneByte = derStream.ReadByte();
            if (0 > oneByte)
            {
                throw new FormatException("EOF when trying to read length octet");
            }

            Int64 length = 0;
            bool isIndefinite = false;
            List<ASNObject> indefiniteMembers = null;
            if ((0x80 & oneByte) == 0)
            {
                length = oneByte;
                // Identifier 00 with length 00 is the end-of-contents marker. Returning null here
                // is how the indefinite-length loop below knows to stop.
                if (firstOne == 0 && length == 0)
                {
                    return null;
                }
            }
            else
            {
                int encodingLength = (oneByte & 0x7f);
                if (encodingLength == 0)
                {
                    // Length octet 0x80 means indefinite length. Members are decoded recursively
                    // from the same stream until the end-of-contents marker, so all their bytes
                    // are consumed here and no value is read afterwards.
                    isIndefinite = true;
                    if (!tagIsConstructed)
                    {
                        throw new FormatException("DER decoder: Only constructed types allowed for indefinite length encoding.");
                    }
                    indefiniteMembers = new List<ASNObject>();
                    while (true)
                    {
                        // This recursive call only has the int.MaxValue length limit, and nested
                        // indefinite values recurse further.
                        var item = decode(derStream);
                        if (item == null)
                        {
                            break;
                        }
                        indefiniteMembers.Add(item);
                    }
                }
                else
                {
                    // At most four length octets keep the result within 32 bits; e.g. 82 01 00
                    // gives (1 << 8) | 0 = 256.
                    if (encodingLength > 4)
                    {
                        throw new FormatException("Decoding error: There are " + encodingLength + " DER length octets. Cannot handle more than four.");
                    }
                    for (int i = 0; i < encodingLength; i++)
                    {
                        oneByte = derStream.ReadByte();
                        if (0 > oneByte)
                        {
                            throw new FormatException("EOF when trying to read length octet");
                        }
                        length = (length << 8) | oneByte;
                    }
                }
            }

            // Because maxLength is an int, passing this check also keeps the later cast of length
            // to int from overflowing.
            if (length > maxLength)
            {
                throw new FormatException("Decoding error: DER value has a length of " + length +
                  " bytes. Cannot handle more than " + maxLength);
            }

            // A NULL can be coded in different forms.
            if (!tagIsApplicationSpecific && !tagIsContextSpecific && !tagIsConstructed && tagMasked == DER.TAG_NULL)
            {
                // Forcing zero means no value octets are read from the stream for a universal
                // primitive NULL, whatever length was stated.
                length = 0;
            }

            // Get the DER octet of the value.
            byte[] valueDer = null;
            if (!isIndefinite)
            {
                // If we know the length then we should read exactly that number of bytes.
                int len = (int)length;
                // On a seekable stream, a length beyond the remaining bytes fails before any
                // buffer is allocated; other streams rely on readValue failing at end of stream.
                if (derStream.CanSeek && len > derStream.Length - derStream.Position)
                {
                    throw new FormatException("EOF when trying to read value");
                }
                valueDer = readValue(derStream, len);
            }

            // Tagged values are not interpreted here. The class flags, tag number and raw contents
            // go into ASNTaggedObject, which decodes them when they are asked for explicitly or
            // implicitly.
            if (tagIsContextSpecific || tagIsApplicationSpecific)
            {
                if (isIndefinite)
                {
                    // Reconstitute accumulated DER-data to pass along
                    Stream baoss = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(baoss);
                    for (int i = 0; i < indefiniteMembers.Count(); i++)
                    {
                        // Re-encoding the decoded members gives the tagged object definite-length
                        // contents, without the end-of-contents marker.
                        writer.Write(indefiniteMembers.ElementAt(i).getEncoded());
                    }
                    writer.Flush();
                    valueDer = new byte[baoss.Length];
                    baoss.Seek(0, SeekOrigin.Begin);
                    baoss.Read(valueDer, 0, (int)baoss.Length);
                }
                if (valueDer != null)
                {
                    val = new ASNTaggedObject(tagMasked, tagIsApplicationSpecific, tagIsContextSpecific, tagIsConstructed, valueDer);
                }
                else
                {
                    val = new ASNTaggedObject(tagMasked, tagIsApplicationSpecific, tagIsContextSpecific, tagIsConstructed, derStream, length);
                }
            }
            else if (isIndefinite)
            {
                // We should have one or more valid results. We need to see if we can compose them
                // into a higher object. These are the constructed types
                // (SEQUENCE, SET and Octet String).
                int nrOfResults = indefiniteMembers.Count;
                ASNSequenceOrSet toSeqSet = null;
                switch (tagMasked)
                {
                    case TAG_SEQUENCE:
                        toSeqSet = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
                        break;
                    case TAG_SET:
                        toSeqSet = new ASNSequenceOrSet(ASNSequenceOrSet.SET);
                        break;
                    case TAG_OCTET_STRING:
                        ASNSequenceOrSet sequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
                        for (int i = 0; i < nrOfResults; i++)
                        {
                            // val ends up as the last member, so a one-fragment indefinite OCTET
                            // STRING returns that fragment itself. For any other count, including
                            // zero, ASNOctetString concatenates the fragments, and zero fragments
                            // give an empty value.
                            val = indefiniteMembers.ElementAt(i);
                            if (!(val is ASNOctetString))
                            {
                                throw new FormatException("DER decoder: tag in indefinite octet string mismatch at " + i + ": " + val.GetType().Name);
                            }
                            sequence.addComponent(val);
                        }
                        if (nrOfResults != 1)
                        {
                            val = new ASNOctetString(sequence);
                        }
                        break;
                    default:
                        throw new FormatException("DER decoder: Only SET and SEQUENCE allowed for indefinite length encoding, not : " + tagMasked);
                }
                if (toSeqSet != null)
                {
                    // Members are added to the SEQUENCE or SET in the order they were decoded.
                    for (int i = 0; i < nrOfResults; i++)
                    {
                        toSeqSet.addComponent(indefiniteMembers.ElementAt(i));
                    }
                    val = toSeqSet;
                }
            }
            else
            {
                if (valueDer != null)
                {
                    switch (tagMasked)
                    {
                        case TAG_BOOLEAN:
                            val = new ASNBoolean(valueDer);
                            break;

                        case TAG_INTEGER:
                            val = new ASNInteger(valueDer);
                            break;

                        case TAG_BIT_STRING:
                            val = new ASNBitString(valueDer);
                            break;

                        case TAG_OCTET_STRING:
                            // tagIsConstructed tells ASNOctetString to read the contents as nested
                            // octet strings to concatenate, not as the value itself.
                            val = new ASNOctetString(valueDer, tagIsConstructed);
                            break;

                        case TAG_NULL:
                            val = new ASNNull();
                            break;

                        case TAG_OID:
                            val = new ASNObjectIdentifier(valueDer);
                            break;

                        case TAG_ENUMERATED:
                            val = new ASNEnumerated(valueDer);
                            break;

                        case TAG_UTF8_STRING:
                            val = new ASNUTF8String(valueDer);
                            break;

                        case TAG_SEQUENCE:
                            val = new ASNSequenceOrSet(valueDer, true);
                            break;

                        case TAG_SET:
                            val = new ASNSequenceOrSet(valueDer, false);
                            break;

                        case TAG_NUMERIC_STRING:
                            // These string tags share one class; the tag byte is passed so the
                            // object keeps the string type it was read as.
                            val = new ASNIA5OrVisibleOrNumericString(valueDer, (byte)tagMasked);
                            break;

                        case TAG_PRINTABLE_STRING:
                        case TAG_T61_STRING:
                        case TAG_IA_STRING:
                        case TAG_VISIBLE_STRING:
                        case TAG_GENERAL_STRING:
                            val = new ASNIA5OrVisibleOrNumericString(valueDer, (byte)tagMasked);
                            break;

                        case TAG_UTC_TIME:
                            // false selects UTCTime parsing in ASNTime, and true selects
                            // GeneralizedTime.
                            val = new ASNTime(valueDer, false);
                            break;

                        case TAG_GENERALIZED_TIME:
                            val = new ASNTime(valueDer, true);
                            break;

                        case TAG_BMP_STRING:
                            val = new ASNBMPString(valueDer);
                            break;

                        default:
                            throw new FormatException("DER decoder found unknown tag: " + tagMasked);
                    }
                }
                else
                {
                    switch (tagMasked)
                    {
                        case TAG_OCTET_STRING:
                            val = new ASNOctetString(derStream, length);
                            break;
                        case TAG_SEQUENCE:
                            val = new ASNSequenceOrSet(derStream, length, true);
                            break;
                        default:
                            throw new FormatException("DER decoder found unknown tag or did not expect the encoding to be so big: " + tagMasked);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Read exactly 'len' bytes from the stream. The buffer grows with
        /// the data actually read.
        /// </summary>
        private static byte[] readValue(Stream derStream, int len)
        {
            // Chunks are at most 65536 bytes and the MemoryStream grows only with bytes actually
            // read. A large stated length on a short stream therefore ends in FormatException, not
            // in a large allocation up front.
            int chunkSize = Math.Min(len, 65536);
            using (var buffer = new MemoryStream(chunkSize))
            {
                byte[] chunk = new byte[chunkSize];
                int remaining = len;
                while (remaining > 0)
                {
                    // Stream.Read may return fewer bytes than asked for, so the loop runs until
                    // len bytes are in; a result of 0 means the stream ended early.
                    int nrRead = derStream.Read(chunk, 0, Math.Min(remaining, chunkSize));
                    if (nrRead <= 0)
                    {
                        throw new FormatException("EOF when trying to read value");
                    }
                    buffer.Write(chunk, 0, nrRead);
                    remaining -= nrRead;
                }
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Encode the tag information to the given output stream. Return
        /// the number of octets written.
        /// </summary>
        /// <param name="derStream"></param>
        /// <param name="tag"></param>
        /// <param name="tagIsContextSpecific"></param>
        /// <param name="tagIsConstructed"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int encodeTagAndLength(Stream derStream, int tag, bool tagIsContextSpecific, bool tagIsConstructed, Int64 length)
        {
            // Same encoding with the application bit cleared.
            return encodeTagAndLength(derStream, tag, tagIsContextSpecific, false, tagIsConstructed, length);
        }

        /// <summary>
        /// Encode the tag information to the given output stream. Return
        /// the number of octets written.
        /// </summary>
        /// <param name="derStream"></param>
        /// <param name="tag"></param>
        /// <param name="tagIsContextSpecific"></param>
        /// <param name="tagIsApplicationSpecific"></param>
        /// <param name="tagIsConstructed"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int encodeTagAndLength(Stream derStream, int tag, bool tagIsContextSpecific,
          bool tagIsApplicationSpecific, bool tagIsConstructed, Int64 length)
        {
            int totalCount = 0;

            int oneByte = 0;
            // Class and constructed bits are ORed into the identifier octet: 0x80 for
            // context-specific, 0x40 for application and 0x20 for constructed.
            if (tagIsContextSpecific)
            {
                oneByte = 0x80;
            }
            if (tagIsApplicationSpecific)
            {
                oneByte |= 0x40;
            }

            if (tagIsConstructed)
            {
                oneByte |= 0x20;
            }

            // Encode the tag.
            if (tag < 31)
            {
                oneByte |= tag;
                // Element 0 of BitConverter.GetBytes is the low-order byte on little-endian
                // platforms, so there the identifier octet is written; e.g. context-specific
                // constructed tag 1 gives 0x80 | 0x20 | 1 = 0xA1.
                byte[] bytes = BitConverter.GetBytes(oneByte);
                derStream.WriteByte(bytes[0]);
                totalCount++;
            }
            else
            {
                // Tag numbers of 31 and above use the 0x1F marker followed by base-128 octets,
                // most significant first.
                oneByte |= 0x1f;
                derStream.WriteByte((byte)oneByte);
                totalCount++;

                // Determine the number of bytes for the tag and write them accordingly.
                int tagLen = tag;
                int tagNumOctets = 0;
                // Counts the 7-bit groups; e.g. tag 200 needs two, since 200 >> 7 = 1 and 1 >> 7 =
                // 0.
                while (tagLen > 0)
                {
                    tagLen >>= 7;
                    tagNumOctets++;
                }
                for (int i = tagNumOctets - 1; i > 0; i--)
                {
                    // For tag 200 this loop writes (200 >> 7) & 0x7F = 1 with the continuation
                    // bit, as 0x81. The last octet is 200 & 0x7F = 0x48, so 1F 81 48 decodes back
                    // to 1 * 128 + 72 = 200.
                    oneByte = (tag >> (i * (5 + 2))) & 0x7F;    // Write out the 7 lower bit valueDer.
                    oneByte |= 0x80; 	// Set the upper bit in this octet.
                    derStream.WriteByte((byte)oneByte);
                    totalCount++;
                }
                // Write the last byte without the leading 1 in the 1st bit.
                oneByte = tag & 0x7F;
                derStream.WriteByte((byte)oneByte);
                totalCount++;
            }

            // Encode the length field.
            if (length < 128)
            {
                // A length below 128 uses the short form: one octet holding the length.
                oneByte = (int)length;
                byte[] bytes = BitConverter.GetBytes(oneByte);
                derStream.WriteByte(bytes[0]);
                totalCount++;
            }
            else
            {
                // Determine the number of bytes to encode the length. The first
                // octet is set to 10 in its lower bit and the number of following
                // octets representing the length.
                Int64 lenLen = length;
                Int64 lenLenLen = 0;        // The number of bytes to written.
                // Counts the bytes the length needs; e.g. 300 needs two, so the first octet is
                // 0x80 | 2 = 0x82.
                while (lenLen > 0)
                {
                    lenLen >>= 8;
                    lenLenLen++;
                }
                oneByte = (int)(0x80 | lenLenLen);
                derStream.WriteByte((byte)oneByte);
                totalCount++;

                // Write the length, most significant byte first.
                for (Int64 i = lenLenLen - 1; i >= 0; i--)
                {
                    // Bytes go out most significant first, so 300 is written as 01 2C after the
                    // 82.
                    oneByte = (int)((length >> (int)(i * 8)) & 0xFF);

                    if (oneByte < 0 || oneByte > 255)
                    {
                        throw new IOException("DER len tag " + oneByte);
                    }
                    derStream.WriteByte((byte)oneByte);
                    totalCount++;
                }
            }

            // The count covers the identifier and length octets, not the value; e.g. tag 4 with
            // length 300 returns 1 + 1 + 2 = 4, which the getDerLength methods add to the value
            // length.
            return totalCount;
        }
    }
}
