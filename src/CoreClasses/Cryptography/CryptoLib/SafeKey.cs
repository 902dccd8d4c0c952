/*
 * Turns a private key into a password-protected blob and back. The key's four numbers are
 * DER-encoded and encrypted under a key derived from the password and a fresh random salt.
 * Decryption splits the blob at the same fixed offsets, derives the same key, decrypts and decodes
 * it, then checks the result against the expected modulus size. Both directions must use the same
 * KeyDerivationType, because the two types derive different keys from the same password and salt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Network;
using GalroTo.Utilities.Mathematics;

namespace BrariTro.CoreClasses.Cryptography.CryptoLib
{
    /// <summary>
    /// Keeps a private key under a password: salt, IV, then AES-256-CBC over the DER SEQUENCE
    /// { INTEGER e, d, p, q }, with the AES key derived from the password by PBKDF2-HMAC-SHA256
    /// (or PBKDF1-SHA256 for the old format), salt 16 octets, 2048 iterations.
    /// </summary>
    public static class SafeKey
    {
        public enum KeyDerivationType
        {
            PBKDF1,
            PBKDF2
        }

        private const int kIVLength = 16;

        public static byte[] encryptPrivateKey(SecPrivateKeyRSA key, string password, KeyDerivationType type)
        {
            byte[] salt = new byte[ElleBexIDApi.kPKDF2PasswordDerivationSaltLength];
            byte[] iv = new byte[kIVLength];
            new SRandom().NextBytes(salt);
            new SRandom().NextBytes(iv);

            // The order e, d, p, q matches the order in which decryptPrivateKey reads components 0
            // to 3.
            ASNSequenceOrSet keySequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            keySequence.addComponent(new ASNInteger(key.getPubExponent()));
            keySequence.addComponent(new ASNInteger(key.getPrivExponent()));
            keySequence.addComponent(new ASNInteger(key.getP()));
            keySequence.addComponent(new ASNInteger(key.getQ()));
            byte[] plain = keySequence.getEncoded();

            MemoryStream result = new MemoryStream();
            result.Write(salt, 0, salt.Length);
            result.Write(iv, 0, iv.Length);
            // Aes.Create uses CBC with PKCS7 padding by default, so the ciphertext is the encoding
            // rounded up to the next multiple of 16. For example, 300 octets become 304 after the
            // salt and the IV.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(deriveKey(password, salt, type), iv))
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                result.Write(cipher, 0, cipher.Length);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns null when the password is wrong or the data is not a key of 'keyLengthBits'
        /// bits.
        /// </summary>
        public static SecPrivateKeyRSA decryptPrivateKey(byte[] data, string password, int keyLengthBits, KeyDerivationType type)
        {
            try
            {
                int saltLength = ElleBexIDApi.kPKDF2PasswordDerivationSaltLength;
                byte[] salt = new byte[saltLength];
                byte[] iv = new byte[kIVLength];
                // Data shorter than salt plus IV makes Array.Copy throw, which the catch turns
                // into null.
                Array.Copy(data, 0, salt, 0, saltLength);
                Array.Copy(data, saltLength, iv, 0, kIVLength);
                byte[] plain;
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(deriveKey(password, salt, type), iv))
                {
                    // A wrong password usually fails the padding check here and throws. If it does
                    // not, the DER decode, the casts or the checks below reject the result.
                    plain = decryptor.TransformFinalBlock(data, saltLength + kIVLength, data.Length - saltLength - kIVLength);
                }

                ASNSequenceOrSet keySequence = (ASNSequenceOrSet)DER.decode(plain);
                BigInteger e = ((ASNInteger)keySequence.getComponentAt(0)).getValue();
                BigInteger d = ((ASNInteger)keySequence.getComponentAt(1)).getValue();
                BigInteger p = ((ASNInteger)keySequence.getComponentAt(2)).getValue();
                BigInteger q = ((ASNInteger)keySequence.getComponentAt(3)).getValue();
                SecPrivateKeyRSA key = new SecPrivateKeyRSA(e, d, p, q);
                // e * d = 1 mod (p - 1) holds for the real key only.
                if (key.getModulus().bitLength() != keyLengthBits || !BigInteger.mod(e.value * d.value, p.value - 1).IsOne)
                {
                    return null;
                }
                return key;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller just sees null.
                Log.write("SafeKey : decryptPrivateKey: " + ex.Message);
                return null;
            }
        }

        private static byte[] deriveKey(string password, byte[] salt, KeyDerivationType type)
        {
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            if (type == KeyDerivationType.PBKDF1)
            {
                // Both types use the same iteration-count constant; only the PBKDF2 call is given
                // a derived key length.
                return PwdBasedKeyDerivFunc.pbkdf1(new SecSHA256(), passwordBytes, salt, ElleBexIDApi.kPKDF2PasswordDerivationIterationCount);
            }
            return PwdBasedKeyDerivFunc.pbkdf2(new HMAC(new SecSHA256()), passwordBytes, salt,
                ElleBexIDApi.kPKDF2PasswordDerivationIterationCount, ElleBexIDApi.kPKDF2PasswordDerivationDerivedKeyLength);
        }
    }
}
