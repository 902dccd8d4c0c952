/*
 * Defines the abstract contract for a digest provider: subclasses supply incremental update, the
 * final digest, reset through Init, a fresh instance and the OIDs tied to the digest. The stream
 * overloads read input in 2000-byte chunks and feed each chunk to this algorithm and, when given,
 * to a second one, so both hash the same bytes in one pass.
 */
using BrariTro.CoreClasses.ASN._1;

namespace GalroTo.CryptoLib
{
    /// <summary>
    /// Base class for a message digest provider.
    /// </summary>
    public abstract class HashAlgorithm
    {
        #region Abstract methods

        public abstract ASNObjectIdentifier getOid();
        public abstract ASNObjectIdentifier getOidWithEcDsa();
        public abstract ASNObjectIdentifier getOidWithRsa();

        public abstract void update(byte[] input);

        public abstract void update(byte[] input, int offset, int len);

        public abstract byte[] digest();

        public abstract void Init();

        /// <summary>
        /// Returns a deep copy of this <code>HashAlgorithm</code> instance.
        /// </summary>
        /// <returns>The deep copy.</returns>
        public abstract HashAlgorithm getNewInstance();
        #endregion

        #region Virtual methods

        public void update(System.IO.Stream stream)
        {
            update(stream, null);
        }
        public void update(System.IO.Stream stream, HashAlgorithm secondHashAlg) 
        {
            const int bufferlen = 2000;
            int len = 0;
            int hashed = 0;
            byte[] buf = new byte[bufferlen];

            while (true)
            {
                len = stream.Read(buf, 0, bufferlen);

                // Read reports how many bytes it filled, up to 2000, and only that many are
                // hashed. A result of zero or less ends the loop, so an empty stream adds nothing.
                if (len <= 0)
                    break;
                hashed += len;
                update(buf, 0, len);
                if (secondHashAlg != null)
                {
                    secondHashAlg.update(buf, 0, len);
                }
            }
        }
        #endregion
    }
}
