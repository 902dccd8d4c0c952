/*
 * Collects every update in a memory buffer, and each digest call computes SHA-256 over the whole
 * buffer with the framework's SHA256; nothing is hashed incrementally. Init replaces the buffer,
 * so a new message starts only after Init. getNewInstance gives a fresh empty digest. The three
 * OID methods each return a new identifier object: SHA-256 alone, with RSA and with ECDSA.
 */
using System.IO;
using BrariTro.CoreClasses.ASN._1;
using GalroTo.CryptoLib;

namespace BrariTro.CoreClasses.Cryptography.CryptoLib
{
    /// <summary>
    /// SHA-256 digest provider. As with SecSHA1, digest does not reset the state; Init does.
    /// </summary>
    public class SecSHA256 : HashAlgorithm
    {
        private MemoryStream input;

        public SecSHA256()
        {
            Init();
        }

        public override void Init()
        {
            input = new MemoryStream();
        }

        public override HashAlgorithm getNewInstance()
        {
            return new SecSHA256();
        }

        public override void update(byte[] data)
        {
            update(data, 0, data.Length);
        }

        public override void update(byte[] data, int offset, int len)
        {
            input.Write(data, offset, len);
        }

        public override byte[] digest()
        {
            using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // A second digest call without Init returns the same hash, and later updates
                // extend the same message.
                return sha256.ComputeHash(input.ToArray());
            }
        }

        public override ASNObjectIdentifier getOid()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.SHA256);
        }

        public override ASNObjectIdentifier getOidWithRsa()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.RSA_WITH_SHA256);
        }

        public override ASNObjectIdentifier getOidWithEcDsa()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.ECDSA_PLAIN_SHA256);
        }
    }
}
