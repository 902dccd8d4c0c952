/*
 * Parses an authority key identifier extension value, a sequence of context-tagged fields, into
 * three optional parts: a key identifier, an issuer name and a serial number. The constructor does
 * all the decoding once. The getters and toString only read the three fields it fills, and any
 * field whose tag did not appear stays null.
 */
using System.Text;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.X509;
using GalroTo.Utilities.Mathematics;

namespace BrariTro.CoreClasses.Cryptography.X509.Extensions
{
	/////
	// Authority key identifier extensions.
	public class AuthKeyID : CertificateExtension {
		/// <summary>
		/// The decoded sequence, the same object that is stored in the inherited value field.
		/// </summary>
		private ASNSequenceOrSet authorityKeyIdentifier;
		private ASNOctetString keyId;
		private Name authCertIssuer;
		private ASNInteger authorityCertSerialNumber;

		public AuthKeyID (ASNObjectIdentifier extensionID, bool critical, ASNObject value) {
			this.extensionID = extensionID;
			this.critical = critical;
			this.value = value;
			authorityKeyIdentifier = (ASNSequenceOrSet) value;
			// Components are visited in order, and a repeated tag overwrites the earlier field.
			// Each component must be a tagged object, or the cast throws InvalidCastException.
			int size = authorityKeyIdentifier.size ();
			for (int i = 0; i < size; i++) {
				ASNTaggedObject taggedObject = (ASNTaggedObject) authorityKeyIdentifier.getComponentAt (i);
				int tag = taggedObject.getOuterTag ();
				switch (tag) {
					case 0: //if authority key identifier
						// Tag 0 is implicit, so the content is rebuilt with universal tag 4 (OCTET
						// STRING).
						keyId = (ASNOctetString) taggedObject.getImplicitUnderlyingObject (4);
						break;
					case 1: {	// if authority cert issuer
						// Tag 1 wraps a SEQUENCE (universal 16) of general names. Only the first
						// name is examined, and it becomes a Name only when its own tag is 4, so
						// any other name form leaves authCertIssuer null.
						ASNSequenceOrSet general = (ASNSequenceOrSet) taggedObject.getImplicitUnderlyingObject (16);
						if (general != null && general.size () > 0) {
							ASNTaggedObject generalNames = (ASNTaggedObject) general.getComponentAt (0);
							int generalTag = generalNames.getOuterTag ();
							if (generalTag == 4) {
								try {
									// If the inner object implicit... will succeed, the object was implicit.
									authCertIssuer = new Name ((ASNSequenceOrSet) generalNames.getImplicitUnderlyingObject (16));
								} catch (System.InvalidCastException) {
									// Similarly, if the inner object explicit... will succeed, the object was explicit.
									authCertIssuer = new Name ((ASNSequenceOrSet) generalNames.getExplicitUnderlyingObject ());
								}
							}
						} else {
							Log.write ("AuthorityCertIssuer has no components");
						}
						break;
					}
					case 2: //if authority cert serial number
						// Tag 2 is implicit and is rebuilt as INTEGER (universal 2).
						authorityCertSerialNumber = (ASNInteger) taggedObject.getImplicitUnderlyingObject (2);
						break;
					default:
						// Unknown tags are logged and skipped rather than thrown, so decoding goes
						// on with the next component.
						Log.write ("auth key ID tag " + tag + " not known");
						break;
				}
			}
		}

		#region getters
		public byte[] getKeyId () {
			// Returns the octet string's value bytes, or null when no tag 0 component was present.
			return keyId != null? keyId.getValueDer () : null;
		}

		public Name getAuthCertIssuer () {
			return authCertIssuer;
		}

		public BigInteger getAuthorityCertSerialNumber () {
			return (authorityCertSerialNumber == null) ? null : authorityCertSerialNumber.getValue ();
		}
		#endregion

		#region methods
		public override string toString (string indent, bool indentFirstLine) {
			string indent1 = indent + "    ";
			// The wider indent is passed with indentFirstLine false, so only continuation lines of
			// the key identifier dump get it, because its first line follows the label.
			string indent2 = indent + "                    ";
			StringBuilder buffer = new StringBuilder ();
			if (indentFirstLine) {
				buffer.Append (indent);
			}
			buffer.Append("{\n");
			if (keyId != null) {
				buffer.Append(indent1+"keyIdentifier = "+keyId.toString(indent2, false) + "\n");
			}
			if (authCertIssuer != null) {
				buffer.Append(indent1 + "authorityCertIssuer =\n");
				buffer.Append(authCertIssuer.toString(indent1, true) + "\n");
			}
			if (authorityCertSerialNumber != null) {
				buffer.Append(indent1 + "authorityCertSerialNumber = "+authorityCertSerialNumber.toString() + "\n");
			}
			buffer.Append (indent + "}");
			return buffer.ToString ();

		}
		#endregion
	}
}
