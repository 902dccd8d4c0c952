using GalroTo.Common;
using System;
using BrariTro.CoreClasses.ASN._1;

namespace GalroTo.CryptoLib
{
    /// <summary>
    /// SHA-1 digest provider.
    /// </summary>
    public class SecSHA1 : HashAlgorithm
    {
        /// <summary>
        /// buffer holds the partial 64-byte block between update calls. buffered is its fill level
        /// and is always 0..63 once update returns. count is the number of bytes fed since the last
        /// reset.
        /// </summary>
        private byte[] buffer;
        private int buffered;
        private long count;

        private const int HASH_LENGTH = 20; // 5 element * 4 bytes (int to byte)
        private const int DATA_LENGTH = 64;

        /// <summary>
        /// _data, tmp and w are scratch space that every block overwrites. Because of this, one
        /// instance must not be used from several threads at once.
        /// </summary>
        private int[] _data;
        private int[] _digest;
        private byte[] tmp;

        int[] w;

        public override HashAlgorithm getNewInstance()
        {
            return new SecSHA1();
        }

        protected int getDigestLength()
        {
            return HASH_LENGTH;
        }

        protected int getDataLength()
        {
            return DATA_LENGTH;
        }

        /// <summary>
        /// buffer is allocated only here. Init does not clear it, but the stale bytes are ignored
        /// because reset sets buffered back to 0.
        /// </summary>
        public SecSHA1()
        {
            buffer = new byte[DATA_LENGTH];
            InternalInit();
        }

        /// <summary>
        /// digest does not reset the state, so Init is needed before hashing another message. Init
        /// reallocates the scratch arrays and restores the initial chaining values.
        /// </summary>
        public override void Init()
        {
            InternalInit();
        }

        private void InternalInit()
        {
            _digest = new int[5];
            _data = new int[16];
            tmp = new byte[64];

            w = new int[80];

            reset();

        }

        /// <summary>
        /// These are the standard SHA-1 initial chaining values. The three above int.MaxValue need
        /// unchecked casts to fit an int.
        /// </summary>
        private void reset()
        {
            buffered = 0;
            count = 0L;
            _digest[0] = 0x67452301;
            _digest[1] = unchecked((int)0xefcdab89);
            _digest[2] = unchecked((int)0x98badcfe);
            _digest[3] = 0x10325476;
            _digest[4] = unchecked((int)0xc3d2e1f0);
        }


        /// <summary>
        /// This method will process 64 bytes of data.
        /// Extract in[0..63] and do some magic with it
        /// </summary>
        /// <param name="in0">the input buffer to process (must have a length >= 64)</param>
        private void transform(byte[] in0)
        {
            // copy byte array to int array and call transform
            byte2int(in0, 0, _data, 0, 16);
            // _data is shared scratch and is overwritten here. in0 must hold at least 64 bytes
            // from index 0.
            transform(_data);
        }

        /// <summary>
        /// A final call to the digest method takes the input buffer (up to 63 bytes left)
        /// Standard message padding works like this: Append a bit "1" to the end of the
        /// message. This is followed by d "0" bits, where d is the smallest non-negative
        /// solution to the equation length + 1 + d = _dataLength. Append the 64-bit
        /// representation of the original length of the message. The padded message length is now
        /// divisible by _dataLength
        /// </summary>
        /// <param name="in0"> the in buffer which needs padding (must have a length less then 56)</param>
        /// <param name="pos">the current position in the buffer (before padding)</param>
        /// <returns>the hash value of the passed data</returns>
        protected byte[] digest(byte[] in0, int pos)
        {
            // copy the rest of the bytes into the current block
            if (pos != 0)
            {
                // The tail is copied into tmp so that buffer is left unchanged. tmp can still hold
                // bytes from an earlier digest, but every position up to 56 is rewritten below.
                Array.Copy(in0, 0, tmp, 0, pos);
            }

            // append bit '1' to the message
            tmp[pos++] = 0x80;
            // The 8-byte length must start at byte 56. With 55 bytes buffered, the 0x80 lands at
            // 55, pos becomes 56, and one block is enough. With 56 bytes buffered, pos becomes 57,
            // so this block is zero-filled and hashed, and the length goes into a second block.
            if (pos > 56)
            {
                // pad message with 0's (padding step 1)
                while (pos < 64)
                {
                    tmp[pos++] = 0;
                }
                // copy byte array to int array and call transform to
                // get the new digest 
                byte2int(tmp, 0, _data, 0, 16);
                transform(_data);
                // The next block is made of zero padding plus the length only.
                pos = 0;
            }

            // padding step 1
            while (pos < 56)
            {
                // tmp is reused between calls, so these bytes must be written explicitly rather
                // than assumed to be zero.
                tmp[pos++] = 0;
            }

            // copy remaining data to first 56 bytes of the transform array
            byte2int(tmp, 0, _data, 0, 14);
            // store the number of overall bits in the two last int values of the
            // 64 byte transform array (padding step 2)
            long l = bitcount();
            // The bit count is stored high word first. For example, 3 bytes give l = 24, so
            // _data[14] = 0 and _data[15] = 24.
            _data[14] = (int)MathUtil.UnsignedRightShift(l, 32); // high-order first
            _data[15] = (int)l;
            transform(_data);

            // Each of the five chaining values is written most significant byte first. For
            // example, 0x67452301 becomes 67 45 23 01, which gives 5 × 4 = 20 bytes.
            byte[] res = new byte[HASH_LENGTH];
            int j = 0;
            for (int i = 0; i < 5; i++)
            {
                int k = _digest[i];
                res[j++] = (byte)MathUtil.UnsignedRightShift(k, 24);
                res[j++] = (byte)MathUtil.UnsignedRightShift(k, 16);
                res[j++] = (byte)MathUtil.UnsignedRightShift(k, 8);
                res[j++] = (byte)k;
            }
            return res;
        }

        // Round 1 - f1, a, b, c, d, 0,  3, k1
        private static int f1(int a, int b, int c)
        {
            // c ^ (a & (b ^ c)) picks bits of b where a is 1 and bits of c where a is 0, using
            // fewer operations. The round constant is added inside f1, so the step lines only add
            // the shifted term and w[t].
            return (c ^ (a & (b ^ c))) + 0x5a827999;
        }

        // Round 2 - f2, incrementally change ABCDE
        private static int f2(int a, int b, int c)
        {
            return (a ^ b ^ c) + 0x6ed9eba1;
        }

        // Round 3 - f3, incrementally change ABCDE
        private static int f3(int a, int b, int c)
        {
            // 0x8f1bbcdc and 0xca62c1d6 exceed int.MaxValue, so they are uint literals. The sum is
            // widened to long and narrowed back inside unchecked, which keeps it from throwing
            // under checked compilation.
            return unchecked((int)((((a & b) | (c & (a | b))) + 0x8f1bbcdc))) & unchecked((int)0xFFFFFFFF);
        }

        private static int f4(int a, int b, int c)
        {
            return unchecked((int)((((a ^ b ^ c) + 0xca62c1d6)))) & unchecked((int)0xFFFFFFFF);
        }

        /// <summary>
        /// This is the SHA code as specified in FIPS 180-1.  It operates on single blocks
        /// of 64 byte, on which the digest operation must loop. A simple caching system
        /// provides the interface which supports operation on arrays of any size
        /// </summary>
        /// <param name="X">a block of 64 byte length</param>
        private void transform(int[] X)
        {
            // Working copies of the chaining values. _digest must stay unchanged until the end of
            // the block, because the original values are added back at the end.
            int digestA = _digest[0];
            int digestB = _digest[1];
            int digestC = _digest[2];
            int digestD = _digest[3];
            int digestE = _digest[4];

            // set w[] as described below
            int[] w = this.w;
            // The first 16 schedule words are the block itself.
            for (int i = 0; i < 16; i++)
            {
                w[i] = X[i];
            }
            // Each of w[16..79] depends on w[t-16], w[t-14], w[t-8] and w[t-3]. They must
            // therefore be filled in ascending order before any step reads them.
            for (int t = 16; t < 80; t++)
            {
                // this uses the SHA1 step B
                int tmp = w[t - 16] ^ w[t - 14] ^ w[t - 8] ^ w[t - 3];

                // SHA1 step C
                w[t] = tmp;
                w[t] = (tmp << 1) | MathUtil.UnsignedRightShift(tmp, (-1));

            }


            // Round 1 covers steps 0 to 19. Each line pair adds into one working value and alters
            // the next one, instead of moving values between variables. The roles shift by one
            // position each step, so after every five steps, and after all 80, they line up with
            // A..E again. Every addition must wrap modulo 2^32, which relies on the default
            // unchecked context.
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f1(digestB, digestC, digestD) + w[0];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f1(digestA, digestB, digestC) + w[1];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f1(digestE, digestA, digestB) + w[2];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f1(digestD, digestE, digestA) + w[3];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f1(digestC, digestD, digestE) + w[4];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f1(digestB, digestC, digestD) + w[5];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f1(digestA, digestB, digestC) + w[6];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f1(digestE, digestA, digestB) + w[7];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f1(digestD, digestE, digestA) + w[8];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f1(digestC, digestD, digestE) + w[9];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f1(digestB, digestC, digestD) + w[10];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f1(digestA, digestB, digestC) + w[11];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f1(digestE, digestA, digestB) + w[12];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f1(digestD, digestE, digestA) + w[13];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f1(digestC, digestD, digestE) + w[14];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f1(digestB, digestC, digestD) + w[15];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f1(digestA, digestB, digestC) + w[16];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f1(digestE, digestA, digestB) + w[17];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f1(digestD, digestE, digestA) + w[18];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f1(digestC, digestD, digestE) + w[19];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));

            // Round 2 - f2, incrementally change ABCDE
            // f2(a,b,c) = a ^ b ^ c
            // (this is the same for all four groups)
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f2(digestB, digestC, digestD) + w[20];
            // Round 2 covers steps 20 to 39 and keeps the same five-step role pattern.
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f2(digestA, digestB, digestC) + w[21];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f2(digestE, digestA, digestB) + w[22];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f2(digestD, digestE, digestA) + w[23];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f2(digestC, digestD, digestE) + w[24];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f2(digestB, digestC, digestD) + w[25];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f2(digestA, digestB, digestC) + w[26];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f2(digestE, digestA, digestB) + w[27];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f2(digestD, digestE, digestA) + w[28];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f2(digestC, digestD, digestE) + w[29];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f2(digestB, digestC, digestD) + w[30];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f2(digestA, digestB, digestC) + w[31];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f2(digestE, digestA, digestB) + w[32];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f2(digestD, digestE, digestA) + w[33];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f2(digestC, digestD, digestE) + w[34];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f2(digestB, digestC, digestD) + w[35];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f2(digestA, digestB, digestC) + w[36];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f2(digestE, digestA, digestB) + w[37];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f2(digestD, digestE, digestA) + w[38];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f2(digestC, digestD, digestE) + w[39];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));

            // Round 3 - f3, incrementally change ABCDE
            // f3(a,b,c) = (a & b) | (a & c) | (b & c)
            // which is equivalent to (a & b) | (c & (a | b))
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f3(digestB, digestC, digestD) + w[40];
            // Round 3 covers steps 40 to 59.
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f3(digestA, digestB, digestC) + w[41];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f3(digestE, digestA, digestB) + w[42];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f3(digestD, digestE, digestA) + w[43];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f3(digestC, digestD, digestE) + w[44];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f3(digestB, digestC, digestD) + w[45];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f3(digestA, digestB, digestC) + w[46];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f3(digestE, digestA, digestB) + w[47];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f3(digestD, digestE, digestA) + w[48];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f3(digestC, digestD, digestE) + w[49];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f3(digestB, digestC, digestD) + w[50];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f3(digestA, digestB, digestC) + w[51];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f3(digestE, digestA, digestB) + w[52];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f3(digestD, digestE, digestA) + w[53];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f3(digestC, digestD, digestE) + w[54];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f3(digestB, digestC, digestD) + w[55];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f3(digestA, digestB, digestC) + w[56];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f3(digestE, digestA, digestB) + w[57];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f3(digestD, digestE, digestA) + w[58];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f3(digestC, digestD, digestE) + w[59];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));

            // Round 4 - f4, incrementally change ABCDE
            // f4(a,b,c) = a ^ b ^ c
            // (this is the same for all four groups)
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f4(digestB, digestC, digestD) + w[60];
            // Round 4 covers steps 60 to 79. The last step leaves each working value in the role
            // it had at the start.
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f4(digestA, digestB, digestC) + w[61];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f4(digestE, digestA, digestB) + w[62];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f4(digestD, digestE, digestA) + w[63];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f4(digestC, digestD, digestE) + w[64];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f4(digestB, digestC, digestD) + w[65];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f4(digestA, digestB, digestC) + w[66];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f4(digestE, digestA, digestB) + w[67];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f4(digestD, digestE, digestA) + w[68];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f4(digestC, digestD, digestE) + w[69];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f4(digestB, digestC, digestD) + w[70];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f4(digestA, digestB, digestC) + w[71];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f4(digestE, digestA, digestB) + w[72];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f4(digestD, digestE, digestA) + w[73];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f4(digestC, digestD, digestE) + w[74];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));
            digestE += ((digestA << 5) | MathUtil.UnsignedRightShift(digestA, (-5))) + f4(digestB, digestC, digestD) + w[75];
            digestB = (digestB << 30) | MathUtil.UnsignedRightShift(digestB, (-30));
            digestD += ((digestE << 5) | MathUtil.UnsignedRightShift(digestE, (-5))) + f4(digestA, digestB, digestC) + w[76];
            digestA = (digestA << 30) | MathUtil.UnsignedRightShift(digestA, (-30));
            digestC += ((digestD << 5) | MathUtil.UnsignedRightShift(digestD, (-5))) + f4(digestE, digestA, digestB) + w[77];
            digestE = (digestE << 30) | MathUtil.UnsignedRightShift(digestE, (-30));
            digestB += ((digestC << 5) | MathUtil.UnsignedRightShift(digestC, (-5))) + f4(digestD, digestE, digestA) + w[78];
            digestD = (digestD << 30) | MathUtil.UnsignedRightShift(digestD, (-30));
            digestA += ((digestB << 5) | MathUtil.UnsignedRightShift(digestB, (-5))) + f4(digestC, digestD, digestE) + w[79];
            digestC = (digestC << 30) | MathUtil.UnsignedRightShift(digestC, (-30));

            // This feeds the block's result back into the chaining state, with each sum wrapping
            // modulo 2^32. The next block and the final output both read these values.
            _digest[0] = _digest[0] + digestA;
            _digest[1] = _digest[1] + digestB;
            _digest[2] = _digest[2] + digestC;
            _digest[3] = _digest[3] + digestD;
            _digest[4] = _digest[4] + digestE;
        }

        /// <summary>
        /// This packs four bytes into each int, most significant first. For example, bytes 01 02 03
        /// 04 become 0x01020304. It reads 4 × length bytes starting at srcOffset, so src must hold
        /// at least that many.
        /// </summary>
        private void byte2int(byte[] src, int srcOffset, int[] dst, int dstOffset, int length)
        {
            while (length-- > 0)
            {
                dst[dstOffset++] = (src[srcOffset++] << 24) |
              ((src[srcOffset++] & 0xff) << 16) |
              ((src[srcOffset++] & 0xff) << 8) |
              ((src[srcOffset++] & 0xff));
            }
        }
        /// <summary>
        /// count is kept in bytes and converted to bits only here. For example, 3 bytes give 24.
        /// </summary>
        protected long bitcount()
        {
            return this.count * 8;
        }

        /// <summary>
        /// The update method takes the array in.
        /// It checks the input buffer by taking into account its present size, and operates
        /// one or more times on the input. If there are insufficient input data available,
        /// the bytes are collected in a temporary buffer and tested
        /// </summary>
        /// <param name="data">one bytes to update the digest</param>
        public override void update(byte[] data)
        {
            // A null array throws NullReferenceException at data.Length.
            update(data, 0, data.Length);
        }

        /// <summary>
        /// This routine does it all. The update method takes the array in.
        /// It checks the input buffer by taking into account its present size, and operates
        /// one or more times on the input. If there are insufficient input data available,
        /// the bytes are collected in a temporary buffer and tested. If the temporary
        /// buffer fills the bytes must be operated on 
        /// </summary>
        /// <param name="dataIn">a byte array to update the digest</param>
        /// <param name="offset">the start index for the digest array</param>
        /// <param name="length">the length of the data in the digest array</param>
        public override void update(byte[] dataIn, int offset, int length)
        {
            // we have some data
            count += length;

            // effective data length of the buffer
            // (buffered + len) < _dataLength
            int dataLen = DATA_LENGTH;

            // proceed until filling the buffer with the current transform block wouldn't reach
            // DATA_LENGTH
            // buffered = 2, len = 15 => 15 < (_dataLength = 64 - 2 = 62) -> process data
            while (length >= (dataLen = DATA_LENGTH - buffered))
            {
                // This fills the rest of the current block and hashes it. For example, with
                // buffered = 2 and length = 100, it copies 62 bytes and hashes them, leaving 38.
                // Those 38 are less than 64, so the loop stops and they are stored with buffered =
                // 38.
                Array.Copy(dataIn, offset, buffer, buffered, dataLen);
                // digests the current transform block
                transform(buffer);

                // decrease the data length by the length which was buffered
                length -= dataLen;

                // increase the dataIn array offset by the length which was buffered
                offset += dataLen;

                // reset the buffer length
                buffered = 0;
            }

            // collect the data within the buffer
            if (length > 0)
            {
                // Only fewer than DATA_LENGTH - buffered bytes reach this point, so buffered stays
                // below 64.
                Array.Copy(dataIn, offset, buffer, buffered, length);
                buffered += length;
            }
        }

        /// <summary>
        /// This method is called after inpu is read. It pads out the message to be a multiple
        /// of 64 bytes in length, with the last 8 bytes of the pad field representing the
        /// length of the input. In this implementation a temporary buffer is allocated, which
        /// may be up to twice the size of the digesting buffer
        /// </summary>
        /// <returns> the crypted buffer (length == _hashLength</returns>
        public override byte[] digest()
        {
            // The bytes still buffered become the final, padded block or blocks.
            return digest(buffer, buffered);
        }

        /// <summary>
        /// Each call returns a new identifier object.
        /// </summary>
        public override ASNObjectIdentifier getOid()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.SHA1);
        }

        public override ASNObjectIdentifier getOidWithRsa()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.RSA_WITH_SHA1);
        }

        public override ASNObjectIdentifier getOidWithEcDsa()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.ECDSA_PLAIN_SHA1);
        }
    }
}
