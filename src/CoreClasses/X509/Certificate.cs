/*
 * Declares an abstract certificate base that holds the common fields for subclasses to fill:
 * version, serial number, hash algorithm, issuer, validity times, signature algorithm and
 * signature octets. Subclasses implement getExtension, getToBeSignedHash and buildCert.
 * CertificateInterface declares no members.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.X509;
using BrariTro.CoreClasses.X509;
using GalroTo.CryptoLib;
using GalroTo.Utilities.Mathematics;

namespace SecDataStoreXP.tools
{
    /// <summary>
    /// Marks a certificate class.
    /// </summary>
    public interface CertificateInterface
    {
    }

    /// <summary>
    /// The fields common to certificates; subclasses build and encode the structure.
    /// </summary>
    public abstract class Certificate : ASNObject
    {
        protected BigInteger version;
        protected BigInteger serialNumber;
        protected HashAlgorithm hashAlgorithm;
        protected Name issuer;
        protected ASNTime validNotBefore;
        protected ASNTime validNotAfter;
        protected ASNObjectIdentifier signatureAlgOid;
        protected bool insertNullAfterSigHashAlgOid;
        protected byte[] signatureArray;

        public Name getIssuer()
        {
            return issuer;
        }

        public abstract CertificateExtension[] getExtension(ASNObjectIdentifier extnID);

        public abstract byte[] getToBeSignedHash();

        protected abstract ASNSequenceOrSet buildCert();
    }
}
