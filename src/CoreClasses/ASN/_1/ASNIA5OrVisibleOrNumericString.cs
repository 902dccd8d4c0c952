using System.IO;
using System.Text;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// The ASCII string types (NumericString, PrintableString, T61String, IA5String, VisibleString,
    /// GeneralString); each is written back under the tag it was read with.
    /// </summary>
    public class ASNIA5OrVisibleOrNumericString : ASNObject
    {
        private readonly byte tag;

        public ASNIA5OrVisibleOrNumericString(byte[] valueDer, byte tag)
        {
            init(valueDer);
            this.tag = tag;
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, tag);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + Encoding.ASCII.GetString(valueDer);
        }
    }
}
