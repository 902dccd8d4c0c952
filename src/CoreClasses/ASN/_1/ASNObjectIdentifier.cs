/*
 * Represents an ASN.1 object identifier by its DER content bytes, without tag or length. It is
 * built either from bytes that are already encoded or from a dotted string, which the string
 * constructor encodes itself. A long table of public static byte arrays holds known identifiers in
 * that same content-byte form, so a parsed identifier can be matched against them with isEqual.
 * Output goes through getEncoded, which puts the tag and length in front of the content via
 * DER.encodeTagAndLength. Text goes through toString or toOIDString, which decode the content
 * bytes back into dotted arcs.
 */
namespace BrariTro.CoreClasses.ASN._1
{
    using System.IO;
    using GalroTo.Utilities.Mathematics;
    using System.Linq;
    using System.Collections.Generic;
    using System;
    using System.Text;

    /// <summary>
    /// Overrides the length, encoding and text methods of ASNObject. Every method here reads the
    /// content bytes in valueDer, and none of them assigns it; both constructors end by handing the
    /// bytes to init.
    /// </summary>
    public class ASNObjectIdentifier : ASNObject
    {
        
        /// <summary>
        /// Each constant is the content part of an encoded identifier, with no tag or length bytes,
        /// which is the form isEqual compares against. Arcs of 128 or more therefore take several
        /// bytes, and every byte but the last of such an arc has its high bit set.
        /// </summary>
        public static byte[] TELESEC_OTHER_NAME = { 2, 130, 6, 1, 10, 3, 0 };
        public static byte[] TELESEC_NAME_DISTINGUISHER = { 2, 130, 6, 1, 10, 7, 20 };
        public static byte[] DTAG_RESTRICTION = { 2, 130, 6, 1, 10, 7, 52 };
        public static byte[] DTAG_ROOT_CERT = { 2, 130, 6, 1, 10, 7, 106 };
        public static byte[] DTAG_LIABILITY_LIMIT = { 2, 130, 6, 1, 10, 12, 0 };
        public static byte[] DTAG_LIABILITY_LIMIT_WRONG = { 2, 130, 6, 1, 10, 12 };
        public static byte[] ECDSA_PLAIN_SHA1 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 1 };
        public static byte[] ECDSA_PLAIN_SHA224 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 2 };

        public static byte[] ECDSA_PLAIN_SHA256 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 3 };

        public static byte[] ECDSA_PLAIN_SHA384 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 4 };

        public static byte[] ECDSA_PLAIN_SHA512 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 5 };

        public static byte[] ECDSA_PLAIN_RIPEMD160 = { 4, 0, 127, 0, 7, 1, 1, 4, 1, 6 };

        public static byte[] ECKA_DH_WITH_SESSION_KDF_AES128 = { 4, 0, 127, 0, 7, 1, 1, 5, 2, 2, 2};

        public static byte[] PK_ECDH = { 4, 0, 127, 0, 7, 2, 2, 1, 2 };
        //                                 04 00 7f 00 07 02 02 02
        public static byte[] TA = { 4, 0, 127, 0, 7, 2, 2, 2 }; // EAC TA
        public static byte[] TA_ECDSA = { 4, 0, 127, 0, 7, 2, 2, 2, 2 };
        public static byte[] TA_ECDSA_SHA224 = { 4, 0, 127, 0, 7, 2, 2, 2, 2, 2 };
        public static byte[] TA_ECDSA_SHA256 = { 4, 0, 127, 0, 7, 2, 2, 2, 2, 3 };

        //                                CA                     ECDH key agreement
        public static byte[] CA_ECDH = { 4, 0, 127, 0, 7, 2, 2, 3, 2 };
        public static byte[] CA_ECDH_AES_CBC_CMAC_128 = { 4, 0, 127, 0, 7, 2, 2, 3, 2, 2 };
        //PACE
        public static byte[] PACE = { 4, 0, 127, 0, 7, 2, 2, 4 };
        public static byte[] PACE_ECDH_GM = { 4, 0, 127, 0, 7, 2, 2, 4, 2 };
        public static byte[] PACE_ECDH_GM_AES_CBC_CMAC_128 = { 4, 0, 127, 0, 7, 2, 2, 4, 2, 2 };
        //RI
        public static byte[] RI_ECDH_SHA_256 = { 4, 0, 127, 0, 7, 2, 2, 5, 2, 3 };
        //EPA
        public static byte[] EPA_CI = { 4, 0, 127, 0, 7, 2, 2, 6 };
        public static byte[] EPA_ROLE_AUTHTERMINAL = { 4, 0, 127, 0, 7, 3, 1, 2, 2 };
        public static byte[] EPA_ROLE_SIGTERMINAL = { 4, 0, 127, 0, 7, 3, 1, 2, 3 };
        public static byte[] EPA_CERT_DESCRIPTION_HASH = { 4, 0, 127, 0, 7, 3, 1, 3, 1 };
        public static byte[] EPA_CERT_DESCRIPTION_PLAIN_TEXT_FORMAT = { 4, 0, 127, 0, 7, 3, 1, 3, 1, 1 };
        public static byte[] EPA_TERMINAL_SECTOR = { 4, 0, 127, 0, 7, 3, 1, 3, 2 };
        public static byte[] EPA_AUX_DATE_OF_BIRTH = { 4, 0, 127, 0, 7, 3, 1, 4, 1 };
        public static byte[] EPA_AUX_DATE_OF_EXPIRY = { 4, 0, 127, 0, 7, 3, 1, 4, 2 };
        public static byte[] EPA_AUX_COMMUNITY_ID = { 4, 0, 127, 0, 7, 3, 1, 4, 3 };

        public static byte[] ETSI_QUAL_CERT = { 4, 0, 142, 70, 1, 1 };
        public static byte[] ETSI_EU_MONETARY_LIMIT = { 4, 0, 142, 70, 1, 2 };
        public static byte[] ETSI_RETENTION_PERIOD = { 4, 0, 142, 70, 1, 3 };
        public static byte[] TRUSTCENTER_TSA_POLICY_SIGG = { 42, 130, 20, 0, 44, 1, 2, 1 };
        public static byte[] TRUSTCENTER_TSA_POLICY_TEST = { 42, 130, 20, 0, 44, 1, 2, 2 };
        public static byte[] ATRUST_ICC_SN = { 42, 133, 112, 34, 2, 1 };
        public static byte[] EC_PRIME_FIELD = { 42, 134, 72, 206, 61, 1, 1 };
        public static byte[] EC_PUBLIC_KEY = { 42, 134, 72, 206, 61, 2, 1 };
        public static byte[] EC_CURVE_P192_R1 = { 42, 134, 72, 206, 61, 3, 1, 1 };
        public static byte[] EC_CURVE_P256_R1 = { 42, 134, 72, 206, 61, 3, 1, 7 };
        public static byte[] ECDSA_SHA1 = { 42, 134, 72, 206, 61, 4, 1 };
        public static byte[] ECDSA_SHA224 = { 42, 134, 72, 206, 61, 4, 3, 1 };
        public static byte[] ECDSA_SHA256 = { 42, 134, 72, 206, 61, 4, 3, 2 };
        public static byte[] ECDSA_SHA384 = { 42, 134, 72, 206, 61, 4, 3, 3 };
        public static byte[] ECDSA_SHA512 = { 42, 134, 72, 206, 61, 4, 3, 4 };
        public static byte[] ENTRUST_VERSION = { 42, 134, 72, 134, 246, 125, 7, 65, 0 };
        public static byte[] RSA_ENCRYPTION = { 42, 134, 72, 134, 247, 13, 1, 1, 1 };
        public static byte[] RSA_WITH_MD2 = { 42, 134, 72, 134, 247, 13, 1, 1, 2 };
        public static byte[] RSA_WITH_MD5 = { 42, 134, 72, 134, 247, 13, 1, 1, 4 };
        public static byte[] RSA_WITH_SHA1 = { 42, 134, 72, 134, 247, 13, 1, 1, 5 };
        public static byte[] RSA_WITH_SHA1_WRONG_ENCODED = { 42, 134, 72, 134, 247, 13, 1, 1, 1, 5 };
        public static byte[] MGF1 = { 42, 134, 72, 134, 247, 13, 1, 1, 8 };
        public static byte[] RSASSA_PSS = { 42, 134, 72, 134, 247, 13, 1, 1, 10 };
        public static byte[] RSA_WITH_SHA256 = { 42, 134, 72, 134, 247, 13, 1, 1, 11 };
        public static byte[] RSA_WITH_SHA384 = { 42, 134, 72, 134, 247, 13, 1, 1, 12 };
        public static byte[] RSA_WITH_SHA512 = { 42, 134, 72, 134, 247, 13, 1, 1, 13 };
        public static byte[] RSA_WITH_SHA224 = { 42, 134, 72, 134, 247, 13, 1, 1, 14 };

        public static byte[] PBE_WITH_MD5_AND_DES_CBC = { 42, 134, 72, 134, 247, 13, 1, 5, 3 };
        public static byte[] DATA = { 42, 134, 72, 134, 247, 13, 1, 7, 1 };
        public static byte[] SIGNED_DATA = { 42, 134, 72, 134, 247, 13, 1, 7, 2 };
        public static byte[] ENVELOPED_DATA = { 42, 134, 72, 134, 247, 13, 1, 7, 3 };
        public static byte[] ENCRYPTED_DATA = { 42, 134, 72, 134, 247, 13, 1, 7, 6 };
        public static byte[] EMAIL_ADDRESS = { 42, 134, 72, 134, 247, 13, 1, 9, 1 };
        public static byte[] CONTENT_TYPE = { 42, 134, 72, 134, 247, 13, 1, 9, 3 };
        public static byte[] MESSAGE_DIGEST = { 42, 134, 72, 134, 247, 13, 1, 9, 4 };
        public static byte[] SIGNING_TIME = { 42, 134, 72, 134, 247, 13, 1, 9, 5 };
        public static byte[] SMIME_CAPABILITIES = { 42, 134, 72, 134, 247, 13, 1, 9, 15 };
        public static byte[] TIME_STAMP_TOKEN = { 42, 134, 72, 134, 247, 13, 1, 9, 16, 1, 4 };
        public static byte[] SMIME_ENCRYPT_CERT = { 42, 134, 72, 134, 247, 13, 1, 9, 16, 2, 11 };
        public static byte[] SIGNING_CERT = { 42, 134, 72, 134, 247, 13, 1, 9, 16, 2, 12 };
        public static byte[] SIGNING_CERT_V2 = { 42, 134, 72, 134, 247, 13, 1, 9, 16, 2, 47 };
        public static byte[] FRIENDLY_NAME = { 42, 134, 72, 134, 247, 13, 1, 9, 20 };
        public static byte[] LOCAL_KEY_ID = { 42, 134, 72, 134, 247, 13, 1, 9, 21 };
        public static byte[] CERT_TYPE_X509 = { 42, 134, 72, 134, 247, 13, 1, 9, 22, 1 };
        public static byte[] PBE_WITH_SHA1_AND_3_KEY_TRIPLE_DES_CBC = { 42, 134, 72, 134, 247, 13, 1, 12, 1, 3 };
        public static byte[] PBE_WITH_SHA_AND_2_KEY_TRIPLE_DES_CBC = { 42, 134, 72, 134, 247, 13, 1, 12, 1, 4 };
        public static byte[] PBE_WITH_SHA_AND_40_BIT_RC2_CBC = { 42, 134, 72, 134, 247, 13, 1, 12, 1, 6 };
        public static byte[] PBE_WITH_SHA1_AND_TRIPLE_DES_CBC = { 42, 134, 72, 134, 247, 13, 1, 12, 5, 1, 3 };
        public static byte[] PKCS8_SHROUDED_KEY_BAG = { 42, 134, 72, 134, 247, 13, 1, 12, 10, 1, 2 };
        public static byte[] CERT_BAG = { 42, 134, 72, 134, 247, 13, 1, 12, 10, 1, 3 };
        public static byte[] MD5_PKCS1 = { 42, 134, 72, 134, 247, 13, 2, 5 };
        public static byte[] RC2_CBC = { 42, 134, 72, 134, 247, 13, 3, 2 };
        public static byte[] Triple_DES_EDE_CBC = { 42, 134, 72, 134, 247, 13, 3, 7 };
        public static byte[] IDENTRUS_CERT_POL = { 42, 134, 72, 134, 250, 101, 1 };
        public static byte[] IDENTRUS_TC_URL = { 42, 134, 72, 134, 250, 101, 4, 1 };
        public static byte[] GALROTO_PBE_WITH_SHA256_AND_AES_CBC = { 43, 6, 1, 4, 1, 245, 51, 1, 1, 1, 1 };
        public static byte[] GALROTO_CERT_EXT = { 43, 6, 1, 4, 1, 245, 51, 2 };
        public static byte[] GALROTO_CERT_EXT_SIG_CREATOR_PROD = { 43, 6, 1, 4, 1, 245, 51, 2, 1 };
        public static byte[] GALROTO_CERT_EXT_SIG_CREATOR_PROD_NAME = { 43, 6, 1, 4, 1, 245, 51, 2, 1, 1 };
        public static byte[] GALROTO_CERT_EXT_SIG_CREATOR_PROD_VERSION = { 43, 6, 1, 4, 1, 245, 51, 2, 1, 2 };
        public static byte[] GALROTO_ERS_ATTRIBUTE = { 43, 6, 1, 4, 1, 245, 51, 3 };
        public static byte[] GALROTO_ERS_ATTRIBUTE_OVERHASH_TREE_INSERT_POS_BELOW_ROOT = { 43, 6, 1, 4, 1, 245, 51, 3, 1 };
        public static byte[] MS_CERT_TEMPLATE_NAME = { 43, 6, 1, 4, 1, 130, 55, 20, 2 };
        public static byte[] MS_PRINCIPAL_NAME = { 43, 6, 1, 4, 1, 130, 55, 20, 2, 3 };
        public static byte[] MS_CERT_AUTH_RENEWAL = { 43, 6, 1, 4, 1, 130, 55, 21, 1 };
        public static byte[] TIMING_METRICS = { 43, 6, 1, 4, 1, 132, 89, 10, 4, 1 };
        public static byte[] TIMING_POLICY = { 43, 6, 1, 4, 1, 132, 89, 10, 4, 2 };
        public static byte[] VALIDITY_MODEL = { 43, 6, 1, 4, 1, 192, 109, 3, 5 };
        public static byte[] VALIDITY_MODEL_CHAIN = { 43, 6, 1, 4, 1, 192, 109, 3, 5, 1 };
        public static byte[] CZECH_IK_MPSV = { 43, 6, 1, 4, 1, 220, 25, 2, 1 };
        public static byte[] AUTH_INFO_ACCESS = { 43, 6, 1, 5, 5, 7, 1, 1 };
        public static byte[] SUBJECT_INFO_ACCESS = { 43, 6, 1, 5, 5, 7, 1, 11 };
        public static byte[] QUALIFIED_CERTIFICATE_STATEMENT = { 43, 6, 1, 5, 5, 7, 1, 3 };
        public static byte[] KEY_USAGE_TIMESTAMPING = { 43, 6, 1, 5, 5, 7, 3, 8 };
        public static byte[] KEY_USAGE_OCSP_SIGNING = { 43, 6, 1, 5, 5, 7, 3, 9 };
        public static byte[] PERMANENT_IDENTIFIER = { 43, 6, 1, 5, 5, 7, 8, 3 };
        public static byte[] DATE_OF_BIRTH = { 43, 6, 1, 5, 5, 7, 9, 1 };
        public static byte[] OCSP_URL = { 43, 6, 1, 5, 5, 7, 48, 1 };
        public static byte[] CA_ISSUER_INFORMATION = { 43, 6, 1, 5, 5, 7, 48, 2 };
        public static byte[] TIME_STAMP_URL = { 43, 6, 1, 5, 5, 7, 48, 3 };
        public static byte[] DVCS_URL = { 43, 6, 1, 5, 5, 7, 48, 4 };
        public static byte[] REPOSITORY_URL = { 43, 6, 1, 5, 5, 7, 48, 5 };
        public static byte[] OCSP_BASIC = { 43, 6, 1, 5, 5, 7, 48, 1, 1 };
        public static byte[] OCSP_NONCE = { 43, 6, 1, 5, 5, 7, 48, 1, 2 };
        public static byte[] OCSP_RESPONSE_ACCEPTED_TYPE = { 43, 6, 1, 5, 5, 7, 48, 1, 4 };
        public static byte[] OCSP_NO_CHECK = { 43, 6, 1, 5, 5, 7, 48, 1, 5 };
        public static byte[] OCSP_ARCHIVE_CUTOFF = { 43, 6, 1, 5, 5, 7, 48, 1, 6 };
        public static byte[] OCSP_SERVICE_LOCATOR = { 43, 6, 1, 5, 5, 7, 48, 1, 7 };
        public static byte[] MD5 = { 43, 14, 3, 2, 3 };
        public static byte[] SHA1 = { 43, 14, 3, 2, 26 };
        public static byte[] SHA1_WITH_RSA = { 43, 14, 3, 2, 29 };
        public static byte[] MD2 = { 43, 14, 7, 2, 2, 1 };
        public static byte[] RIPEMD160 = { 43, 36, 3, 2, 1 };
        public static byte[] RSA_WITH_RIPEMD160 = { 43, 36, 3, 3, 1, 2 };
        public static byte[] EC_CURVE_BRAINPOOL_P224_R1 = { 43, 36, 3, 3, 2, 8, 1, 1, 5 };
        public static byte[] EC_CURVE_BRAINPOOL_P256_R1 = { 43, 36, 3, 3, 2, 8, 1, 1, 7 };
        public static byte[] EC_CURVE_BRAINPOOL_P256_T1 = { 43, 36, 3, 3, 2, 8, 1, 1, 8 };
        public static byte[] ISIS_DATE_OF_CERT_GEN = { 43, 36, 8, 3, 1 };
        public static byte[] ISIS_PROCURATION = { 43, 36, 8, 3, 2 };
        public static byte[] ISIS_ADMISSION = { 43, 36, 8, 3, 3 };
        public static byte[] ISIS_MONETARY_LIMIT = { 43, 36, 8, 3, 4 };
        public static byte[] ISIS_DECLARATIONOFMAJORITY = { 43, 36, 8, 3, 5 };
        public static byte[] ISIS_ICC_SN = { 43, 36, 8, 3, 6 };
        public static byte[] ISIS_RESTRICTION = { 43, 36, 8, 3, 8 };
        public static byte[] ISIS_RETRIEVE_IF_ALLOWED = { 43, 36, 8, 3, 9 };
        public static byte[] ISIS_OCSP_REQUESTED_CERT = { 43, 36, 8, 3, 10 };
        public static byte[] ISIS_OCSP_CERTINDIRSINCE = { 43, 36, 8, 3, 12 };
        public static byte[] ISIS_OCSP_CERTHASH = { 43, 36, 8, 3, 13 };
        public static byte[] ISIS_ADDITIONAL_INFO = { 43, 36, 8, 3, 15 };
        public static byte[] SIGNTRUST_CERT = { 43, 36, 8, 6, 1 };
        public static byte[] EC_CURVE_P384_R1 = { 43, 129, 4, 0, 34 };
        public static byte[] DH_SINGLE_PASS_STDDH_SHA256KDF = { 43, 129, 4, 1, 11, 1 };
        public static byte[] DH_SINGLE_PASS_STDDH_SHA384KDF = { 43, 129, 4, 1, 11, 2 };
        public static byte[] DH_SINGLE_PASS_STDDH_SHA512KDF = { 43, 129, 4, 1, 11, 3 };
        public static byte[] DH_SINGLE_PASS_STDDH_SHA1KDF = { 43, 129, 5, 16, 134, 72, 63, 0, 2 };
        public static byte[] CH_ZEFIX_ID = { 43, 129, 41 };
        public static byte[] COMMON_NAME = { 85, 4, 3 };
        public static byte[] SURNAME = { 85, 4, 4 };
        public static byte[] SERIALNUMBER = { 85, 4, 5 };
        public static byte[] COUNTRY_NAME = { 85, 4, 6 };
        public static byte[] LOCALITY_NAME = { 85, 4, 7 };
        public static byte[] STATE_OR_PROVINCE_NAME = { 85, 4, 8 };
        public static byte[] STREET_ADDRESS = { 85, 4, 9 };
        public static byte[] ORGANIZATION_NAME = { 85, 4, 10 };
        public static byte[] ORGANIZATIONAL_UNIT_NAME = { 85, 4, 11 };
        public static byte[] TITLE = { 85, 4, 12 };
        public static byte[] DESCRIPTION = { 85, 4, 13 };
        public static byte[] POSTAL_ADDRESS = { 85, 4, 16 };
        public static byte[] POSTAL_CODE = { 85, 4, 17 };

        public static byte[] USER_CERTIFICATE = { 85, 4, 36 };
        public static byte[] CA_CERTIFICATE = { 85, 4, 37 };
        public static byte[] GIVEN_NAME = { 85, 4, 42 };
        public static byte[] ATTRIBUTE_CERTIFICATE = { 85, 4, 58 };
        public static byte[] PSEUDONYM = { 85, 4, 65 };
        public static byte[] ATTRIBUTE_ACCESS_CONTROL = { 85, 24, 1, 1 };
        public static byte[] CERT_EXT_SUBJECT_DIR_ATTR = { 85, 29, 9 };
        public static byte[] CERT_EXT_SUBJECT_KEY_ID = { 85, 29, 14 };
        public static byte[] CERT_EXT_KEY_USAGE = { 85, 29, 15 };
        public static byte[] CERT_EXT_PRIV_KEY_USAGE_PERIOD = { 85, 29, 16 };
        public static byte[] CERT_EXT_SUBJECT_ALT_NAME = { 85, 29, 17 };
        public static byte[] CERT_EXT_ISSUER_ALT_NAME = { 85, 29, 18 };
        public static byte[] CERT_EXT_BASIC_CONSTRAINTS = { 85, 29, 19 };
        public static byte[] CRL_SERIAL_NUMBER = { 85, 29, 20 };
        public static byte[] CRL_REASON_CODE = { 85, 29, 21 };
        public static byte[] CRL_INVALIDITY_DATE = { 85, 29, 24 };
        public static byte[] CRL_CERT_ISSUER = { 85, 29, 29 };
        public static byte[] CRL_ISSUING_DISTRIBUTION_POINT = { 85, 29, 28 };
        public static byte[] CERT_EXT_CRL_DISTRIBUTION_POINTS = { 85, 29, 31 };
        public static byte[] CERT_EXT_CERT_POLICIES = { 85, 29, 32 };
        public static byte[] CERT_EXT_POLICY_MAPPING = { 85, 29, 33 };
        public static byte[] CERT_EXT_AUTH_KEY_ID = { 85, 29, 35 };
        public static byte[] CERT_EXT_POLICY_CONSTRAINTS = { 85, 29, 36 };
        public static byte[] CERT_EXT_EXT_KEY_USAGE = { 85, 29, 37 };
        public static byte[] CERT_EXT_FRESHEST_CRL = { 85, 29, 46 };
        public static byte[] AES_128_CBC = { 96, 134, 72, 1, 101, 3, 4, 1, 2 };
        public static byte[] AES_128_WRAP = { 96, 134, 72, 1, 101, 3, 4, 1, 5 };
        public static byte[] AES_192_CBC = { 96, 134, 72, 1, 101, 3, 4, 1, 22 };
        public static byte[] AES_192_WRAP = { 96, 134, 72, 1, 101, 3, 4, 1, 25 };
        public static byte[] AES_256_CBC = { 96, 134, 72, 1, 101, 3, 4, 1, 42 };
        public static byte[] AES_256_WRAP = { 96, 134, 72, 1, 101, 3, 4, 1, 45 };
        public static byte[] SHA256 = { 96, 134, 72, 1, 101, 3, 4, 2, 1};
        public static byte[] SHA384 = { 96, 134, 72, 1, 101, 3, 4, 2, 2};
        public static byte[] SHA512 = { 96, 134, 72, 1, 101, 3, 4, 2, 3};
        public static byte[] SHA224 = { 96, 134, 72, 1, 101, 3, 4, 2, 4};
        public static byte[] CERT_EXT_NETSC_CERT_TYPE = { 96, 134, 72, 1, 134, 248, 66, 1, 1 };
        public static byte[] CERT_EXT_NETSC_BASE_URL = { 96, 134, 72, 1, 134, 248, 66, 1, 2 };
        public static byte[] CERT_EXT_NETSC_CRL_URL = { 96, 134, 72, 1, 134, 248, 66, 1, 3 };
        public static byte[] CERT_EXT_NETSC_CA_CRL_URL = { 96, 134, 72, 1, 134, 248, 66, 1, 4 };
        public static byte[] CERT_EXT_NETSC_RENEWAL_URL = { 96, 134, 72, 1, 134, 248, 66, 1, 7 };
        public static byte[] CERT_EXT_NETSC_POLICY_URL = { 96, 134, 72, 1, 134, 248, 66, 1, 8 };
        public static byte[] CERT_EXT_NETSC_SSL_SERVER_NAME = { 96, 134, 72, 1, 134, 248, 66, 1, 12 };
        public static byte[] CERT_EXT_NETSC_COMMENT = { 96, 134, 72, 1, 134, 248, 66, 1, 13 };
        public static byte[] CERT_EXT_VERISIGN_PRIV_CERT = { 96, 134, 72, 1, 134, 248, 69, 1, 6, 9 };

        /// <summary>
        /// The caller must supply well-formed content bytes, since this constructor passes them to
        /// init as they are, without parsing or checking them.
        /// </summary>
        public ASNObjectIdentifier(byte[] valueDer)
        {
            this.init(valueDer);
        }

        /// <summary>
        /// Encodes a dotted string such as "1.2.840" into content bytes, following the same
        /// base-128 rules that toString reverses, and then passes the result to init.
        /// </summary>
        public ASNObjectIdentifier(String oidStr)
        {
            // Every token is parsed before any byte is written, so a bad token anywhere in the
            // string stops construction before init is reached.
            List<BigInteger> oidTokens = new List<BigInteger>();
            foreach (String oidToken in oidStr.Split('.'))
            {
                try
                {
                    // A FormatException raised while parsing one token is replaced by one that
                    // names both the bad token and the whole input string, so the caller can see
                    // which arc was rejected.
                    BigInteger oidTokenValue = new BigInteger(oidToken);
                    oidTokens.Add(oidTokenValue);
                }
                catch (FormatException)
                {
                    throw new FormatException("Token " + oidToken +
                        " of OID " + oidStr + " is no integer.");
                }
            }
            // An identifier needs its first two arcs to build the first content byte: "1" is
            // rejected here, while "1.2" passes and encodes to a single byte.
            if (oidTokens.Count < 2)
                throw new FormatException(oidStr + " has fewer than 2 tokens.");

            System.IO.Stream oidBaos = new MemoryStream();
            //Der Wert der ersten und zweiten Ziffer in der objectId sind in der ersten Zahl vereint
            int firstDigit = oidTokens[0].intValue();
            int secondDigigt = oidTokens[1].intValue();
            // Worked example for "1.2.840": 1 * 40 + 2 = 42, which becomes the first content byte.
            // toString reverses this with 42 / 40 = 1 and 42 % 40 = 2.
            int firstTwoDigits = firstDigit * 40 + secondDigigt;
            oidBaos.WriteByte((byte)firstTwoDigits);
            // Every arc from the third onward is written in big-endian base-128, using as many
            // 7-bit groups as its bit length requires.
            for (int i = 2; i < oidTokens.Count(); i++)
            {
                BigInteger oidTokenValue = oidTokens[i];
                int oidTokenValueBitLength = oidTokenValue.bitLength();
                // A zero arc has a bit length of 0, which would make the loop below start at j =
                // -1 and write nothing. Raising the length to 1 makes the loop emit one 0x00 byte,
                // so the arc is kept.
                if (oidTokenValueBitLength == 0)
                    oidTokenValueBitLength += 1;
                // (bitLength + 6) / 7 is the bit length divided by 7, rounded up, which gives the
                // number of 7-bit groups. For 840 the bit length is 10, so there are 2 groups and
                // j runs 1, then 0, writing the most significant group first.
                for (int j = (oidTokenValueBitLength + 6) / 7 - 1; j >= 0; j--)
                {
                    // Shifts the wanted group down and masks it to 7 bits. For 840, j = 1 gives
                    // 840 >> 7 = 6, and j = 0 gives 840 & 127 = 72.
                    int x = oidTokenValue.shiftRight(j * 7).and(
                        new BigInteger("127")).intValue();
                    // The high bit marks that more bytes of the same arc follow, so it is set on
                    // every group except the last. For 840 this gives 6 | 0x80 = 134, followed by
                    // 72, so the arc encodes as 134, 72.
                    if (j != 0)
                        x |= 0x80;
                    oidBaos.WriteByte((byte)x);
                }
            }
            // The stream holds only the content bytes, with no tag or length, which matches what
            // the byte constructor expects. It is cast back to MemoryStream so ToArray can copy
            // the bytes out.
            this.init(((MemoryStream)oidBaos).ToArray());
        }

        /// <summary>
        /// Counts only the content bytes; the tag and length header is added by getDerLength and
        /// written by getEncoded.
        /// </summary>
        public override long getValueDerLength()
        {
            return this.valueDer.Length;
        }

        /// <summary>
        /// The total is the content length plus the header size. The header size is found by
        /// encoding the tag and length into a scratch stream that is then discarded, taking the
        /// byte count that encodeTagAndLength returns.
        /// </summary>
        public override long getDerLength()
        {
            try
            {
                System.IO.Stream baos = new MemoryStream();
                long valueDerLength = getValueDerLength();
                return valueDerLength + DER.encodeTagAndLength(baos, 0x04,
                    false, false, valueDerLength);
            }
            catch (System.IO.IOException ioE)
            {
                // An IOException from that scratch encoding is rethrown as a general Exception
                // that keeps the original message, so callers do not have to handle IOException.
                throw new Exception("IOException baosF: " + ioE.Message);
            }
        }

        /// <summary>
        /// Writes the universal OBJECT IDENTIFIER tag 0x06 and the length first, then the content
        /// bytes. Readers take the header to learn how many content bytes follow, so this order
        /// matters.
        /// </summary>
        public override void getEncoded(Stream derStream)
        {
            DER.encodeTagAndLength(derStream, 0x06,
                false, false, this.getValueDerLength());
            derStream.Write(this.valueDer, 0, this.valueDer.Length);
        }

        /// <summary>
        /// Compares raw content bytes only, so the argument must be in the same form as the static
        /// constants. A full tag-length-value encoding would include extra header bytes and would
        /// not compare equal.
        /// </summary>
        public bool isEqual(byte[] compareValueDer)
        {

            return ArrayUtil.areEqual(compareValueDer, this.valueDer);
        }

        /// <summary>
        /// Produces the plain dotted form with no indent, passing translateOID as false so the name
        /// lookup is skipped.
        /// </summary>
        public string toOIDString()
        {
            return this.toString("", false, false);
        }

        /// <summary>
        /// Same decoding as toOIDString, but with translateOID set to true so getOIDName is
        /// consulted.
        /// </summary>
        public override string toString(string indent, bool indentFirstLine)
        {
            return toString(indent, indentFirstLine, true);
        }

        /// <summary>
        /// Decodes the content bytes back into dotted arcs. The first byte holds the first two
        /// arcs, and every later byte adds 7 bits to the arc currently being built.
        /// </summary>
        private String toString(string indent, bool indentFirstLine,
             bool translateOID)
        {
            System.Text.StringBuilder sbR = new System.Text.StringBuilder();
            // The first content byte is split back into two arcs: for 42, 42 / 40 = 1 and 42 % 40
            // = 2, giving "1.2".
            sbR.Append(this.valueDer[0] / 40);
            sbR.Append("." + (this.valueDer[0] % 40));
            int valueDerLength = (int)this.getValueDerLength();
            int i = 1;
            long value = 0;
            for (; i < valueDerLength; i++)
            {
                // A byte with its high bit set is a continuation byte, so only its low 7 bits are
                // added to the running value and the arc stays open.
                if ((this.valueDer[i] & 0x80) == 0x80)
                    value = (value << 7) | (this.valueDer[i] & 0x7f);
                else
                {
                    // A byte with its high bit clear ends the arc, so it is added whole. The value
                    // is then reset so the next arc starts from zero. For 134 followed by 72, the
                    // running value becomes 6 and then (6 << 7) | 72 = 840.
                    value = (value << 7) | this.valueDer[i];
                    sbR.Append("." + value);
                    value = 0;
                }
            }
            String retValue = sbR.ToString();
            // The decoded string is replaced by the result of getOIDName only when that result is
            // not null; otherwise the dotted form stays.
            if (translateOID)
            {
                String name = getOIDName(retValue);
                if (name != null)
                    retValue = name;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The indent is added only before the single line that this method returns, and only
            // when indentFirstLine is true.
            if (indentFirstLine)
                sb.Append(indent);
            sb.Append(retValue);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the dotted string from a copy of the content bytes, using the same base-128 walk
        /// as toString. Adding instead of OR-ing gives the same result, because lvalue &lt;&lt; 7
        /// always has its low 7 bits clear, and each added value is below 128.
        /// </summary>
        public String getOIDName(String oidString)
        {
            String retValue = "";
            byte[] value = (byte[])this.valueDer.Clone();
            retValue += (value[0] / 40);
            retValue = retValue + "." + (value[0] % 40);
            long valueDerLength = this.getValueDerLength();
            int i = 1;
            long lvalue = 0;
            for (; i < valueDerLength; i++)
            {
                if ((value[i] & 0x80) == 0x80)
                    lvalue = (lvalue << 7) + (value[i] & 0x7f);
                else
                {
                    lvalue = (lvalue << 7) + value[i];
                    retValue = retValue + "." + lvalue;
                    lvalue = 0;

                }
            }
            return retValue;
        }
    }
}
