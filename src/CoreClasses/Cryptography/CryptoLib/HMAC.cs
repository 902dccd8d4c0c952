/*
 * Provides HMAC over a pluggable hash with 64-byte blocks, PBKDF1 and PBKDF2 key derivation built
 * on that HMAC, RSA key pair generation from random probable primes, and RSA public key holders,
 * one of which round-trips a DER SEQUENCE of modulus and exponent. PBKDF2 calls HMAC once per
 * iteration for each output block. HMAC resets and drives the single HashAlgorithm it wraps, so
 * that object's state is shared across every call. RSAKeyGenerator picks its exponent once at
 * construction and reuses it for each pair it generates, wrapping the results in SecPublicKeyRSA,
 * SecPrivateKeyRSA and KeyPair.
 */
using System;
using System.Runtime.CompilerServices;
using GalroTo.CryptoLib;
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.Cryptography.CryptoLib {

	public class HMAC {
		/// <summary>
		/// Shared by every call, so getDigest is synchronized to keep one call's Init/update/digest
		/// sequence from interleaving with another's.
		/// </summary>
		private HashAlgorithm hashAlg;

		public HMAC(HashAlgorithm hashAlg) {
			this.hashAlg = hashAlg;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public byte[] getDigest(byte[] text, byte[] key) {
			byte[] ipad = new byte[64];
			byte[] opad = new byte[64];
			// Keys longer than the 64-byte block are replaced by their hash. Shorter keys are
			// copied as is, and the zero-initialised pad arrays supply the trailing zero bytes.
			if (key.Length > 64) {
				hashAlg.Init();
				hashAlg.update(key);
				key = hashAlg.digest();
			}
			Array.Copy(key, 0, ipad, 0, key.Length);
			Array.Copy(key, 0, opad, 0, key.Length);
			// All 64 bytes are XORed, including the zero fill, so a 16-byte key leaves 48 trailing
			// bytes of 0x36 in ipad and 0x5c in opad.
			for (int i = 0; i < 64; i++) {
				ipad[i] ^= 0x36;
				opad[i] ^= 0x5c;
			}

			// Computes hash(opad || hash(ipad || text)). Each Init clears the state left by the
			// previous pass.
			hashAlg.Init();
			hashAlg.update(ipad);
			hashAlg.update(text);
			byte[] intermediate = hashAlg.digest();

			hashAlg.Init();
			hashAlg.update(opad);
			hashAlg.update(intermediate);

			return hashAlg.digest();
		}

		public int getDigestLen() {
			// The length is found by finalising the wrapped hash, not read from a stored constant.
			return hashAlg.digest().Length;
		}
	}

	public class KeyPair {
		private SecPrivateKeyRSA privateKey;
		private SecPublicKeyRSA publicKey;

		public KeyPair(SecPublicKeyRSA publickey, SecPrivateKeyRSA privatekey) {
			publicKey = publickey;
			privateKey = privatekey;
		}

		public SecPrivateKeyRSA getPrivate() {
			return privateKey;
		}
		public SecPublicKeyRSA getPublic() {
			return publicKey;
		}
	}

	public class PwdBasedKeyDerivFunc {
		public static byte[] pbkdf1(HashAlgorithm hashAlg,
				byte[] password,
				byte[] salt,
				int iterationCount) {
			hashAlg.Init();
			hashAlg.update(password);
			hashAlg.update(salt);
			byte[] digest = hashAlg.digest();
			// The loop starts at 1 because the first hash of password||salt counts as one
			// iteration, so an iterationCount of 1 or less returns that first digest.
			for (int i = 1; i < iterationCount; i++) {
				hashAlg.Init();
				hashAlg.update(digest);
				digest = hashAlg.digest();
			}
			return digest;
		}

		public static byte[] pbkdf2(HMAC hmac,
				byte[] pwd,
				byte[] salt,
				int iterationCount,
				int dkLen) {
			// Output is filled in hLen-sized blocks numbered from 1. For example, dkLen 50 with
			// hLen 20 runs blocks 1, 2 and 3, copying 20, 20 and 10 bytes.
			int hLen = hmac.getDigestLen();

			byte[] dk = new byte[dkLen];
			int remainingBytes = dkLen;
			int currPos = 0;
			int blockRun = 1;
			while (remainingBytes > 0) {
				byte[] f = funcFForPbkdf2(hmac, pwd, salt, iterationCount,
						blockRun);
				// Only the final block is truncated.
				int copyLen = Math.Min(remainingBytes, hLen);
				Array.Copy(f, 0, dk, currPos, copyLen);
				remainingBytes -= copyLen;
				currPos += copyLen;
				blockRun++;
			}
			return dk;
		}

		private static byte[] funcFForPbkdf2(HMAC hmac, byte[] pwd, byte[] salt,
				int iterationCount, int blockIndex) {
			byte[] outBytes = null;
			byte[] intBytes = ArrayUtil.integerToByteArray(blockIndex);
			// The first HMAC input is the salt followed by four bytes taken from the block index.
			byte[] saltI = new byte[salt.Length+4];
			Array.Copy(salt, 0, saltI, 0, salt.Length);
			Array.Copy(intBytes, 0, saltI, salt.Length, 4);
			for (int i = 0; i < iterationCount; i++) {
				// The password is the HMAC key. Each round hashes the previous round's output and
				// XORs it into the running result, so an iterationCount of 0 leaves outBytes null.
				saltI = hmac.getDigest(saltI, pwd);
				outBytes = outBytes == null
						? saltI
						: ArrayUtil.xor(outBytes, saltI);
			}
			return outBytes;
		}
	}

	public sealed class RSAKeyGenerator {
		private static int CONFIDENCE = 80;
		private static BigInteger F4 = BigInteger.valueOf(65537);

		private int bitLength;
		private BigInteger e;
		private SRandom secRandom;

		public RSAKeyGenerator(int bitLen) {
			// Moduli shorter than 1024 bits are rejected.
			if (bitLen < 1024) {
			    throw new Exception(
					"RSA key generator bit length to small:" + bitLen);
			}
			bitLength = bitLen;
			secRandom = new SRandom();
			int halfBitLength = bitLen / 2;
			// The public exponent is a probable prime of half the modulus size, chosen once, so
			// every pair from this generator shares it.
			e = new BigInteger(halfBitLength, CONFIDENCE, secRandom);
    }

    public KeyPair generateKeyPair() {
		// Ticks are 100 ns units, so dividing by 10000 gives milliseconds for the timing log.
		long startTS = (DateTime.Now.Ticks/10000L);

		BigInteger p, q, n, phi, d;

        // The two prime sizes add up to bitLength. For example, 2049 splits into 1024 and 1025.
        int bitLen1 = bitLength/2;
        int bitLen2 = bitLength-bitLen1;
        // use constructor that takes bit length,
        // confidence probability, and random source
			long divisorCount = 0;
			Log.write("Start searching primes to generate keypair");
			while (true) {
				Log.write("Start generating primes.... " + divisorCount);
				p = new BigInteger(bitLen1, CONFIDENCE, secRandom);
				q = new BigInteger(bitLen2, CONFIDENCE, secRandom);
				n = p.multiply(q);
				Log.write("Multiplied assumed primes.... " + divisorCount);

				// Retries until the primes differ and their product has exactly bitLength bits,
				// since two primes can multiply to one bit fewer than the sum of their lengths.
				if (p.compareTo(q) != 0 && (n.bitLength() == bitLength))
					break;
				divisorCount++;
			}
			Log.write("Found a prime to generate keypairs");
			// n = p * q
			phi = (p.subtract(new BigInteger("1")))
					.multiply(q.subtract(new BigInteger("1")));
			// phy (n) = (p - 1) * (q - 1)
			d = e.modInverse(phi);
			// ed = 1 mod phy(n)

			long endTS = (DateTime.Now.Ticks/10000L);
			Log.write("Generated keypair in " + (endTS-startTS) + "ms.");

			return makeKeyPair(n, e, d, p, q);
   }

    private KeyPair makeKeyPair(BigInteger n, BigInteger exp,
            BigInteger d, BigInteger p, BigInteger q) {

        SecPublicKeyRSA publlickey = new SecPublicKeyRSA(n, exp);
        // The private key receives the factors p and q together with e and d. The modulus n is not
        // passed to it.
        SecPrivateKeyRSA privatekey = new SecPrivateKeyRSA(exp, d, p, q);
        return new KeyPair(publlickey, privatekey);
    }
}

	public class RSAPublicKey : BrariTro.CoreClasses.ASN._1.ASNObject,
			BrariTro.CoreClasses.ASN._1.ASNConstructedType {
		private ASNSequenceOrSet publicKey;
		private BigInteger modulus;
		private BigInteger exponent;

		public RSAPublicKey(BigInteger mod, BigInteger exp) {
			modulus = mod;
			exponent = exp;
			// The DER SEQUENCE is built once here and returned by the encoding overrides below.
			publicKey = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
			publicKey.addComponent(new ASNInteger(modulus));
			publicKey.addComponent(new ASNInteger(exponent));
		}

        public RSAPublicKey(System.IO.Stream keyStream)
        {
			// Reads one DER object from the stream and requires a SEQUENCE whose first two
			// components are the modulus and exponent INTEGERs. Components of other types fail at
			// the casts.
			ASNObject derEncoding = DER.decode(keyStream);
			if (!(derEncoding is ASNSequenceOrSet)) {
				throw new System.FormatException(
						"Invalid publicKey class: "
						+ derEncoding.GetType().Name);
			}

			publicKey = (ASNSequenceOrSet) derEncoding;
			modulus = ((ASNInteger) publicKey.getComponentAt(0)).getValue();
			exponent = ((ASNInteger) publicKey.getComponentAt(1)).getValue();
		}

		public override void getEncoded(System.IO.Stream derStream) {
			publicKey.getEncoded(derStream);
		}

		public override long getDerLength() {
			return publicKey.getDerLength();
		}

		public override long getValueDerLength() {
			return publicKey.getValueDerLength();
		}

		public override string toString(string indent, bool indentFirstLine) {
			return publicKey.toString(indent, indentFirstLine);
		}

		public BigInteger getModulus() {
			return modulus;
		}

		public BigInteger getExponent() {
			return exponent;
		}
	}

	/**
	 * Generic RSA public key
	 * An RSA public key consits of a modulus n and a public exponent
	 * @version $Revision: 1.3 $ $Date: 2003/11/30 09:49:36 $
	 */
	public class SecPublicKeyRSA {
		// A BigInteger
		private BigInteger n;
		// A BigInteger
		private BigInteger e;

		/**
		 * @param n A BigInteger
		 * @param e A BigInteger
		 */
		public SecPublicKeyRSA(BigInteger n, BigInteger e) {
			// Both parts are required. A null for either throws before any field is set.
			if (n == null)
				throw new NullReferenceException("n == null");
			if (e == null)
				throw new NullReferenceException("e == null");
			this.n = n;
			this.e = e;
		}
		public BigInteger getModulus() {
			return n;
		}
		public BigInteger getExponent() {
			return e;
		}
	}
}
