using BrariTro.CoreClasses.ASN._1;

namespace GalroTo.CryptoLib
{
    /// <summary>
    /// SHA-1 digest provider with an alternative id-sha1 OID
    /// In certain implementations the id-sha1 OID in AlgorithmIdentifier of the digest
    /// container in a CMS container is not the same as defined int the RFC3278, section 2.1.1
    /// This class support an alternative OID for id-sha1.
    /// </summary>
    public sealed class SecSHA1AlternativeOid : SecSHA1
    {
        public override HashAlgorithm getNewInstance()
        {
            return new SecSHA1AlternativeOid();
        }

        /// <summary>
        /// Only the RSA signature identifier differs here. getOid and the digest itself are
        /// inherited unchanged.
        /// </summary>
        public override ASNObjectIdentifier getOidWithRsa()
        {
            return new ASNObjectIdentifier(ASNObjectIdentifier.SHA1_WITH_RSA);
        }

        /// <summary>
        /// Callers must handle null, because this variant offers no ECDSA identifier.
        /// </summary>
        public override ASNObjectIdentifier getOidWithEcDsa()
        {
            return null;
        }
    }
}
