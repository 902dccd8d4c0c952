/*
 * Reads a DER-encoded X.509 certificate with an RSA public key into fields, and builds and encodes
 * certificates from those fields. The stream, array and sequence constructors all go through
 * parse. It walks TBSCertificate by position, takes the modulus and exponent out of the
 * subjectPublicKey bit string, collects the tagged unique IDs and extensions, and maps the outer
 * signature algorithm to a hash algorithm. To build a new certificate, use the HashAlgorithm
 * constructor and the setters, hash with getToBeSignedHash, sign that hash outside, pass the
 * result to setSignature, then call getEncoded. getTbsCert rebuilds the TBS on every call and
 * rewrites signatureInTbsAlg and publicKeyDer as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography;
using BrariTro.CoreClasses.Cryptography.PKCS;
using BrariTro.CoreClasses.Cryptography.X509;
using BrariTro.CoreClasses.Cryptography.X509.Extensions;
using GalroTo.CryptoLib;
using GalroTo.Utilities.Mathematics;
using SecDataStoreXP.tools;

namespace BrariTro.CoreClasses.X509
{
    public class X509Certificate : Certificate, CertificateInterface
    {
        /// <summary>
        /// The DER RSAPublicKey SEQUENCE held in the subjectPublicKey bit string; replaced by a
        /// fresh encoding each time getTbsCert runs.
        /// </summary>
        private byte[] publicKeyDer;
        /// <summary>
        /// Integer bytes as getValueDer returns them, which may begin with a 0x00 sign byte;
        /// getModulusLength discounts that byte.
        /// </summary>
        private byte[] modulus;
        private byte[] pubExponent;
        private ASNObjectIdentifier signatureInTbsAlg;
        /// <summary>
        /// True when the TBS AlgorithmIdentifier had more than its OID, for example a NULL
        /// parameter.
        /// </summary>
        private bool insertNullAfterSigHashInTbsAlgOid;
        private RsaSsaPssParams rsaSsaPssParamsInTbs;
        /// <summary>
        /// Set only for a parsed RSASSA-PSS certificate; when non-null, getTbsCert and buildCert
        /// emit this object as it was read instead of building an OID+NULL identifier.
        /// </summary>
        private AlgorithmIdentifier pssAlgorithmInTbs;
        private ASNObjectIdentifier publicKeyAlgorithmOID;
        /// <summary>
        /// Null when the parsed AlgorithmIdentifier held only the OID; when set, getTbsCert writes
        /// it back after the OID.
        /// </summary>
        private ASNObject publicKeyAlgorithmParams;
        private Name subject;
        /// <summary>
        /// The [1] and [2] tagged objects are kept whole so that getTbsCert can append them
        /// unchanged.
        /// </summary>
        private ASNTaggedObject issuerUniqueIdTagged;
        private ASNTaggedObject subjectUniqueIdTagged;
        /// <summary>
        /// Extensions in the order they were parsed or added; getTbsCert writes them in this order.
        /// </summary>
        private List<CertificateExtension> certExtensions;
        /// <summary>
        /// trusted ca where signature was verified
        /// </summary>
        private int trustedCaId;

        /// <summary>
        /// The byte array is wrapped in a MemoryStream and decoded by the stream constructor.
        /// </summary>
        public X509Certificate(byte[] derCert) 
            : this(new MemoryStream(derCert))
        {
        }
        public X509Certificate(System.IO.Stream certStream)
        {
            if (certStream == null)
                throw new IOException("Cannot parse certificate data: No data provided.");

            BrariTro.CoreClasses.ASN._1.ASNObject certObj = BrariTro.CoreClasses.ASN._1.DER.decode(certStream);
            // A decoded object that is not a SEQUENCE is rejected with FormatException, and a null
            // result is reported as "<null obj>".
            if (!(certObj is ASNSequenceOrSet))
                throw new System.FormatException("Invalid X509Cert class: " + (certObj == null ? "<null obj>" : certObj.GetType().Name));
            ASNSequenceOrSet cert = (ASNSequenceOrSet)certObj;

            parse(cert);
        }

        public X509Certificate(ASNSequenceOrSet cert)
        {
            parse(cert);
        }
        /// <summary>
        /// Starts an empty certificate for building. The stored version 2 becomes the explicit [0]
        /// field in getTbsCert. The list must exist because getTbsCert reads its Count.
        /// publicKeyAlgorithmParams stays null, so the key AlgorithmIdentifier holds only the RSA
        /// encryption OID.
        /// </summary>
        public X509Certificate(HashAlgorithm hashAlg)
        {
            certExtensions = new List<CertificateExtension>();
            byte[] versionValue = new byte[1];
            versionValue[0] = 2; // version 3
            this.version = new BigInteger(versionValue);
            this.hashAlgorithm = hashAlg;
            this.publicKeyAlgorithmOID = new ASNObjectIdentifier(ASNObjectIdentifier.RSA_ENCRYPTION);
        }
        protected void parse(ASNSequenceOrSet cert)
        {
            if (cert == null)
                throw new System.FormatException("cert is null");

            // -- this is to get trust center files and root certs (with sub-tag)
            ASNObject ot = cert.getComponentAt(0);
            // Some inputs wrap the certificate as (OID, certificate). When the first component is
            // one of the three listed OIDs, component 1 is taken as the real certificate.
            if (ot is ASNObjectIdentifier)
                if (((ASNObjectIdentifier)ot).isEqual(ASNObjectIdentifier.USER_CERTIFICATE) ||
                    ((ASNObjectIdentifier)ot).isEqual(ASNObjectIdentifier.CA_CERTIFICATE) ||
                    ((ASNObjectIdentifier)ot).isEqual(ASNObjectIdentifier.DTAG_ROOT_CERT))
                    cert = (ASNSequenceOrSet)cert.getComponentAt(1);

            // n tracks the position in TBSCertificate because the [0] version is optional. With
            // it, serialNumber is at 1 and subjectPublicKeyInfo at 6. Without it, the version is 0
            // and every later field is one index lower.
            ASNSequenceOrSet tbsCert = (ASNSequenceOrSet)cert.getComponentAt(0);
            int n = 0;
            ASNObject tmp = tbsCert.getComponentAt(n);
            if (tmp is ASNTaggedObject)
            {
                ASNInteger versionPos = (ASNInteger)((ASNTaggedObject)tmp).getExplicitUnderlyingObject();
                this.version = versionPos.getValue();
                n++;
            }
            else
            {
                byte[] zeroByte = new byte[1];
                this.version = new BigInteger(zeroByte);
            }
            ASNInteger serialNumberPos = (ASNInteger)tbsCert.getComponentAt(n++);
            serialNumber = serialNumberPos.getValue();
            AlgorithmIdentifier signatureAlgorithmInTbsPos = new AlgorithmIdentifier((ASNSequenceOrSet)tbsCert.getComponentAt(n++));
            signatureInTbsAlg = signatureAlgorithmInTbsPos.getAlgorithmIdentifier();
            // size() > 1 means the identifier carried parameters after the OID.
            insertNullAfterSigHashInTbsAlgOid = signatureAlgorithmInTbsPos.size() > 1;
            // RSASSA-PSS parameters are kept from the TBS copy, and the algorithm as it was signed.
            // The outer signature algorithm is checked against this below.
            if (signatureInTbsAlg.isEqual(ASNObjectIdentifier.RSASSA_PSS))
            {
                pssAlgorithmInTbs = signatureAlgorithmInTbsPos;
                // Only the TBS copy of the PSS parameters is kept; the outer algorithm later takes
                // its hash from this object.
                rsaSsaPssParamsInTbs = new RsaSsaPssParams((ASNSequenceOrSet)signatureAlgorithmInTbsPos.getParameters(), (ASNObjectIdentifier)null);
            }
            ASNSequenceOrSet issuerPos = (ASNSequenceOrSet)tbsCert.getComponentAt(n++);
            issuer = new Name(issuerPos);
            ASNSequenceOrSet validityPos = (ASNSequenceOrSet)tbsCert.getComponentAt(n++);
            // Validity is read as exactly two ASNTime components, notBefore at 0 and notAfter at
            // 1; any other type fails the cast.
            validNotBefore = (ASNTime)validityPos.getComponentAt(0);
            validNotAfter = (ASNTime)validityPos.getComponentAt(1);
            ASNSequenceOrSet subjectPos = (ASNSequenceOrSet)tbsCert.getComponentAt(n++);
            subject = new Name(subjectPos);

            ASNSequenceOrSet pubKeyInfoPos = (ASNSequenceOrSet)tbsCert.getComponentAt(n++);
            ASNSequenceOrSet pubAlgIDPos = (ASNSequenceOrSet)pubKeyInfoPos.getComponentAt(0);
            publicKeyAlgorithmOID = (ASNObjectIdentifier)pubAlgIDPos.getComponentAt(0);
            if (pubAlgIDPos.size() == 1)
            {
                publicKeyAlgorithmParams = null;
            }
            else
            {
                publicKeyAlgorithmParams = pubAlgIDPos.getComponentAt(1);
            }
            ASNBitString pubKeyBitsPos = (ASNBitString)pubKeyInfoPos.getComponentAt(1);
            // The bit string's value is decoded again below as SEQUENCE { modulus, publicExponent
            // }.
            publicKeyDer = pubKeyBitsPos.getValue();
            // EC keys are refused before any decoding. Every other algorithm OID is treated as RSA
            // and decoded as modulus and exponent.
            if (publicKeyAlgorithmOID.isEqual(ASNObjectIdentifier.EC_PUBLIC_KEY))
                throw new Exception("ElipticCurve not allowed!");
                Stream pubIn = new MemoryStream(publicKeyDer);
                try
                {
                    ASNObject pubKey1 = DER.decode(pubIn);
                    if (!(pubKey1 is ASNSequenceOrSet))
                        throw new System.FormatException("Invalid pubKey in cert class: " + pubKey1.GetType().Name);
                    ASNSequenceOrSet pubKey = (ASNSequenceOrSet)pubKey1;
                    pubIn.Close();

                    ASNInteger modulusPos = (ASNInteger)pubKey.getComponentAt(0);
                    modulus = modulusPos.getValueDer();
                    ASNInteger pubExponentPos = (ASNInteger)pubKey.getComponentAt(1);
                    pubExponent = pubExponentPos.getValueDer();
                    // Exponent 1 is refused, since the signature would then equal its input.
                    if (pubExponentPos.getValue().Equals(BigInteger.ONE))
                        throw new FormatException("Public exponent is 1. Cerificate is unsafe.");
                }
                catch (IOException e)
                {
                    throw new FormatException("pub key in cert: " + e.Message);
                }

            //
            // certificate extensions
            //
            certExtensions = new List<CertificateExtension>();
            // Starts at the fixed index 7, the first component after subjectPublicKeyInfo when the
            // [0] version is present. Every remaining component must be tagged, or the cast
            // throws.
            for (int ne = 7; ne < tbsCert.size(); ne++)
            {
                ASNTaggedObject tagged = (ASNTaggedObject)tbsCert.getComponentAt(ne);
                int tagType = tagged.getOuterTag();
                //
                // extensions
                //
                {
                    // Tags [1] and [2] store the unique IDs, and a repeated tag overwrites the
                    // earlier one. Tag [3] holds the extensions SEQUENCE, and a repeated [3]
                    // appends more extensions. Any other tag throws.
                    switch (tagType)
                    {
                        case 1:
                            issuerUniqueIdTagged = tagged;
                            break;
                        case 2:
                            subjectUniqueIdTagged = tagged;
                            break;
                        case 3:
                            ASNSequenceOrSet extSeqContainer = (ASNSequenceOrSet)tagged.getExplicitUnderlyingObject();
                            for (int m = 0; m < extSeqContainer.size(); m++)
                            {
                                ASNSequenceOrSet extSeq = (ASNSequenceOrSet)extSeqContainer.getComponentAt(m);

                                //
                                // extension, which can be for example: "keyUsage", "certificatePolicies" etc.
                                //
                                try
                                {
                                    // Each extension is decoded in order; the first one that fails
                                    // with IOException aborts the whole parse as FormatException.
                                    CertificateExtension ext = CertificateExtension.decode(extSeq);
                                    certExtensions.Add(ext);
                                }
                                catch (IOException ex)
                                {
                                    throw new FormatException("Cannot parse certificate extension:  " + ex.Message);
                                }
                            }
                            break;
                        default:
                            throw new FormatException("Found tagged object with tag " + tagged.getOuterTag() + " in TBSCertificate.");
                    }
                }
            }
            // The outer certificate is read by fixed position: TBS at 0, the signature
            // AlgorithmIdentifier at 1, the signature bit string at 2.
            AlgorithmIdentifier signatureAlgorithmPos = new AlgorithmIdentifier((ASNSequenceOrSet)cert.getComponentAt(1));
            signatureAlgOid = signatureAlgorithmPos.getAlgorithmIdentifier();
            insertNullAfterSigHashAlgOid = signatureAlgorithmPos.size() > 1;

            // PSS in the outer algorithm is accepted only if the TBS algorithm also carried PSS
            // parameters, whose hash is then used. Only SHA-1 and SHA-256 set hashAlgorithm, and
            // anything else throws.
            if (signatureAlgOid.isEqual(ASNObjectIdentifier.RSASSA_PSS))
            {
                if (rsaSsaPssParamsInTbs == null)
                    throw new System.FormatException("Found RSA-PSS parameters in the signature algorithm of the certificate but not in TBSCertificate.");
                // Only the hash OID of the PSS parameters is read here. SHA-1 maps to SecSHA1,
                // SHA-256 maps to SecSHA256, and any other hash throws.
                if (rsaSsaPssParamsInTbs.getHashAlgorithm().isEqual(ASNObjectIdentifier.SHA1))
                    hashAlgorithm = new SecSHA1();
                else if (rsaSsaPssParamsInTbs.getHashAlgorithm().isEqual(ASNObjectIdentifier.SHA256))
                    hashAlgorithm = new BrariTro.CoreClasses.Cryptography.CryptoLib.SecSHA256();
                else
                    throw new System.FormatException("Unknown hash algorithm used by this certificate: " + signatureAlgorithmPos.toString());
            }
            else if (signatureAlgOid.isEqual(ASNObjectIdentifier.RSA_WITH_SHA1))
                hashAlgorithm = new SecSHA1();
            else if (signatureAlgOid.isEqual(ASNObjectIdentifier.RSA_WITH_SHA256))
                hashAlgorithm = new BrariTro.CoreClasses.Cryptography.CryptoLib.SecSHA256();
            else
                throw new System.FormatException("Unknown hash algorithm used by this certificate: " + signatureAlgorithmPos.toString());

            ASNBitString signaturePos = (ASNBitString)cert.getComponentAt(2);
            // Raw signature bytes; buildCert later writes them into a bit string with a 0 byte
            // placed before them.
            signatureArray = signaturePos.getValue();

        }

        public void setIssuer(Name issuer)
        {
            this.issuer = issuer;
        }

        public Name getSubject()
        {
            return subject;
        }

        public void setSubject(Name subject)
        {
            this.subject = subject;
        }

        public void setSerialNumber(BigInteger serialNumber)
        {
            this.serialNumber = serialNumber;
        }

        public void setValidNotAfter(System.DateTime validNotAfter)
        {
            // The DateTime is stored as a new ASNTime that getTbsCert writes into the validity
            // SEQUENCE.
            this.validNotAfter = new ASNTime(validNotAfter, false);
        }

        public void setValidNotBefore(System.DateTime validNotBefore)
        {
            this.validNotBefore = new ASNTime(validNotBefore, false);
        }

        public byte[] getPublicKeyDer()
        {
            return publicKeyDer;
        }

        public byte[] getModulus()
        {
            return modulus;
        }

        /// <summary>
        /// Byte length of the key without a leading sign byte. Example: a 2048-bit modulus stored
        /// as 257 bytes starting with 0x00 gives 256. Null or empty gives 0.
        /// </summary>
        public int getModulusLength()
        {
            if (modulus == null || modulus.Length < 1)
                return 0;
            if (modulus[0] == 0)
                return modulus.Length - 1;
            return modulus.Length;
        }

        public void setModulus(byte[] modulus)
        {
            // The bytes are written later as an ASNInteger exactly as given; publicKeyDer is not
            // refreshed until getTbsCert runs.
            this.modulus = modulus;
        }

        public byte[] getPubExponent()
        {
            return pubExponent;
        }

        public void setPubExponent(byte[] pubExponent)
        {
            this.pubExponent = pubExponent;
        }

        /// <summary>
        /// Collects every extension whose ID equals extnID, in list order. It returns null, not an
        /// empty array, when none match, so callers must check for null.
        /// </summary>
        public override CertificateExtension[] getExtension(ASNObjectIdentifier extnID)
        {
            List<CertificateExtension> extensions = new List<CertificateExtension>();
            foreach (CertificateExtension ce in certExtensions)
            {
                if (ce.getExtensionID().equals(extnID))
                {
                    extensions.Add(ce);
                }
            }
            CertificateExtension[] result = null;
            int loc = extensions.Count;
            if (loc > 0)
            {
                result = new CertificateExtension[loc];
                for (int i = 0; i < loc; i++)
                {
                    result[i] = extensions.ElementAt(i);
                }
            }
            return result;
        }

        public void addExtension(CertificateExtension certExt)
        {
            // Appended after any parsed extensions and written in that order by getTbsCert.
            certExtensions.Add(certExt);
        }

        /// <summary>
        /// True if the subject has a pseudonym attribute or its common name contains ":PN" at any
        /// position; false when neither exists.
        /// </summary>
        public bool isPseudonym()
        {
            //check pseudonym field
            if (subject.getPseudonym() != null)
                return true;

            //check common name for ":PN"
            String cn = getSubject().getCommonName();

            //no common name, no pseudonym
            if (cn == null)
                return false;

            // if a pseudonym is indicated within the commonname! ":PN" = indicator for a pseudonym
            return cn.IndexOf(":PN") >= 0;
        }

        /// <summary>
        /// Both the outer algorithm and the TBS algorithm come from hashAlgorithm.getOidWithRsa()
        /// with a NULL parameter, or both are the PSS algorithm of a parsed certificate, so the two
        /// always agree in an encoded certificate.
        /// </summary>
        protected override ASNSequenceOrSet buildCert()
        {
            ASNSequenceOrSet totalSequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            // getTbsCert runs first, so missing fields throw IOException before anything else is
            // built.
            ASNSequenceOrSet tbsCert = getTbsCert();
            totalSequence.addComponent(tbsCert);

            if (pssAlgorithmInTbs != null)
            {
                totalSequence.addComponent(pssAlgorithmInTbs);
            }
            else
            {
                ASNSequenceOrSet signatureAlgorithmAlgId = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
                totalSequence.addComponent(signatureAlgorithmAlgId);
                // signatureAlgOid is overwritten with the OID for hashAlgorithm, so a parsed
                // non-PSS certificate re-encodes with that OID and a NULL parameter even if it had
                // none.
                signatureAlgOid = hashAlgorithm.getOidWithRsa();
                signatureAlgorithmAlgId.addComponent(signatureAlgOid);
                signatureAlgorithmAlgId.addComponent(new ASNNull());
            }

            // A one-byte-longer array with a 0 first byte goes into the bit string, the same as
            // for the public key in getTbsCert.
            byte[] signatureArrayPadded = new byte[signatureArray.Length + 1];
            System.Array.Copy(signatureArray, 0, signatureArrayPadded, 1, signatureArray.Length);
            totalSequence.addComponent(new ASNBitString(signatureArrayPadded));

            return totalSequence;
        }


        /// <summary>
        /// The TBS is rebuilt here, so the signature must have been made over getToBeSignedHash
        /// from the same field values. Changing any field after signing leaves a signature that no
        /// longer matches the encoded TBS.
        /// </summary>
        public override void getEncoded(Stream derStream)
        {
            // Reports a missing signature as IOException before any building.
            if (signatureArray == null)
                throw new IOException("The signature has to be set before calling getEncoded.");
            ASNSequenceOrSet totalSequence = buildCert();
            totalSequence.getEncoded(derStream);
        }


        /// <summary>
        /// Throws IOException if any required field is unset. Building also overwrites
        /// signatureInTbsAlg (but for a parsed PSS certificate) and publicKeyDer, so
        /// getPublicKeyDer afterwards returns the rebuilt key sequence.
        /// </summary>
        private ASNSequenceOrSet getTbsCert()
        {
            if (serialNumber == null
            || issuer == null
            || subject == null
            || validNotBefore == null
            || validNotAfter == null
            || pubExponent == null
            || modulus == null)
                throw new IOException("getTbsCert params");
            ASNSequenceOrSet tbsCert = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);

            // Version 0 is left out, so a parsed certificate without [0] re-encodes without it; 2
            // becomes an explicit [0] INTEGER.
            if (version.intValue() != 0)
            {
                tbsCert.addComponent(new ASNTaggedObject(new ASNInteger(version), 0, ASNTaggedObject.EXPLICIT));
            }
            tbsCert.addComponent(new ASNInteger(serialNumber));

            // A parsed PSS certificate keeps the algorithm and parameters that it was signed with.
            if (pssAlgorithmInTbs != null)
            {
                tbsCert.addComponent(pssAlgorithmInTbs);
            }
            else
            {
                ASNSequenceOrSet signatureAlgorithmAlgId = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
                tbsCert.addComponent(signatureAlgorithmAlgId);
                // For built and non-PSS certificates, the TBS algorithm always follows
                // hashAlgorithm and ends in NULL, matching buildCert's outer identifier.
                signatureInTbsAlg = hashAlgorithm.getOidWithRsa();
                signatureAlgorithmAlgId.addComponent(signatureInTbsAlg);
                signatureAlgorithmAlgId.addComponent(new ASNNull());
            }

            tbsCert.addComponent(issuer);

            ASNSequenceOrSet validity = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            tbsCert.addComponent(validity);
            validity.addComponent(validNotBefore);
            validity.addComponent(validNotAfter);

            tbsCert.addComponent(subject);

            ASNSequenceOrSet subjPublicKeyInfo = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            tbsCert.addComponent(subjPublicKeyInfo);
            ASNSequenceOrSet algorithmIdentifier = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            subjPublicKeyInfo.addComponent(algorithmIdentifier);
            algorithmIdentifier.addComponent(publicKeyAlgorithmOID);
            if (publicKeyAlgorithmParams != null)
            {
                algorithmIdentifier.addComponent(publicKeyAlgorithmParams);
            }
            ASNSequenceOrSet pubKey = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            pubKey.addComponent(new ASNInteger(modulus));
            pubKey.addComponent(new ASNInteger(pubExponent));
            // Re-encodes the key from modulus and pubExponent, so getPublicKeyDer afterwards
            // reflects the setters rather than the parsed bytes.
            publicKeyDer = pubKey.getEncoded();
            // A 0 byte is put before the key SEQUENCE before it is wrapped in the bit string.
            byte[] publicKeyDerPadded = new byte[publicKeyDer.Length + 1];
            System.Array.Copy(publicKeyDer, 0, publicKeyDerPadded, 1, publicKeyDer.Length);
            subjPublicKeyInfo.addComponent(new ASNBitString(publicKeyDerPadded));



            //
            // unique ids
            //
            if (issuerUniqueIdTagged != null)
            {
                // Issuer ID then subject ID, after subjectPublicKeyInfo, at the positions parse
                // reads them from.
                tbsCert.addComponent(issuerUniqueIdTagged);
            }
            if (subjectUniqueIdTagged != null)
            {
                tbsCert.addComponent(subjectUniqueIdTagged);
            }

            //
            // extensions
            //
            if (certExtensions.Count > 0)
            {
                ASNSequenceOrSet extensionsSequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
                ASNTaggedObject extensionsSeqTagged = new ASNTaggedObject(extensionsSequence, 3, ASNTaggedObject.EXPLICIT);
                tbsCert.addComponent(extensionsSeqTagged);

                for (int i = 0; i < certExtensions.Count; i++)
                {
                    CertificateExtension ext = certExtensions.ElementAt(i);
                    extensionsSequence.addComponent(ext);
                }
            }

            return tbsCert;
        }

        /// <summary>
        /// Encodes the TBS exactly as getEncoded will and hashes it with a new instance from
        /// hashAlgorithm. It throws IOException when required fields are unset, and a null
        /// hashAlgorithm also fails here.
        /// </summary>
        public override byte[] getToBeSignedHash()
        {
            byte[] tbsCertBytes = getTbsCert().getEncoded();
            HashAlgorithm tbsCertHash = hashAlgorithm.getNewInstance();
            tbsCertHash.update(tbsCertBytes);
            return tbsCertHash.digest();
        }

        public void setSignature(byte[] signatureArray)
        {
            this.signatureArray = signatureArray;
        }


        /// <summary>
        /// Prints the version as the stored value plus one, so stored 2 shows as 3.
        /// signatureInTbsAlg and signatureAlgOid must already be set, either by parse or by a
        /// build.
        /// </summary>
        public override string toString(string indent, bool indentFirstLine)
        {
            string indent1 = indent + "    ";
            string indent2 = indent + "        ";
            string indent3 = indent + "            ";
            string indent4 = indent + "                ";
            string indent5 = indent + "                    ";
            string indent6 = indent + "                        ";
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            if (indentFirstLine)
                b.Append(indent);
            b.Append("{\n");
            b.Append(indent1 + "tbsCertificate = \n");
            b.Append(indent1 + "{\n");
            b.Append(indent2 + "version = " + (version.intValue() + 1) + "\n");
            b.Append(indent2 + "serialNumber = " + serialNumber.ToString() + "\n");
            b.Append(indent2 + "signatureAlgorithm = " + signatureInTbsAlg.toString() + "\n");
            b.Append(indent2 + "issuer = \n");
            b.Append(issuer.toString(indent2, true) + "\n");
            b.Append(indent2 + "valid not before = " + validNotBefore.toString() + "\n");
            b.Append(indent2 + "valid not after = " + validNotAfter.toString() + "\n");
            b.Append(indent2 + "subject = \n");
            b.Append(subject.toString(indent2, true) + "\n");
            b.Append(indent2 + "subjectPublicKeyInfo = \n");
            b.Append(indent2 + "{\n");
            b.Append(indent3 + "algorithm = " + publicKeyAlgorithmOID.toString() + "\n");
            b.Append(indent3 + "subject public key =\n");
            b.Append(indent3 + "{\n");
            b.Append(indent4 + "modulus=");
            ASNObject.dumpHex(modulus, b, indent6, false);
            b.Append("\n" + indent4 + "public exponent =");
            ASNObject.dumpHex(pubExponent, b, indent6, false);
            b.Append("\n" + indent3 + "}\n");
            b.Append(indent2 + "}\n");

            b.Append(indent2 + "extensions = \n");
            b.Append(indent2 + "{\n");
            foreach (CertificateExtension ext in certExtensions)
            {
                b.Append(ext.getExtensionID().toString(indent3, true));
                b.Append(" = ");
                b.Append(ext.toString(indent3, false) + "\n");
            }
            b.Append(indent2 + "}\n");
            b.Append(indent1 + "}\n");
            b.Append(indent1 + "signatureAlgorithm = " + signatureAlgOid.toString() + "\n");
            b.Append(indent1 + "signatureValue =");
            ASNObject.dumpHex(signatureArray, b, indent5, false);
            b.Append("\n" + indent + "}");
            return b.ToString();
        }

        /// <summary>
        /// returns the title stored in the subject of the certificate
        /// or in an alternative subject (contained in the certificate
        /// extensions) if there is no title in the subject:
        /// SubjectDirectoryAttributes Extension
        /// </summary>
        /// <returns>Title of the certificate as string.</returns>
        public string getTitle()
        {
            string result = null;
            //check if john doe has academic title! 
            if (subject != null)
            {
                result = subject.getTitle();

                // If the subject does not contain any title we take a look in the certificate's extensions
                if (result == null)
                {
                    // Only SubjectAltName extensions are searched; getExtension returns null when
                    // there are none, which the count below turns into 0.
                    CertificateExtension[] extensions = getExtension(new ASNObjectIdentifier(ASNObjectIdentifier.CERT_EXT_SUBJECT_ALT_NAME));

                    int i = extensions == null ? 0 : extensions.Length; //i= number of extensions
                    // Walks from the last extension to the first and stops at the first title
                    // found. With two SubjectAltName extensions that both have titles, the second
                    // one's title is returned.
                    while (i > 0 && result == null)
                    {
                        i--;
                        if (extensions[i] is SubjectAltName)
                        {
                            result = ((SubjectAltName)extensions[i]).getSubjectTitle();
                        }
                    }
                }
            }

            return result;
        }

        public void setTrustedCaId(int trustedCaId)
        {
            // Holds 0 until set; parse never assigns it, so a caller sets it after checking the
            // signature.
            this.trustedCaId = trustedCaId;
        }

        public int getTrustedCaId()
        {
            return trustedCaId;
        }

        public string getSubjectNameWithTitle()
        {
            // Each of these name helpers returns null when the name object itself is null.
            if (getSubject() != null)
                return getSubject().getNameWithTitle();
            return null;
        }
        public string getIssuerCommonName()
        {
            if (getIssuer() != null)
                return getIssuer().getCommonName();
            return null;
        }
        public string getIssuerOrganizationName()
        {
            if (getIssuer() != null)
                return getIssuer().getOrganizationName();
            return null;
        }
        /// <summary>
        /// True only when the common name starts with "Test" and the organization equals "Test"
        /// exactly. "Test User" with organization "Test" gives true; organization "Testing" gives
        /// false.
        /// </summary>
        public bool isNorrodexTest()
        {
            string s = getSubject().getCommonName();
            string o = getSubject().getOrganizationName();
            return (s != null && s.StartsWith("Test")) 
                && (o != null && o.Equals("Test"));
        }
    }
}
