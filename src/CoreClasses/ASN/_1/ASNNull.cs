/*
 * Encodes NULL as its tag and a zero length. Every instance holds the same empty content, so any
 * two compare equal through their DER encodings.
 */
using System.IO;

namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// ASN.1 NULL: no content octets.
    /// </summary>
    public class ASNNull : ASNObject
    {
        public ASNNull()
        {
            init(new byte[0]);
        }

        public override void getEncoded(Stream derStream)
        {
            getEncoded(derStream, DER.TAG_NULL);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return (indentFirstLine ? indent : "") + "NULL";
        }
    }
}
