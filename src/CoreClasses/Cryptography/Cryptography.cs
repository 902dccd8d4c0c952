/*
 * Signs data with an RSA private key. The data is hashed with SHA-256, and PKCS1.pad (mode 1) pads
 * the digest to the modulus byte length. The padded block is raised to the private exponent
 * through the key's decrypt when p and q are present, and by a direct modPow otherwise.
 */
using System;
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.CoreClasses.Cryptography.PKCS;
using BrariTro.CoreClasses.Cryptography.X509;

namespace BrariTro.CoreClasses.Cryptography
{
    public class Cryptography
    {

        public static byte[] signSHA256HashedData(byte[] data, SecPrivateKeyRSA privateKey)
        {
            SecSHA256 hash256 = new SecSHA256();
            hash256.update(data);
            byte[] data_sha256 = hash256.digest();

            // Rounds up to whole bytes: a 2048-bit modulus gives (2048+7)/8 = 256, and a 2047-bit
            // one also gives 256.
            int modulusNBytes = (privateKey.getModulus().bitLength() + 7) / 8;
            byte[] data_padded = PKCS1.pad(data_sha256, modulusNBytes, 1);

            byte[] result = null;
            if (privateKey.getP() != null && privateKey.getQ() != null)
                result = privateKey.decrypt(data_padded);
            else //we do not have p or q
            {
                // The padded block is read as an unsigned number (sign 1), so a leading 0x00 does
                // not make it negative.
                BigInteger rawResult = new BigInteger(1, data_padded).modPow(privateKey.getPrivExponent(), privateKey.getModulus());
                int outputLength = (privateKey.getModulus().bitLength() + 7) / 8;
                try
                {
                    // toByteArray can be one byte longer (sign byte) or shorter than the modulus,
                    // so it is fitted to outputLength. If that throws, the error is only logged
                    // and the method returns null.
                    result = ArrayUtil.getFixedLengthArray(rawResult.toByteArray(), outputLength);
                }
                catch (Exception)
                {
                    Log.write("Cryptography : decrypt without CRT: Modulus too short");
                }
            }
            return result;
        }
    }
}
