/*
 * Wraps System.Numerics.BigInteger in an immutable class, and each arithmetic call returns a new
 * instance around the result. Byte arrays are converted by reversing the little-endian order that
 * System.Numerics uses. The probable-prime constructor draws random candidates until one survives
 * trial division by the sieved small primes and the Miller-Rabin rounds. mod keeps residues
 * non-negative and is internal; SecPrivateKeyRSA and SafeKey call it on value directly.
 */
using System;
using System.Globalization;
using N = System.Numerics;

namespace GalroTo.Utilities.Mathematics
{
    /// <summary>
    /// An immutable arbitrary-precision integer with the members of the Java class of that name,
    /// backed by System.Numerics.BigInteger. Byte arrays are big-endian two's complement.
    /// </summary>
    public class BigInteger : IComparable, IComparable<BigInteger>
    {
        public static readonly BigInteger ONE = valueOf(1);

        // Primes below 2000, used to sieve prime candidates before the Miller-Rabin test.
        private static readonly int[] smallPrimes = sieve(2000);

        internal readonly N.BigInteger value;

        internal BigInteger(N.BigInteger value)
        {
            this.value = value;
        }

        /// <summary>
        /// Parses decimal text; throws FormatException for anything else.
        /// </summary>
        public BigInteger(string decimalText)
        {
            value = N.BigInteger.Parse(decimalText, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        public BigInteger(byte[] twosComplement)
        {
            // Cloned so that reversing into little-endian order leaves the caller's array
            // untouched; an empty array gives zero.
            byte[] littleEndian = (byte[])twosComplement.Clone();
            Array.Reverse(littleEndian);
            value = new N.BigInteger(littleEndian);
        }

        public BigInteger(int signum, byte[] magnitude)
        {
            // An extra zero octet on top keeps the magnitude non-negative even when its first
            // octet has the high bit set, so { 0x80 } gives 128, not -128. A negative signum then
            // negates the value.
            byte[] littleEndian = new byte[magnitude.Length + 1];
            Array.Copy(magnitude, littleEndian, magnitude.Length);
            Array.Reverse(littleEndian, 0, magnitude.Length);
            value = new N.BigInteger(littleEndian);
            if (signum < 0)
            {
                value = -value;
            }
        }

        /// <summary>
        /// A probable prime of exactly 'bitLength' bits, wrong with a probability below
        /// 2^-certainty.
        /// </summary>
        public BigInteger(int bitLength, int certainty, Random rnd)
        {
            byte[] bytes = new byte[(bitLength + 7) / 8 + 1];
            N.BigInteger top = N.BigInteger.One << (bitLength - 1);
            N.BigInteger mask = (N.BigInteger.One << bitLength) - 1;
            // For example, with bitLength 8 the mask is 0xFF and top is 0x80, so every candidate
            // lies between 0xC1 and 0xFF and is odd. The spare top octet is cleared so the value
            // read is non-negative.
            do
            {
                rnd.NextBytes(bytes);
                bytes[bytes.Length - 1] = 0;
                // The two top bits are set, so that a product of two such primes has exactly twice
                // their length, and the lowest, so that the candidate is odd.
                value = (new N.BigInteger(bytes) & mask) | top | (top >> 1) | N.BigInteger.One;
            }
            while (!isProbablePrime(value, certainty, rnd));
        }

        public static BigInteger valueOf(long val)
        {
            return new BigInteger(new N.BigInteger(val));
        }

        public int intValue()
        {
            // Masking to the low 32 bits and casting through uint wraps like two's complement: -1
            // stays -1, and 2^32 + 5 gives 5.
            return unchecked((int)(uint)(value & uint.MaxValue));
        }

        public long longValue()
        {
            return unchecked((long)(ulong)(value & ulong.MaxValue));
        }

        /// <summary>
        /// The number of bits of the minimal two's complement form, without the sign bit.
        /// </summary>
        public int bitLength()
        {
            // A negative value is mapped to -(value + 1), which needs the same number of bits; for
            // example, -128 gives 127, which is 7 bits.
            N.BigInteger v = value.Sign < 0 ? -(value + 1) : value;
            byte[] littleEndian = v.ToByteArray();
            int top = littleEndian.Length - 1;
            // Skips the zero octet that keeps a positive value's sign. For example, 255 is { FF,
            // 00 }: top ends at 0, and the loop below counts 8 bits. Zero gives 0.
            while (top > 0 && littleEndian[top] == 0)
            {
                top--;
            }
            int bits = top * 8;
            for (int b = littleEndian[top]; b > 0; b >>= 1)
            {
                bits++;
            }
            return bits;
        }

        public int compareTo(BigInteger other)
        {
            return value.CompareTo(other.value);
        }

        public BigInteger multiply(BigInteger other)
        {
            return new BigInteger(value * other.value);
        }

        public BigInteger subtract(BigInteger other)
        {
            return new BigInteger(value - other.value);
        }

        public BigInteger shiftRight(int n)
        {
            return new BigInteger(value >> n);
        }

        public BigInteger and(BigInteger other)
        {
            return new BigInteger(value & other.value);
        }

        public BigInteger modPow(BigInteger exponent, BigInteger m)
        {
            // mod keeps the result in 0..m-1 even when the base is negative.
            return new BigInteger(mod(N.BigInteger.ModPow(value, exponent.value, m.value), m.value));
        }

        /// <summary>
        /// The inverse modulo m, found with the extended Euclidean algorithm; throws
        /// ArithmeticException when there is none.
        /// </summary>
        public BigInteger modInverse(BigInteger m)
        {
            // r0 and r1 are successive remainders, and t0 and t1 are the matching coefficients of
            // this value. For the inverse of 3 mod 7, the remainders run 7, 3, 1, 0 and t0 ends at
            // -2. The gcd r0 is 1, and mod gives 5, since 3 * 5 = 15 = 1 mod 7.
            N.BigInteger r0 = m.value, r1 = mod(value, m.value);
            N.BigInteger t0 = N.BigInteger.Zero, t1 = N.BigInteger.One;
            while (!r1.IsZero)
            {
                N.BigInteger q = r0 / r1;
                N.BigInteger r = r0 - q * r1;
                r0 = r1;
                r1 = r;
                N.BigInteger t = t0 - q * t1;
                t0 = t1;
                t1 = t;
            }
            if (!r0.IsOne)
            {
                throw new ArithmeticException("BigInteger not invertible.");
            }
            return new BigInteger(mod(t0, m.value));
        }

        public byte[] toByteArray()
        {
            // ToByteArray gives minimal little-endian two's complement, and reversing makes it
            // big-endian: 128 becomes { 00, 80 } and -1 becomes { FF }.
            byte[] bytes = value.ToByteArray();
            Array.Reverse(bytes);
            return bytes;
        }

        public int CompareTo(object other)
        {
            return compareTo((BigInteger)other);
        }

        public int CompareTo(BigInteger other)
        {
            return compareTo(other);
        }

        /// <summary>
        /// Equal to another BigInteger of the same value, and to an int, uint or long of that
        /// value.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is BigInteger)
            {
                return value == ((BigInteger)other).value;
            }
            if (other is int || other is uint || other is long)
            {
                return value == Convert.ToInt64(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        internal static N.BigInteger mod(N.BigInteger a, N.BigInteger m)
        {
            // C# % keeps the sign of the dividend, so -2 % 7 is -2, and adding m gives 5; for
            // positive m the result lies in 0..m-1.
            N.BigInteger r = a % m;
            return r.Sign < 0 ? r + m : r;
        }

        private static bool isProbablePrime(N.BigInteger n, int certainty, Random rnd)
        {
            // Trial division comes first: a candidate equal to a small prime is prime, and one
            // divisible by any of them is not.
            foreach (int p in smallPrimes)
            {
                if (n == p)
                {
                    return true;
                }
                if ((n % p).IsZero)
                {
                    return false;
                }
            }
            // Miller-Rabin; each round lets a composite pass with a probability below 1/4.
            N.BigInteger nMinusOne = n - 1;
            // Writes n - 1 as d * 2^s with d odd; for example, n = 13 gives d = 3 and s = 2.
            N.BigInteger d = nMinusOne;
            int s = 0;
            while (d.IsEven)
            {
                d >>= 1;
                s++;
            }
            byte[] bytes = new byte[nMinusOne.ToByteArray().Length];
            // Each round cuts the error by a factor of 4, which is two bits, so (certainty + 1) /
            // 2 rounds reach 2^-certainty; certainty 100 takes 50 rounds.
            for (int round = 0; round < (certainty + 1) / 2; round++)
            {
                N.BigInteger a;
                do
                {
                    rnd.NextBytes(bytes);
                    // Clearing the top bit keeps the random number non-negative. Reducing mod n -
                    // 1 and rejecting values below 2 gives a witness between 2 and n - 2.
                    bytes[bytes.Length - 1] &= 0x7F;
                    a = new N.BigInteger(bytes) % nMinusOne;
                }
                while (a < 2);
                N.BigInteger x = N.BigInteger.ModPow(a, d, n);
                if (x.IsOne || x == nMinusOne)
                {
                    continue;
                }
                int i = 1;
                // Squares up to s - 1 times looking for n - 1; if it never appears, a shows that n
                // is composite.
                for (; i < s && x != nMinusOne; i++)
                {
                    x = N.BigInteger.ModPow(x, 2, n);
                }
                if (x != nMinusOne)
                {
                    return false;
                }
            }
            return true;
        }

        private static int[] sieve(int limit)
        {
            bool[] composite = new bool[limit];
            System.Collections.Generic.List<int> primes = new System.Collections.Generic.List<int>();
            for (int i = 2; i < limit; i++)
            {
                if (!composite[i])
                {
                    primes.Add(i);
                    // Starting at i * i is enough, because smaller multiples of i have a smaller
                    // prime factor and were already marked.
                    for (int j = i * i; j < limit; j += i)
                    {
                        composite[j] = true;
                    }
                }
            }
            return primes.ToArray();
        }
    }
}
