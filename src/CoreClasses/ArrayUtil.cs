using System;

namespace BrariTro.CoreClasses
{
    public static class ArrayUtil
    {
        public static bool areEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares the octets as unsigned numbers, then the lengths: negative if a comes first,
        /// 0 if equal, positive if b comes first. With 'signed' true the octets compare as signed
        /// numbers.
        /// </summary>
        public static int compared(byte[] a, byte[] b, bool signed)
        {
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                int x = signed ? (sbyte)a[i] : a[i];
                int y = signed ? (sbyte)b[i] : b[i];
                if (x != y)
                {
                    return x - y;
                }
            }
            return a.Length - b.Length;
        }

        /// <summary>
        /// Left-pads with zeros or drops leading zero octets to get exactly 'length' octets;
        /// throws ArgumentException if the value does not fit.
        /// </summary>
        public static byte[] getFixedLengthArray(byte[] data, int length)
        {
            int start = 0;
            while (data.Length - start > length && data[start] == 0)
            {
                start++;
            }
            if (data.Length - start > length)
            {
                throw new ArgumentException("Value needs " + (data.Length - start) + " octets, more than " + length);
            }
            byte[] result = new byte[length];
            Array.Copy(data, start, result, length - (data.Length - start), data.Length - start);
            return result;
        }

        /// <summary>
        /// The four octets of 'value', most significant first.
        /// </summary>
        public static byte[] integerToByteArray(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public static byte[] xor(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                result[i] = (byte)(a[i] ^ b[i]);
            }
            return result;
        }
    }
}
