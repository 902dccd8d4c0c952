using System;
using GalroTo.CryptoLib;
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.X509;

namespace BrariTro.CoreClasses.Cryptography.PKCS {

	/**
	 * RSA PKCS#1 v2.0 (PKCS#1-2.0.pdf)
	 * @version $Revision: 1.2 $ $Date: 2003/11/30 09:49:37 $
	 */
	public class PKCS1 {
		/// <summary>
		/// Type 01 pads with 0xFF bytes; type 02 pads with random non-zero bytes.
		/// </summary>
		public const byte BLOCK_TYPE_01 = 1;
		public const byte BLOCK_TYPE_02 = 2;

		// A secure random number generator
		private static System.Security.Cryptography.RandomNumberGenerator rnd =
				System.Security.Cryptography.RandomNumberGenerator.Create();

		/**
		 * Pads a messageDigest for inputs into RSA in Encryption/Verification
		 * @param messageDigest The message digest to pad
		 * @param blockLength the length (in bytes) of the padded block
		 * @param blockType
		 * @return The padded input in a new byte array of length blockLength
		 */
		public static byte[] pad(byte[] messageDigest, int blockLength,
				byte blockType) {
			int mdLen = messageDigest.Length;
			byte[] paddedMD = new byte[blockLength];
			paddedMD[1] = blockType;
			int paddingLen = blockLength - 3 - mdLen;
			if (paddingLen < 2)
				throw new Exception("Cannot pad: " + paddingLen);
			switch (blockType) {
				case BLOCK_TYPE_01:
					int i = 0;
					while (i < paddingLen)
						paddedMD[2 + i++] = (byte) 0xFF;
					break;
				case BLOCK_TYPE_02:
					byte[] padding = new byte[paddingLen];
					// Non-zero bytes make the first zero after the header mark the end of the
					// padding, which getDataBT2 relies on.
					rnd.GetNonZeroBytes(padding);

					Array.Copy(padding, 0, paddedMD, 2, paddingLen);
					break;
				default:
					throw new Exception("IllegalArgumentException "
							+ "(\"There is no PKCS#1 block type " + blockType
							+ "\")");
			}
			Array.Copy(messageDigest, 0, paddedMD, blockLength - mdLen, mdLen);
			return paddedMD;
		}

		/**
		 * Adds the OID for SHA1 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for SHA1 added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addSHA1OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.SHA1);
		}

		/**
		 * Adds the OID for SHA256 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for SHA256 added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addSHA256OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.SHA256);
		}

		/**
		 * Adds the OID for SHA384 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for SHA384 added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addSHA384OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.SHA384);
		}

		/**
		 * Adds the OID for SHA512 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for SHA512 added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addSHA512OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.SHA512);
		}

		/**
		 * Adds the OID for a HashAlgorithm type to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @param hashAlg The hash algorithm that created the specified hash
		 * @return The hash with the OID of the hash algorithm added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addHashOID(byte[] hash,
				HashAlgorithm hashAlg) {
			return addHashOID(hash, hashAlg.getOid().getValueDer());
		}

		/**
		 * Adds the OID for a HashAlgorithm type to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @param hashAlgOid The OID of the hash algorithm that created the specified hash
		 * @return The hash with the OID of the hash algorithm added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addHashOID(byte[] hash,
				ASNObjectIdentifier hashAlgOid) {
			return addHashOID(hash, hashAlgOid.getValueDer());
		}

		/// <summary>
		/// Builds DigestInfo SEQUENCE { SEQUENCE { OID, NULL }, OCTET STRING hash }. The order of
		/// addComponent calls is the encoded order.
		/// </summary>
		private static byte[] addHashOID(byte[] hash,
				byte[] oidDer) {
			try {
				ASNSequenceOrSet digestInfo = new ASNSequenceOrSet(
					ASNSequenceOrSet.SEQUENCE);
				ASNSequenceOrSet algId = new ASNSequenceOrSet(
					ASNSequenceOrSet.SEQUENCE);

				digestInfo.addComponent(algId);
				algId.addComponent(new ASNObjectIdentifier(oidDer));
				algId.addComponent(new ASNNull());
				digestInfo.addComponent(new ASNOctetString(hash));

				return digestInfo.getEncoded();
			} catch (System.FormatException fex) {
				Log.write("Unable to add OID to the hash. Proceeding with" +
                    " hash without OID (" + fex.Message + ")");
				// digestInfo is not yet done. might still continue
			}

			return hash;
		}

		/**
		 * Adds the OID for RIPEMD160 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for RIPEMD160 added (DER encoded) or the original hash if the oid
		 * 					could not be added
		 */
		public static byte[] addRIPEMD160OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.RIPEMD160);
		}

		/**
		 * Adds the OID for MD5 to a hash
		 * @param hash The padded (RSA::pad_PKCS1_BT_01) hash of the document
		 * @return The hash with the OID for MD5 added (DER encoded) or the original hash if the oid could not be added
		 */
		public static byte[] addMD5OID(byte[] hash) {
			return addHashOID(hash, ASNObjectIdentifier.MD5_PKCS1);
		}

		/**
		 * Get the padded data
		 * @param paddedData the padded data
		 * @return The data without the padding
		 * @throws FormatException
		 */
		public static byte[] getDataBT2(byte[] paddedData) {
            // Accepts both 00 02 ... and the form whose leading zero was dropped, starting with
            // 02.
            if (paddedData[0] != 0 || paddedData[1] != (byte) 2)
            {
                if (paddedData[0] != (byte)2)
                {
					throw new System.FormatException(
							"The padded data is not padded using PKCS#1 Block Type 02");
				}
			}
			int i = 2;
            // Data begins after the first zero found from index 2. A separator in the last byte
            // gives an empty array.
            while (paddedData[i] != 0)
            {
                i++;
            }
			i++; // Skip the final 0

            byte[] data = new byte[paddedData.Length - i];
            Array.Copy(paddedData, i, data, 0, paddedData.Length - i);
            return data;
		}

		/**
		 * Get the hash and verify the OID
		 * @param paddedHash the padded hash
		 * @param expectedHashOid the OID of the hash that should be extracted
		 * @return The hash without the padding and the OID
		 * @throws FormatException
		 */
		public static byte[] getHash(byte[] paddedHash,
				ASNObjectIdentifier expectedHashOid) {
			return getHash(paddedHash, true, expectedHashOid);
		}

		/**
		 * Get the hash and verify the OID
		 * @param paddedHash the padded hash
		 * @param expectDigestInfo is set if the paddedHash is expected to contain a digestInfo structure
		 * 					with the expectedHashOid listed.
		 * @param expectedHashOid the OID of the hash that should be extracted
		 * @return The hash without the padding and the OID
		 * @throws FormatException
		 */
		public static byte[] getHash(byte[] paddedHash, bool expectDigestInfo,
				ASNObjectIdentifier expectedHashOid) {
			if (paddedHash == null)
				throw new System.FormatException("pkcs1 paddedhash is null");

			int paddedHashLen = paddedHash.Length;
			if (paddedHashLen < 3)
				throw new System.FormatException("pkcs1 paddedhash too short "
						+ paddedHashLen);

            if (paddedHash[0] != 0 || paddedHash[1] != (byte) 1)
            {
                if (paddedHash[0] != (byte)1)
                {
					throw new System.FormatException(
							"The padded hash is not padded using PKCS#1 Block Type 01");
				}
			}
			// The leading zero byte may have been dropped by the caller
			int i = (paddedHash[0] == 0) ? 2 : 1;
			int paddingStart = i;
			while (i < paddedHashLen && paddedHash[i] == (byte) 0xFF)
				i++;
			// At least eight 0xFF bytes must follow the block type, and a zero byte must end them.
			if (i - paddingStart < 8)
				throw new System.FormatException(
						"The PKCS#1 Block Type 01 padding is too short");
			if (i >= paddedHashLen || paddedHash[i] != 0)
				throw new System.FormatException(
						"The PKCS#1 Block Type 01 padding is not terminated by a zero byte");
			i++; // Skip the final 0

			// When expectDigestInfo is false, everything after the separator is returned
			// unchecked.
			if (expectDigestInfo)
            {
                byte[] digestInfoBA = new byte[paddedHashLen - i];
                Array.Copy(paddedHash, i, digestInfoBA, 0, paddedHashLen - i);

                return getHashFromDigestInfo(digestInfoBA, expectedHashOid);
            }
            else
            {
                byte[] hash = new byte[paddedHashLen - i];
                Array.Copy(paddedHash, i, hash, 0, paddedHashLen - i);
                return hash;
            }
		}

		public static byte[] getHashFromDigestInfo(byte[] digestInfoBA,
				ASNObjectIdentifier expectedHashOid) {
			ASNSequenceOrSet digestInfo = null;
            System.IO.MemoryStream derBAIS = new System.IO.MemoryStream(digestInfoBA);
            try
            {
				// The cast is inside the try, so a non-sequence also becomes a FormatException.
				digestInfo = (ASNSequenceOrSet) DER.decode(derBAIS);
            }
            catch (System.Exception tpex)
            {
                Log.write(tpex.Message);
                throw new System.FormatException(
						"The padded hash is not padded using PKCS#1 Block Type 01. No valid DER encoding found.");
            }
            // Trailing bytes after the DigestInfo are rejected, so nothing may follow the decoded
            // structure.
            if (derBAIS.Position < derBAIS.Length)
            {
                throw new System.FormatException(
						"Found extra bytes after DigestInfo in padding");
            }

			if (digestInfo.size() != 2)
                throw new System.FormatException(
						"DigestInfo in padding has " + digestInfo.size()
						+ " elements.");

			// These casts are outside the try, so a wrong component type surfaces as
			// InvalidCastException, not FormatException.
			ASNObjectIdentifier hashOid
					= (ASNObjectIdentifier) ((ASNSequenceOrSet)
						digestInfo.getComponentAt(0)).getComponentAt(0);
			// A null expectedHashOid skips the OID check.
			if (expectedHashOid != null && !hashOid.Equals(expectedHashOid))
				throw new System.FormatException(
						"Found hash OID " + hashOid
						+ " in decrypted digest, but expected "
						+ expectedHashOid);

			ASNOctetString hashObject
					= (ASNOctetString) digestInfo.getComponentAt(1);
            try
            {
                return hashObject.getValueDer();
            }
            catch
            {
                return null;
            }
		}
	}

	// see PKCS#1 v2.1 cl.A.2.3
	public class RsaSsaPssParams : BrariTro.CoreClasses.ASN._1.ASNObject,
			BrariTro.CoreClasses.ASN._1.ASNConstructedType {
		private ASNObjectIdentifier pssHashOid;
		private int saltLen = 20;

		public RsaSsaPssParams(ASNObjectIdentifier hashAlg, int saltLen) {
			pssHashOid = hashAlg;
			this.saltLen = saltLen;
		}

		/// <summary>
		/// Starts from the defaults SHA-1, MGF1 with SHA-1, salt length 20 and trailer 1. Each
		/// explicit tag [0]..[3] that is present overrides one field, an absent field keeps its
		/// default, and any other tag throws.
		/// </summary>
		public RsaSsaPssParams(ASNSequenceOrSet pssParams,
				ASNObjectIdentifier signerInfoHashOid) {
			pssHashOid = new ASNObjectIdentifier(ASNObjectIdentifier.SHA1);
			ASNObjectIdentifier mgf = new ASNObjectIdentifier(
				ASNObjectIdentifier.MGF1);
			ASNObjectIdentifier mgfHashOid = new ASNObjectIdentifier(
				ASNObjectIdentifier.SHA1);
			int trailer = 1;

			for (int i = 0; i < pssParams.size(); i++) {
				ASNTaggedObject component = (ASNTaggedObject)
						pssParams.getComponentAt(i);
				int innerType = component.getOuterTag();
				ASNObject innerTag = component.getExplicitUnderlyingObject();
				switch (innerType) {
				case 0: // hashAlgorithm
					AlgorithmIdentifier algId =
						new AlgorithmIdentifier((ASNSequenceOrSet) innerTag);
					pssHashOid = algId.getAlgorithmIdentifier();
					break;
				case 1: // maskGenAlgorithm
					AlgorithmIdentifier maskGenAlg =
							new AlgorithmIdentifier((ASNSequenceOrSet)
								innerTag);
					mgf = maskGenAlg.getAlgorithmIdentifier();
					ASNSequenceOrSet maskGenAlgParams =
							(ASNSequenceOrSet) maskGenAlg.getParameters();
					int maskGenAlgParamsSize = maskGenAlgParams.size();
					// MGF1 parameters must be the hash OID alone or followed by NULL. Any other
					// count or second element throws.
					if (maskGenAlgParamsSize != 1)
                    {
                        if (maskGenAlgParamsSize == 2)
                        {
							if (!(maskGenAlgParams.getComponentAt(1) is
									ASNNull)) {
								throw new System.FormatException(
										"The 2nd. PSS mask generation function's parameter needs to be null. "
										+ maskGenAlgParams);
							}
                        }
                        else
                        {
							throw new System.FormatException(
									"The PSS mask generation function needs to have exactly 1 or 2 parameters, not "
									+ maskGenAlgParams.size());
                        }
					}
					mgfHashOid = (ASNObjectIdentifier)
							maskGenAlgParams.getComponentAt(0);
					break;
				case 2: // saltLen
                    saltLen = ((ASNInteger) innerTag).getValue().intValue();
					break;
				case 3: // trailer
					trailer = ((ASNInteger) innerTag).getValue().intValue();
					break;
				default:
					throw new System.FormatException(
							"RSASSA-PSS-params contain unknown tag " + innerType);
				}
			}

			// After parsing, these checks apply. The PSS hash must match the SignerInfo hash when
			// one is given, only MGF1 is accepted, its hash must equal the PSS hash, and the
			// trailer must be 1.
			if (signerInfoHashOid != null &&
					!pssHashOid.equals(signerInfoHashOid)) {
				throw new System.FormatException(
						"The SignerInfo's hash algorithm " + signerInfoHashOid
						+ " does not match the PSS hash algorithm "
						+ pssHashOid + ".");
			}

			if (!mgf.isEqual(ASNObjectIdentifier.MGF1))
				throw new System.FormatException(
						"The PSS mask generation function " + mgf
						+ " is not supported. Only MGF1 is supported.");

			if (!mgfHashOid.equals(pssHashOid))
				throw new System.FormatException(
						"The PSS MGF1 hash algorithm " + mgfHashOid
						+ " does not match the PSS hash algorithm "
						+ pssHashOid + ".");

			if (trailer != 1)
				throw new System.FormatException(
						"The PSS trailer is not 1 but " + trailer);
		}

		public ASNObjectIdentifier getHashAlgorithm() {
			return pssHashOid;
		}

		public int getSaltLen() {
			return saltLen;
		}

		/// <summary>
		/// Writes only fields that differ from the defaults, so SHA-1 and salt length 20 are
		/// omitted. The trailer is never written. The structure is rebuilt on every call, so each
		/// accessor below re-encodes.
		/// </summary>
		private ASNSequenceOrSet encodePssParams() {
			ASNSequenceOrSet pssParams =
					new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);

			if (!pssHashOid.isEqual(ASNObjectIdentifier.SHA1)) {
				AlgorithmIdentifier hashAlgId =
						new AlgorithmIdentifier(pssHashOid, null);
				pssParams.addComponent(new ASNTaggedObject(hashAlgId, 0,
						ASNTaggedObject.EXPLICIT));
			}
			// Uses the same condition as the hash field, since the encoded MGF1 hash is the PSS
			// hash itself.
			if (!pssHashOid.isEqual(ASNObjectIdentifier.SHA1)) {
				ASNSequenceOrSet mgfParams =
						new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
				mgfParams.addComponent(pssHashOid);
				mgfParams.addComponent(new ASNNull());
				AlgorithmIdentifier hashMgfAlgId = new AlgorithmIdentifier(
						new ASNObjectIdentifier(
						ASNObjectIdentifier.MGF1), mgfParams);
				pssParams.addComponent(new ASNTaggedObject(hashMgfAlgId, 1,
						ASNTaggedObject.EXPLICIT));
			}
			// saltLen reaches BigInteger as its decimal string.
			if (saltLen != 20)
				pssParams.addComponent(new ASNTaggedObject(
						new ASNInteger(new BigInteger(Convert.ToString(saltLen))), 2,
						ASNTaggedObject.EXPLICIT));

			return pssParams;
		}

		public byte[] getValueDer() {
			return encodePssParams().getValueDer();
		}

		public override void getEncoded(System.IO.Stream derStream) {
            encodePssParams().getEncoded(derStream);
        }

        public override long getValueDerLength() {
			return encodePssParams().getValueDerLength();
		}

		public override long getDerLength() {
			return encodePssParams().getDerLength();
		}

		public override string toString(string indent, bool indentFirstLine) {
			return encodePssParams().toString(indent, indentFirstLine);
		}
	}
}
