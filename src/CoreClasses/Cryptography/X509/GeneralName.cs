/*
 * Decodes one context-tagged GeneralName and keeps the original tagged object, which it hands back
 * for every DER length and encoding call, so re-encoding gives the parsed bytes. The constructor
 * chooses a field by the outer tag, and for tag 0 the other name's object identifier selects which
 * field receives the value. Most instances therefore hold one populated field. The directory-name
 * other name is the exception: it also fills surname, given name and title from its Name. The
 * getters and toString read whichever fields were set and treat the rest as absent.
 */
using System;
using System.IO;
using System.Text;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.X509;

namespace BrariTro.CoreClasses.Cryptography.X509
{
	/////
	// General name class for subject alternative name.
	// Represents one 'GeneralName'.
	public class GeneralName : ASNObject, ASNConstructedType {

		/// <summary>
		/// The wrapped tagged object, to which all DER methods delegate.
		/// </summary>
		private ASNTaggedObject generalName;
		private ASNIA5OrVisibleOrNumericString rfc822Name;
		private ASNIA5OrVisibleOrNumericString dnsName;
		private Name dirName;
		private ASNIA5OrVisibleOrNumericString uri;
		private String surname;
		private String givenName;
		private String title;
		private ASNObject principalName;
		private ASNSequenceOrSet permanentIdentifier;
		private ASNObject swissZefixID;
		private String czechIkMpsv;
		private String description;

		#region constructor
		public GeneralName (ASNTaggedObject generalName) {
			this.generalName = generalName;
			int tag = generalName.getOuterTag ();
			switch (tag) {
				case 0: {	// SubjectAltName otherName
					// otherName is an implicit SEQUENCE: component 0 is the type OID and component
					// 1 is the value.
					ASNSequenceOrSet otherName = (ASNSequenceOrSet) generalName.getImplicitUnderlyingObject (16);
					ASNObjectIdentifier OID = (ASNObjectIdentifier) otherName.getComponentAt (0);
					//if X509-Name
					if (OID.isEqual (ASNObjectIdentifier.TELESEC_OTHER_NAME)) {
						ASNTaggedObject explicitTagObj = (ASNTaggedObject) otherName.getComponentAt (1);
						// This other-name form carries a directory name behind an explicit tag.
						// Its surname, given name and title are copied out so the getters need not
						// consult dirName.
						dirName = new Name ((ASNSequenceOrSet) explicitTagObj.getExplicitUnderlyingObject ());
						surname = dirName.getSurname ();
						givenName = dirName.getGivenName ();
						title = dirName.getTitle ();
					} //if MS principal name
					else if (OID.isEqual (ASNObjectIdentifier.MS_PRINCIPAL_NAME)) {
						ASNTaggedObject explicitTagObj = (ASNTaggedObject) otherName.getComponentAt (1);
						principalName = explicitTagObj.getExplicitUnderlyingObject ();
					} //if permanent identifier
					else if (OID.isEqual (ASNObjectIdentifier.PERMANENT_IDENTIFIER)) {
						// The permanent identifier is accepted either as a bare sequence or behind
						// an explicit tag, and any other type fails the cast.
						ASNObject permIdObject = otherName.getComponentAt (1);
						if (permIdObject is ASNSequenceOrSet) {
							permanentIdentifier = (ASNSequenceOrSet) permIdObject;
						} else {
							ASNTaggedObject explicitTagObject = (ASNTaggedObject) permIdObject;
							permanentIdentifier = (ASNSequenceOrSet) explicitTagObject.getExplicitUnderlyingObject ();
						}
					} //if Swiss Zefix ID
					else if (OID.isEqual (ASNObjectIdentifier.CH_ZEFIX_ID)) {
						ASNTaggedObject explicitTagObject = (ASNTaggedObject) otherName.getComponentAt (1);
						swissZefixID = explicitTagObject.getExplicitUnderlyingObject ();
					} //if Czech ministry of labour and social affairs ID
					else if (OID.isEqual (ASNObjectIdentifier.CZECH_IK_MPSV)) {
						ASNTaggedObject explicitTagObject = (ASNTaggedObject) otherName.getComponentAt (1);
						// Stored as the underlying object's text rather than as the object itself.
						czechIkMpsv = explicitTagObject.getExplicitUnderlyingObject ().toString ();
					}
					else if (OID.isEqual (ASNObjectIdentifier.DESCRIPTION)) {
						ASNTaggedObject explicitTagObject = (ASNTaggedObject) otherName.getComponentAt (1);
						description = explicitTagObject.getExplicitUnderlyingObject ().toString ();
					}
					else {
						// Any other OID is rejected, which also aborts any SubjectAltName or
						// CRLDistributionPoints being built from this name.
						throw new FormatException ("Found unknown type " + OID.toString () + " in subject other name");
					}
				break;}
				case 1:
					// Tags 1, 2 and 6 are implicit and are rebuilt as IA5String (universal 22),
					// while tag 4 is explicit and holds a Name. Any tag other than 0, 1, 2, 4 and
					// 6 throws.
					rfc822Name = (ASNIA5OrVisibleOrNumericString) generalName.getImplicitUnderlyingObject (22);
					break;
				case 2:
					dnsName = (ASNIA5OrVisibleOrNumericString) generalName.getImplicitUnderlyingObject (22);
					break;
				case 4:
					dirName = new Name ((ASNSequenceOrSet) generalName.getExplicitUnderlyingObject ());
					break;
				case 6:
					uri = (ASNIA5OrVisibleOrNumericString) generalName.getImplicitUnderlyingObject (22);
					break;
				default:
					throw new FormatException ("General name tag " + tag + " not known");
			}
		}
		#endregion
		#region getters

		public String getSurname () {
			return (surname == null) ? null : surname.ToString ();
		}

		public String getGivenName () {
			return (givenName == null) ? null : givenName.ToString ();
		}

		public String getTitle () {
			return (title == null) ? null : title.ToString ();
		}

		public String getEmailAddress () {
			return (rfc822Name == null) ? null : rfc822Name.toString ();
		}

		public String getDNSName () {
			return (dnsName == null) ? null : dnsName.toString ();
		}

		/// <summary>
		/// Set by tag 4 and by the directory-name other name.
		/// </summary>
		public Name getDirectoryName () {
			return dirName;
		}

		public String getURI () {
			return (uri == null) ? null : uri.toString ();
		}
		#endregion
		#region methods

		public override long getDerLength () {
			return generalName.getDerLength ();
		}

		public override long getValueDerLength () {
			return generalName.getValueDerLength ();
		}

		public byte[] getValueDer () {
			return generalName.getValueDer ();
		}

		public override void getEncoded (Stream derStream) {
			generalName.getEncoded (derStream);
		}

		/// <summary>
		/// Writes each present field as a label, the value and a trailing space, so the result ends
		/// in a space whenever any field is set and is just the optional indent otherwise.
		/// </summary>
		public override String toString (String indent, bool indentFirstLine) {
			StringBuilder buffer = new StringBuilder ();
			if (indentFirstLine) {
				buffer.Append (indent);
			}
			if (rfc822Name != null) {
				buffer.Append ("Email = ");
				buffer.Append (rfc822Name.toString () + " ");
			}
			if (dnsName != null) {
				buffer.Append ("DNS = ");
				buffer.Append (dnsName.toString () + " ");
			}
			if (dirName != null) {
				buffer.Append ("Directory name = ");
				// The Name is printed with indentFirstLine false because it follows its label on
				// the same line.
				buffer.Append (dirName.toString (indent, false) + " ");
			}
			if (uri != null) {
				buffer.Append ("URI = ");
				buffer.Append (uri.toString () + " ");
			}
			if (givenName != null) {
				buffer.Append ("Given name = " + givenName + " ");
			}
			if (surname != null) {
				buffer.Append ("Surname = " + surname + " ");
			}
			if (title != null) {
				buffer.Append ("Title = " + title + " ");
			}
			if (description != null) {
				buffer.Append ("Description = " + description + " ");
			}
			if (principalName != null) {
				// principalName and swissZefixID are ASNObject values joined by string
				// concatenation, which uses the object's ToString rather than its toString.
				buffer.Append ("MS principal name = " + principalName + " ");
			}
			if (permanentIdentifier != null) {
				buffer.Append ("Permanent ID = " + permanentIdentifier.toString (indent, false) + " ");
			}
			if (swissZefixID != null) {
				buffer.Append ("Swiss ZEFIX ID = " + swissZefixID + " ");
			}
			if (czechIkMpsv != null) {
				buffer.Append ("Czech IK MPSV (Ministry of labour and social affairs) = " + czechIkMpsv + " ");
			}
			return buffer.ToString ();
		}
		#endregion
	}
}
