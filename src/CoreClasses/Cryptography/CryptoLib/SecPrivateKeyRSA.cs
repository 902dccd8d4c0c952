using GalroTo.Utilities.Mathematics;
using N = System.Numerics;

namespace BrariTro.CoreClasses.Cryptography.CryptoLib
{
    /// <summary>
    /// RSA private key with its prime factors, for the private-key operation with the Chinese
    /// remainder theorem.
    /// </summary>
    public class SecPrivateKeyRSA
    {
        private readonly BigInteger e;
        private readonly BigInteger d;
        private readonly BigInteger p;
        private readonly BigInteger q;
        private readonly BigInteger n;

        public SecPrivateKeyRSA(BigInteger e, BigInteger d, BigInteger p, BigInteger q)
        {
            this.e = e;
            this.d = d;
            this.p = p;
            this.q = q;
            n = p.multiply(q);
        }

        public BigInteger getModulus()
        {
            return n;
        }

        public BigInteger getPubExponent()
        {
            return e;
        }

        public BigInteger getPrivExponent()
        {
            return d;
        }

        public BigInteger getP()
        {
            return p;
        }

        public BigInteger getQ()
        {
            return q;
        }

        /// <summary>
        /// The raw private-key operation block^d mod n, as many octets as the modulus has.
        /// </summary>
        public byte[] decrypt(byte[] block)
        {
            N.BigInteger m = new BigInteger(1, block).value;
            N.BigInteger mP = N.BigInteger.ModPow(m, d.value % (p.value - 1), p.value);
            N.BigInteger mQ = N.BigInteger.ModPow(m, d.value % (q.value - 1), q.value);
            N.BigInteger h = BigInteger.mod(q.modInverse(p).value * (mP - mQ), p.value);
            BigInteger result = new BigInteger(mQ + h * q.value);
            return ArrayUtil.getFixedLengthArray(result.toByteArray(), (n.bitLength() + 7) / 8);
        }
    }
}
