/*
 * Checks the program's DER encoder and decoder, its message classes, device and time parsing,
 * X.509 to-be-signed hashing, SHA-256 and RSA signing, each against fixed bytes, a known vector or
 * a round trip. Message round trips go through roundTrip, which encodes a message, decodes the
 * bytes and rebuilds an object by its type ID with ElleBexIDApi.createMessage, so each message
 * class and the client's factory are checked together. The signing test takes its key pair from
 * the static Keys class, whose pairs are generated once and shared by every test that reads them.
 */
using System;
using System.Text;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.CoreClasses.Cryptography.PKCS;
using BrariTro.CoreClasses.X509;
using BrariTro.Messages;
using BrariTro.Messages.ChallengeResponse;
using BrariTro.Messages.IdentityInformation;
using BrariTro.Network;
using GalroTo.Utilities.Mathematics;
using Xunit;

namespace BrariTro.Tests
{
    /// <summary>
    /// The DER encoding, the message classes and the cryptography that every server job rests on.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// BitConverter.ToString gives uppercase pairs joined by dashes, such as "0A-01-03";
        /// dropping the dashes gives the "0A0103" form that the expected strings use.
        /// </summary>
        private static string hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>
        /// Decodes 'message' as the client does a reply: DER, header, then the class for its type.
        /// </summary>
        private static MobileDeviceMessageOf roundTrip<MobileDeviceMessageOf>(BrariTro.CoreClasses.SecPKIServer.MobileDeviceMessage message)
        {
            // The decoded message is a sequence: component 0 is the header, starting with the
            // ENUMERATED type ID, and component 1 is the body handed to the factory.
            ASNSequenceOrSet decoded = (ASNSequenceOrSet)DER.decode(message.getASNMessage().getEncoded());
            ASNSequenceOrSet header = (ASNSequenceOrSet)decoded.getComponentAt(0);
            int typeID = ((ASNEnumerated)header.getComponentAt(0)).getValue().intValue();
            // The header's second component is not read; a fixed 1 is passed in its place. The
            // cast goes through object because the type parameter has no constraint, so a wrong
            // type argument fails here with InvalidCastException.
            return (MobileDeviceMessageOf)(object)new ElleBexIDApi("localhost", 443).createMessage(typeID, 1, (ASNSequenceOrSet)decoded.getComponentAt(1));
        }

        [Fact]
        public void DerOfTheAsnTypesMatchesKnownBytes()
        {
            // 128 alone would be the byte 0x80, whose top bit marks a negative number, so DER adds
            // a leading 00 and the length becomes 2; -1 fits in the single byte FF.
            Assert.Equal("02020080", hex(new ASNInteger(BigInteger.valueOf(128)).getEncoded()));
            Assert.Equal("0201FF", hex(new ASNInteger(BigInteger.valueOf(-1)).getEncoded()));
            Assert.Equal("0A0103", hex(new ASNEnumerated(BigInteger.valueOf(3)).getEncoded()));
            Assert.Equal("0101FF", hex(new ASNBoolean(true).getEncoded()));
            // In the tagged check that follows, the first byte 9F is context-specific and
            // primitive with the long tag form, and the INTEGER's length 01 and content 05 follow
            // directly, so with true the tag replaces the INTEGER tag implicitly.
            Assert.Equal("0C026869", hex(new ASNUTF8String("hi").getEncoded()));
            // A tag above 30 takes several octets; 10020 is 78 * 128 + 36.
            Assert.Equal("9FCE240105", hex(new ASNTaggedObject(new ASNInteger(BigInteger.valueOf(5)), 10020, true).getEncoded()));

            // A 200-byte octet string needs the long length form: 81 C8 means one length byte
            // follows, and 0xC8 is 200; the sequence content is then 1 + 2 + 200 = 203 bytes,
            // hence the sequence's own 81 CB.
            ASNSequenceOrSet sequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            sequence.addComponent(new ASNOctetString(new byte[200]));
            Assert.StartsWith("3081CB0481C8", hex(sequence.getEncoded()));
        }

        [Fact]
        public void DecodedDerGivesTheValuesBack()
        {
            ASNSequenceOrSet sequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            // The value lies far outside 64 bits, so this checks a multi-byte negative
            // two's-complement integer both ways.
            sequence.addComponent(new ASNInteger(new BigInteger("-123456789012345678901234567890")));
            sequence.addComponent(new ASNTaggedObject(new ASNUTF8String("text"), 10001, true));
            sequence.addComponent(new ASNTaggedObject(new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE), 114, true));

            ASNSequenceOrSet decoded = (ASNSequenceOrSet)DER.decode(sequence.getEncoded());
            Assert.Equal("-123456789012345678901234567890", ((ASNInteger)decoded.getComponentAt(0)).getValue().ToString());
            ASNTaggedObject text = (ASNTaggedObject)decoded.getComponentAt(1);
            Assert.Equal(10001, text.getOuterTag());
            // Under an implicit tag the encoding no longer carries the inner type, so the reader
            // is told it: UTF8 here, SEQUENCE in the next check.
            Assert.Equal("text", text.getImplicitUnderlyingObject(ASN1.UTF8_STRING).toString());
            Assert.IsType<ASNSequenceOrSet>(((ASNTaggedObject)decoded.getComponentAt(2)).getImplicitUnderlyingObject((int)ASNTaggedObjectType.SEQUENCE));
            // An index past the last of the three components is expected to give null rather than
            // throw.
            Assert.Null(decoded.getComponentAt(3));
            // Re-encoding the decoded tree must reproduce the original bytes exactly, multi-octet
            // tags and the empty tagged sequence included.
            Assert.Equal(sequence.getEncoded(), decoded.getEncoded());
        }

        [Fact]
        public void MessagesAreReadBackByTheirClass()
        {
            byte[] challenge = Encoding.ASCII.GetBytes("challenge");
            Assert.Equal(challenge, roundTrip<CRAMChallengeMsg>(new CRAMChallengeMsg(challenge)).getChallenge());

            // The result code follows the version, as in every message body.
            ResultCodeMsg result = roundTrip<ResultCodeMsg>(new ResultCodeMsg(ResultCodeMsg.ResultCode.kResultAnonymousIdentity));
            Assert.Equal(ResultCodeMsg.ResultCode.kResultAnonymousIdentity, result.getResultCode());

            // A request goes under its own type, not under that of its result.
            Assert.Equal((int)ElleBexIDMsgTags.MSG_GET_IDENTITY_INFORMATION, new GetIdentityInfoMsg("user", 1).getTypeID());

            // A type that this program does not know is read and dropped.
            ElleBexIDApi api = new ElleBexIDApi("localhost", 443);
            // The test passes as long as neither building nor handling a message of type 99
            // throws; the result's body is reused only to have a valid sequence to carry.
            api.handleMessage(api.createMessage(99, 1, result.getASNMessageBody()));

            // A server notice is known by its content.
            ServerInfoMessage notice = new ServerInfoMessage("Maintenance at ten", "Server", api);
            // All three instances are built separately from the same two strings, so the following
            // check can only succeed if shown notices are matched by value and not by reference.
            notice.addShownInfoMessage(new ServerInfoMessage("Maintenance at ten", "Server", api));
            Assert.True(notice.hasInfoMessageBeenShown(new ServerInfoMessage("Maintenance at ten", "Server", api)));
        }

        [Fact]
        public void DevicesKeepTheirFieldsThroughDer()
        {
            // The sequence is laid out in the order MobileDevice reads it here: version, name,
            // index, device type, IP address, creation time.
            ASNSequenceOrSet sequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            sequence.addComponent(new ASNInteger(BigInteger.valueOf(MobileDevice.kASNSequenceVersion1_0)));
            sequence.addComponent(new ASNUTF8String("Laptop"));
            sequence.addComponent(new ASNInteger(BigInteger.valueOf(2)));
            sequence.addComponent(new ASNInteger(BigInteger.valueOf(MobileDevice.kWindowsPC)));
            sequence.addComponent(new ASNUTF8String("127.0.0.1"));
            // false selects UTCTime; the time checks at the end pair true with a four-digit-year
            // GeneralizedTime text and false with a two-digit-year UTCTime text.
            sequence.addComponent(new ASNTime(new DateTime(2026, 3, 4, 5, 6, 7), false));

            MobileDevice device = new MobileDevice((ASNSequenceOrSet)DER.decode(sequence.getEncoded()));
            // This device is found by comparing the index with the account's uint index.
            Assert.True(device.deviceIndex.Equals(2u));
            // If deviceIndex were an int, Equals(2u) would fall to Equals(object) with a boxed
            // uint and give false, so the check before this also pins the field's type; this one
            // makes sure another index does not match.
            Assert.False(device.deviceIndex.Equals(3u));
            Assert.Equal("Laptop", device.getDeviceName());
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), device.getDateCreated());

            // A ThisMobileDevice built from a device must keep its creation date and its device
            // type ID.
            ThisMobileDevice copy = new ThisMobileDevice(device);
            Assert.Equal(device.getDateCreated(), copy.getDateCreated());
            Assert.Equal(MobileDevice.kWindowsPC, copy.getMobileDeviceTypeId());

            // GeneralizedTime with seconds, and a time with a UTC offset.
            Assert.Equal(new DateTime(2051, 1, 2, 3, 4, 5), new ASNTime(Encoding.ASCII.GetBytes("20510102030405Z"), true).getTime());
            // "26" is read as 2026, and the expected time is the written 03:04:05 itself, so the
            // +0130 offset must not shift the value.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), new ASNTime(Encoding.ASCII.GetBytes("260102030405+0130"), false).getTime());
        }

        [Fact]
        public void PssCertificateHashesWhatWasSigned()
        {
            // Self-signed with RSASSA-PSS and SHA-256 by openssl; its country is a PrintableString.
            byte[] der = Convert.FromBase64String(
                "MIICmDCCAdKgAwIBAgIUbk2NfwNigiq8oPHGz02gSEJ0zr8wPAYJKoZIhvcNAQEKMC+gDzANBglghkgBZQMEAgEFAKEcMBoG" +
                "CSqGSIb3DQEBCDANBglghkgBZQMEAgEFADAvMQswCQYDVQQGEwJERTENMAsGA1UECgwEVGVzdDERMA8GA1UEAwwIcHNzLnRl" +
                "c3QwHhcNMjYxMjEzMjEyNDA1WhcNMjYxMjIzMjEyNDA1WjAvMQswCQYDVQQGEwJERTENMAsGA1UECgwEVGVzdDERMA8GA1UE" +
                "AwwIcHNzLnRlc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANJSflN3+IW1FyeJR9C8PoP6vR9mgQjdB3nNJGmdrSyo" +
                "BVBbJO0wwyUQfvmmQnrSzaUM7fARLPvE5bN4UFjpZEWtnjaJLiaeDVWvV8xfoHGG1GsBWUrBOewJi6yM6jcqFKVDFUcuOUzH" +
                "czRBQcdVw1OhLFypXyf9BKrnYbJMBBwtAgMBAAGjUzBRMB0GA1UdDgQWBBTV3IcvfQysRKGpg2kMLnLLzqqhgDAfBgNVHSME" +
                "GDAWgBTV3IcvfQysRKGpg2kMLnLLzqqhgDAPBgNVHRMBAf8EBTADAQH/MDwGCSqGSIb3DQEBCjAvoA8wDQYJYIZIAWUDBAIB" +
                "BQChHDAaBgkqhkiG9w0BAQgwDQYJYIZIAWUDBAIBBQADgYEAZGYVhkJ730fFKEmK0cV6AW3/L8AuV9MevoOMy/t+sJ+X0PgX" +
                "7oaVWLeBUMjs5156i3d/MwbNZQIDhlu8XbbNcFdXcrVNy2LBEpRE0fiSzvxghhUz95vSAIGYw/ShMhnhU3pO7QZE8Q9UYmD0" +
                "SG8YtbR3OyxXJud83EUXOP9bbJ0=");
            X509Certificate certificate = new X509Certificate(der);
            Assert.Equal("pss.test", certificate.getSubject().getCommonName());
            SecSHA256 sha = new SecSHA256();
            // The test takes the 470 bytes from offset 4 of the input as the signed part, so
            // getToBeSignedHash must hash exactly that span of the given bytes.
            sha.update(der, 4, 470);
            Assert.Equal(sha.digest(), certificate.getToBeSignedHash());
            // getEncoded must hand back the input bytes unchanged, the PrintableString country and
            // the PSS parameters included.
            Assert.Equal(der, certificate.getEncoded());

            // A name without common name, organization or country hashes as well.
            Assert.Equal(new Name().GetHashCode(), new Name().GetHashCode());
        }

        [Fact]
        public void Sha256OfAKnownVector()
        {
            SecSHA256 sha = new SecSHA256();
            sha.update(Encoding.ASCII.GetBytes("abc"));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", hex(sha.digest()));
            // Init resets the hash state after digest, so the second run starts fresh and must
            // give the same digest.
            sha.Init();
            // Offset 1 and count 3 pick "abc" out of "xabcx", so the ranged update must match the
            // whole-array one.
            sha.update(Encoding.ASCII.GetBytes("xabcx"), 1, 3);
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", hex(sha.digest()));
        }

        [Fact]
        public void SignatureOfAGeneratedKeyChecksWithItsPublicKey()
        {
            KeyPair keyPair = Keys.pair;
            BigInteger n = keyPair.getPublic().getModulus();
            // A 2048-bit modulus gives signatures of 2048 / 8 = 256 bytes, the length checked
            // below.
            Assert.Equal(2048, n.bitLength());

            byte[] data = Encoding.ASCII.GetBytes("public key DER");
            byte[] signature = Cryptography.signSHA256HashedData(data, keyPair.getPrivate());
            Assert.Equal(256, signature.Length);

            SecSHA256 sha = new SecSHA256();
            sha.update(data);
            byte[] expected = PKCS1.pad(sha.digest(), 256, 1);
            // Raising the signature, read as a positive number, to the public exponent mod n
            // undoes the private-key step; the result should be the padded digest.
            byte[] opened = new BigInteger(1, signature).modPow(keyPair.getPublic().getExponent(), n).toByteArray();
            // getFixedLengthArray brings the opened bytes to 256, the length of the expected
            // block, before the two are compared.
            Assert.Equal(expected, ArrayUtil.getFixedLengthArray(opened, 256));

            // Asking for fewer bytes than the array holds is expected to throw ArgumentException
            // rather than drop bytes.
            Assert.Throws<ArgumentException>(() => ArrayUtil.getFixedLengthArray(new byte[] { 1, 2, 3 }, 2));
        }
    }

    /// <summary>
    /// Two key pairs, made by the program's generator, for all tests.
    /// </summary>
    internal static class Keys
    {
        /// <summary>
        /// Static readonly fields are set once, when Keys is first used, so every test in the run
        /// sees the same two 2048-bit pairs.
        /// </summary>
        internal static readonly KeyPair pair = new RSAKeyGenerator(2048).generateKeyPair();
        internal static readonly KeyPair other = new RSAKeyGenerator(2048).generateKeyPair();
    }
}
