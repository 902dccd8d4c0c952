/*
 * Reads an Extension SEQUENCE into an object and writes it back. decode takes the identifier, the
 * optional critical flag and the OCTET STRING, then decodes the DER inside that OCTET STRING. It
 * returns KeyUsage, SubjectAltName, AuthKeyID or CRLDistributionPoints for their identifiers, and
 * a plain CertificateExtension for any other. getEncoded rebuilds the SEQUENCE from the fields,
 * re-encoding the inner value into a new OCTET STRING.
 */
using System.IO;
using System.Text;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.X509.Extensions;

namespace BrariTro.CoreClasses.Cryptography.X509
{
    /// <summary>
    /// Extension ::= SEQUENCE { extnID OBJECT IDENTIFIER, critical BOOLEAN DEFAULT FALSE,
    /// extnValue OCTET STRING }. Extensions without a class of their own are kept as they are.
    /// </summary>
    public class CertificateExtension : ASNObject
    {
        protected ASNObjectIdentifier extensionID;
        protected bool critical;
        protected ASNObject value;

        /// <summary>
        /// Reads an extension and hands the known ones to their classes.
        /// </summary>
        public static CertificateExtension decode(ASNSequenceOrSet extSeq)
        {
            ASNObjectIdentifier oid = (ASNObjectIdentifier)extSeq.getComponentAt(0);
            int i = 1;
            bool isCritical = false;
            // The critical BOOLEAN is optional, so i becomes 2 only when it is present; the OCTET
            // STRING is component 1 or 2.
            if (extSeq.getComponentAt(i) is ASNBoolean)
            {
                isCritical = ((ASNBoolean)extSeq.getComponentAt(i++)).getValue();
            }
            // The extnValue octets are themselves DER, decoded here into one object.
            ASNObject extValue = DER.decode(((ASNOctetString)extSeq.getComponentAt(i)).getValue());
            if (oid.isEqual(ASNObjectIdentifier.CERT_EXT_KEY_USAGE))
            {
                return new KeyUsage(oid, isCritical, extValue);
            }
            if (oid.isEqual(ASNObjectIdentifier.CERT_EXT_SUBJECT_ALT_NAME))
            {
                return new SubjectAltName(oid, isCritical, extValue);
            }
            if (oid.isEqual(ASNObjectIdentifier.CERT_EXT_AUTH_KEY_ID))
            {
                return new AuthKeyID(oid, isCritical, extValue);
            }
            if (oid.isEqual(ASNObjectIdentifier.CERT_EXT_CRL_DISTRIBUTION_POINTS))
            {
                return new CRLDistributionPoints(oid, isCritical, extValue);
            }
            CertificateExtension ext = new CertificateExtension();
            ext.extensionID = oid;
            ext.critical = isCritical;
            ext.value = extValue;
            return ext;
        }

        public ASNObjectIdentifier getExtensionID()
        {
            return extensionID;
        }

        public override void getEncoded(Stream derStream)
        {
            ASNSequenceOrSet extSeq = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            extSeq.addComponent(extensionID);
            // Only true is written, as DEFAULT FALSE requires, so an explicit FALSE read by decode
            // is left out on re-encoding.
            if (critical)
            {
                extSeq.addComponent(new ASNBoolean(true));
            }
            extSeq.addComponent(new ASNOctetString(value.getEncoded()));
            extSeq.getEncoded(derStream);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            // Prints only the inner value, without the identifier or the critical flag.
            return value.toString(indent, indentFirstLine);
        }
    }
}
