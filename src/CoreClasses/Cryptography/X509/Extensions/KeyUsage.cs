/*
 * Holds the seven key usage flags of a certificate and converts between them and a one-byte bit
 * string. One constructor decodes an existing extension value by masking its first byte. The other
 * builds a critical extension from seven booleans and encodes the value the same way, so both
 * paths share the bit layout from 0x80 down to 0x02. The getters and toString only read the flags.
 */
using System.Text;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.Cryptography.X509.Extensions
{
	/////
	// Key usage extension.
	public class KeyUsage : CertificateExtension {
		/// <summary>
		/// Flag order matches bit order: digital signature is 0x80, each following flag takes the
		/// next lower bit, and CRL sign is 0x02.
		/// </summary>
		private bool keyUsageDigitalSignature;
		private bool keyUsageNonRepudiation;
		private bool keyUsageKeyEncipherment;
		private bool keyUsageDataEncipherment;
		private bool keyUsageKeyAgreement;
		private bool keyUsageKeyCertSign;
		private bool keyUsageCRLSign;

		#region constructor

		public KeyUsage (ASNObjectIdentifier extensionID, bool critical, ASNObject value) {
			this.extensionID = extensionID;
			this.critical = critical;
			this.value = value;

			// Only the first byte of the bit string is read, so later bytes and the lowest bit
			// 0x01 are never inspected. Example: 0x86 sets digital signature (0x80), key cert sign
			// (0x04) and CRL sign (0x02).
			byte keyUsage1 = ((ASNBitString)value).getValue () [0];
			keyUsageDigitalSignature = ((keyUsage1 & 0x80) > 0);
			keyUsageNonRepudiation = ((keyUsage1 & 0x40) > 0);
			keyUsageKeyEncipherment = ((keyUsage1 & 0x20) > 0);
			keyUsageDataEncipherment = ((keyUsage1 & 0x10) > 0);
			keyUsageKeyAgreement = ((keyUsage1 & 0x08) > 0);
			keyUsageKeyCertSign = ((keyUsage1 & 0x04) > 0);
			keyUsageCRLSign = ((keyUsage1 & 0x02) > 0);
		}

		public KeyUsage (bool digitalSignature, bool nonRepudiation, bool keyEncipherment, bool dataEncipherment, bool keyAgreement, bool keyCertSign, bool crlSign) {
			extensionID = new ASNObjectIdentifier(ASNObjectIdentifier.CERT_EXT_KEY_USAGE);
			// An extension built from flags is always marked critical, since no parameter can
			// change it.
			critical = true;
			keyUsageDigitalSignature = digitalSignature;
			keyUsageNonRepudiation = nonRepudiation;
			keyUsageKeyEncipherment = keyEncipherment;
			keyUsageDataEncipherment = dataEncipherment;
			keyUsageKeyAgreement = keyAgreement;
			keyUsageKeyCertSign = keyCertSign;
			keyUsageCRLSign = crlSign;
			// Rebuilds the byte from the flags. Example: digital signature plus key encipherment
			// gives 0x80 | 0x20 = 0xA0.
			byte keyUsage1 = 0;
			if (keyUsageDigitalSignature) {
				keyUsage1 |= 0x80; // 1 << 7
			}
			if (keyUsageNonRepudiation) {
				keyUsage1 |= 0x40; // 1 << 6
			}
			if (keyUsageKeyEncipherment) {
				keyUsage1 |= 0x20; // 1 << 5
			}
			if (keyUsageDataEncipherment) {
				keyUsage1 |= 0x10; // 1 << 4
			}
			if (keyUsageKeyAgreement) {
				keyUsage1 |= 0x08; // 1 << 3
			}
			if (keyUsageKeyCertSign) {
				keyUsage1 |= 0x04 ; // 1 << 2
			}
			if (keyUsageCRLSign) {
				keyUsage1 |= 0x02; // 1 << 1
			}
			byte[] asnValue = new byte[1];
			asnValue [0] = keyUsage1;
			// The value is replaced with the encoded bit string, so for an extension built this
			// way the value and the flags agree.
			value = new ASNBitString ((byte) 1, asnValue);
		}
		#endregion
		#region getters

		public bool digitalSignatureAllowed () {
			return keyUsageDigitalSignature;
		}

		public bool nonRepudiationAllowed () {
			return keyUsageNonRepudiation;
		}

		public bool keyEnciphermentAllowed () {
			return keyUsageKeyEncipherment;
		}

		public bool dataEnciphermentAllowed () {
			return keyUsageDataEncipherment;
		}

		public bool keyAgreementAllowed () {
			return keyUsageKeyAgreement;
		}

		public bool keyCertSignAllowed () {
			return keyUsageKeyCertSign;
		}

		public bool cRLSignAllowed () {
			return keyUsageCRLSign;
		}
		#endregion

		#region methods
		public override string toString (string indent, bool indentFirstLine) {
			StringBuilder buffer = new StringBuilder ();
			string indent1 = indent + "    ";
			if (indentFirstLine) {
				buffer.Append(indent);
			}
			// Each set flag appends its label, a newline and indent1, so whenever any flag is set
			// the buffer ends with a dangling newline and indent.
			if (keyUsageDigitalSignature) {
				buffer.Append("Generation of digital signatures");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageNonRepudiation) {
				buffer.Append("Generation of non-repudiation signatures");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageKeyEncipherment) {
				buffer.Append("Encipherment of symmetric keys");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageDataEncipherment) {
				buffer.Append("Direct data encipherment");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageKeyAgreement) {
				buffer.Append("Key agreement for Diffie/Hellman keys");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageKeyCertSign) {
				buffer.Append("Generation of certificate signatures");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			if (keyUsageCRLSign) {
				buffer.Append("Generation of signatures for certificate revocation lists");
				buffer.Append('\n');
				buffer.Append(indent1);
			}
			string result;
			// Trims that trailing newline and indent1. Example with indent "" and only digital
			// signature: the buffer is 32 + 1 + 4 = 37 chars, and the substring keeps 37 - 4 - 1 =
			// 32, the bare label. With no flags the buffer holds at most indent, which is shorter
			// than indent1, so it is returned unchanged.
			if (buffer.Length > indent1.Length) { 
				result = buffer.ToString ().Substring (0, buffer.Length - indent1.Length - 1);
			} else { 
				result = buffer.ToString ();
			}
			return result;
		}
		#endregion
	}

}
