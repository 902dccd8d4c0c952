/*
 * String helpers. One strips leading and trailing space characters. The other renders a byte array
 * as uppercase hex, optionally inserting spaces and line breaks after fixed byte counts. The
 * single-argument overload calls the full one with both counts set to zero, which turns grouping
 * off.
 */
using System;
using System.Linq;
using System.Text;

namespace BrariTro
{
    public class StringUtil
    {
        /// <summary>
        /// Unlike String.Trim(), this removes only the ' ' character, so tabs and newlines stay.
        /// Null comes back as null, an all-space string becomes empty, and "  ab " gives "ab".
        /// </summary>
        public static String trimLeadingAndFinalSpaces(String strInputString)
        {
            String strOutputString = strInputString;
            if (strInputString != null)
            {
                while (strOutputString.StartsWith(" "))
                {
                    strOutputString = strOutputString.Substring(1);
                }
                while (strOutputString.EndsWith(" "))
                {
                    strOutputString = strOutputString.Substring(0, strOutputString.Length - 1);
                }
            }
            return strOutputString;

        }
        //all bytes in an array as a text string
         public static String byteArrayToString(byte[] array)
         {
             return byteArrayToString(array, 0, 0);
         }

        public static String byteArrayToString(byte[] array, int newLineAfterLength, int spaceAfterLength)
        {
            if (array == null)
                return "array is null";
            // Initial capacity is two hex digits per byte plus room for separators. For example,
            // 20 bytes with a newline every 8 and a space every 4 gives 10+2+1+5+1 = 19 extra, so
            // 59 in total. This is only a hint; StringBuilder grows past it if needed.
            int extraSize = 10;
            if (newLineAfterLength > 0)
            {
                extraSize = extraSize + (array.Length / newLineAfterLength);
                extraSize++; // the end and rounding errors 
            }
            if (spaceAfterLength > 0)
            {
                extraSize = extraSize + (array.Length / spaceAfterLength);
                extraSize++; // the end and rounding errors 

            }
	        StringBuilder tStringBuilder = new StringBuilder((array.Length * 2) + extraSize);

	        for (int i = 0; i < array.Length; ++i){
		        tStringBuilder.AppendFormat("{0:X2}", array[i]); // create a two digit hex (heading 0 if necessary) ; slower, but easier to read
                if (spaceAfterLength > 0)
                {
                    // The space is appended before the newline, so when both counts land on the
                    // same byte the line ends with a trailing space. A count of zero or less turns
                    // that separator off.
                    if (((i+1) % spaceAfterLength) == 0)
                    {
                        tStringBuilder.Append(" ");
                    }
                }
                if (newLineAfterLength > 0)
                {
                    if (((i+1) % newLineAfterLength) == 0)
                    {
                        tStringBuilder.AppendLine(); 
                    }
                }
	        }
	        return (tStringBuilder.ToString());
        }
 
    }
}
