using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// UTCTime or GeneralizedTime. The text is read by fixed positions, and the GMT offset is
    /// stored apart from date without being applied to it.
    /// </summary>
    public class ASNTime : ASNObject
    {

        /// <summary>
        /// Both formats stop at minutes. Seconds, fraction and offset are handled separately.
        /// </summary>
        public static string dfUTCDate = "yyMMddHHmm";

        public static string dfGeneralizedDate = "yyyyMMddHHmm";

        // Fields.
        readonly DateTime date;

        // True if GMT offset is plus from UTC.
        bool gmtPlus;

        // Hours of GMT offset.
        int gmtOffsetHours;

        // Minutes of GMT offset.
        int gmtOffsetMinutes;

        // True if seconds are in the encoding.
        readonly bool codeSeconds;

        // Fractions of seconds.
        readonly string fraction;

        // True if this is a GeneralizedTime instead of UTCTime.
        bool generalizedTime;

        /// <summary>
        /// Construct an ASNTime from its DER encoding. If the bool 'generalizedTime' is true the
        /// DER type must be GeneralizedTime, otherwise it must be UTCTime.
        /// </summary>
        /// <param name="valueDer"></param>
        /// <param name="generalizedTime"></param>
        /// <exception cref="FormatException"></exception>
        public ASNTime(byte[] valueDer, bool generalizedTime)
        {
            init(valueDer);
            this.generalizedTime = generalizedTime;
            codeSeconds = false;
            var str = Encoding.UTF8.GetString(valueDer);
            // An empty value leaves date at its default and sets no other field.
            if (str.Length > 0)
            {
                try
                {
                    // i is the year width minus 8, so i + 8 is the first character after the
                    // minutes: index 10 for UTCTime and index 12 for GeneralizedTime.
                    var i = 0;
                    if (generalizedTime)
                    {
                        DateTime.TryParseExact(str.Substring(0, 12), dfGeneralizedDate, null, System.Globalization.DateTimeStyles.None, out date);
                        i = 4;
                    }
                    else
                    {
                        DateTime.TryParseExact(str.Substring(0, 10), dfUTCDate, null, System.Globalization.DateTimeStyles.None, out date);
                        i = 2;
                    }
                    // A string that is too short makes ElementAt or Substring throw
                    // ArgumentOutOfRangeException, which the catch below turns into a
                    // FormatException.
                    var currChar = str.ElementAt<char>(i + 8);
                    switch (currChar)
                    {
                        case '+':
                        case '-':
                            // The offset is five characters: a sign, two hour digits and two
                            // minute digits.
                            parseGMTOffset(str.Substring(i + 8, 5));
                            break;
                        case 'Z':
                            break;
                        default:
                            // Any other character starts two digits of seconds. Non-digits make
                            // Int32.Parse throw FormatException directly.
                            date = date.AddSeconds((double)Int32.Parse(str.Substring(i + 8, 2)));
                            codeSeconds = true;
                            // A string that ends right after the seconds is accepted, with no zone
                            // marker.
                            if (str.Length > i + 10)
                            {
                                currChar = str.ElementAt<char>(i + 10);
                                switch (currChar)
                                {
                                    case 'Z':
                                        break;
                                    case '+':
                                    case '-':
                                        parseGMTOffset(str.Substring(i + 10, 5));
                                        break;
                                    case '.':
                                        var sI = i + 11;
                                        var eI = sI;
                                        // The scan stops at the first non-digit. If the string
                                        // ends in digits, ElementAt runs past the end and the
                                        // result is a FormatException.
                                        while (Char.IsDigit(str.ElementAt<char>(eI)))
                                        {
                                            eI++;
                                        }
                                        fraction = str.Substring(sI, eI - sI);
                                        currChar = str.ElementAt<char>(eI);
                                        switch (currChar)
                                        {
                                            case 'Z':
                                                break;
                                            case '+':
                                            case '-':
                                                parseGMTOffset(str.Substring(eI, 5));
                                                break;
                                            default:
                                                throw new FormatException("ASNTime after fraction " + str);
                                        }
                                        break;
                                    default:
                                        throw new FormatException("Invalid ASNTime: " + str);
                                }
                            }

                            break;
                    }
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new FormatException("Invalid ASNTime '" + str + "': " + e.Message);
                }
            }
        }

        /// <summary>
        /// Public constructor to build the internal fields from the date.
        /// The DateTime instance will be stored in this object is 'date'
        /// is not null.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="enforceGeneralizedTime"></param>
        public ASNTime(DateTime date, bool enforceGeneralizedTime)
        {
            var year = date.Year;
            // Only years 1950 to 2049 fit UTCTime's two-digit year. Any other year, or an explicit
            // request, selects GeneralizedTime.
            if (enforceGeneralizedTime || year < 1950 || year > 2049)
            {
                generalizedTime = true;
            }
            else
            {
                generalizedTime = false;
            }

            this.date = date;
            // A zero offset makes the encoding end in 'Z'. date itself is not converted to UTC.
            gmtOffsetHours = 0;
            gmtOffsetMinutes = 0;
            codeSeconds = true;
            // valueDer must be built before init is given it.
            updateValueDer();
            init(valueDer);
        }

        /// <summary>
        /// Parse the GMT offset of the string in 'gmtOffsetStr'.
        /// </summary>
        /// <param name="gmtOffsetStr"></param>
        private void parseGMTOffset(string gmtOffsetStr)
        {
            // For "-0130", hours is 1, minutes is 30 and gmtPlus is false.
            gmtOffsetHours = Int32.Parse(gmtOffsetStr.Substring(1, 2));
            gmtOffsetMinutes = Int32.Parse(gmtOffsetStr.Substring(3, 2));
            gmtPlus = gmtOffsetStr.ElementAt<char>(0) == '+';
        }

        /// <summary>
        /// Update the class field 'valueDer' with the current state of this time object.
        /// </summary>
        private void updateValueDer()
        {
            var valueDerStr = new StringBuilder();
            if (generalizedTime)
            {
                valueDerStr.Append(date.ToString(dfGeneralizedDate));
            }
            else
            {
                valueDerStr.Append(date.ToString(dfUTCDate));
            }

            if (codeSeconds)
            {
                var seconds = "ss";
                // Seconds are always two digits, and the fraction is appended verbatim.
                valueDerStr.Append(date.ToString(seconds));
                if (fraction != null)
                {
                    valueDerStr.Append("." + fraction);
                }
            }

            // A zero offset is written as 'Z' whatever its sign.
            if (gmtOffsetHours == 0 && gmtOffsetMinutes == 0)
            {
                valueDerStr.Append('Z');
            }
            else
            {
                // D2 pads to two digits, so 5 is written as "05".
                var gmtOff = "D2";
                if (gmtPlus)
                {
                    valueDerStr.Append('+');
                }
                else
                {
                    valueDerStr.Append('-');
                }
                valueDerStr.Append(gmtOffsetHours.ToString(gmtOff));
                valueDerStr.Append(gmtOffsetMinutes.ToString(gmtOff));
            }
            valueDer = Encoding.UTF8.GetBytes(valueDerStr.ToString());
        }

        /// <summary>
        ///  Return the length of the DER encoding of the value.
        /// </summary>
        /// <returns></returns>
        public override long getValueDerLength()
        {
            return valueDer.Length;
        }

        /// <summary>
        /// Return the length of the DER encoding.
        /// </summary>
        /// <returns></returns>
        public override long getDerLength()
        {
            try
            {
                Stream baosI = new MemoryStream();
                long valueLen = getValueDerLength();
                long tagLenLen = DER.encodeTagAndLength(baosI, DER.TAG_OCTET_STRING, false, false, valueLen);
                return valueLen + tagLenLen;
            }
            catch (IOException e)
            {
                throw new Exception("IOException baosI: " + e.Message);
            }
        }

        /// <summary>
        /// Write the DER encoding of 'this' to 'derStream'.
        /// </summary>
        /// <param name="derStream"></param>
        public override void getEncoded(Stream derStream)
        {
            int tag;
            if (generalizedTime)
            {
                tag = DER.TAG_GENERALIZED_TIME;
            }
            else
            {
                tag = DER.TAG_UTC_TIME;
            }
            DER.encodeTagAndLength(derStream, tag, false, false, getValueDerLength());
            derStream.Write(valueDer, 0, valueDer.Length);
        }

        /// <summary>
        /// Return the DateTime of this object.
        /// </summary>
        /// <returns></returns>
        public DateTime getTime()
        {
            return date;
        }

        /// <summary>
        /// Return a string representation.
        /// </summary>
        /// <returns></returns>
        public override string toString(string indent, bool indentFirstLine)
        {
            // In .NET, "z" on a DateTime shows the local system offset, not the stored
            // gmtOffsetHours.
            string format = "dd.MM.yyyy HH:mm:ss z";
            return toString(indent, indentFirstLine, format);
        }

        /// <summary>
        /// Return a string representation without the time zone.
        /// </summary>
        /// <returns></returns>
        public string toDateOnlyString(string indent, bool indentFirstLine)
        {
            string format = "dd.MM.yyyy";
            return toString(indent, indentFirstLine, format);
        }

        /// <summary>
        /// Return a string representation formatted with the given format.
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="indentFirstLine"></param>
        /// <param name="dateFormat"></param>
        /// <returns></returns>
        private string toString(string indent, bool indentFirstLine, string dateFormat)
        {
            var buf = new StringBuilder();
            if (indentFirstLine)
            {
                buf.Append(indent);
            }
            buf.Append(date.ToString(dateFormat));
            return buf.ToString();
        }
    }
}
