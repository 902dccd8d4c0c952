/*
 * Provides logical, zero-filling right shifts for signed 32- and 64-bit values.
 */
using System;

namespace GalroTo.Common
{
    public class MathUtil
    {

        public static Int32 UnsignedRightShift(Int32 n, Int32 s)
        {
            Int32 a = n >> s;
            if (n < 0)
            {
                // The shift count ~s masks to 31 - s, which adds 2^(32-s); for example, -2 >> 1
                // gives -1 + int.MinValue = int.MaxValue.
                a += 2 << ~s;
            }
            return a;
        }


        public static Int64 UnsignedRightShift(Int64 n, Int32 s)
        {
            Int64 a = n >> s;
            if (n < 0)
            {
                a += 2L << ~s;
            }
            return a;
        }
    }
}
