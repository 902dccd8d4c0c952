/*
 * Decodes a subject alternative name extension into a list of GeneralName entries and pulls
 * convenience values out of them. The constructor runs every entry through GeneralName once. For
 * surname, given name, title and email, the last entry that supplies a value wins, while every DNS
 * name is kept in order. The getters return these cached values, and toString prints each entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.Cryptography.X509.Extensions
{
	/////
	// Subject alternative name extension.
	public class SubjectAltName: CertificateExtension {
		private List<GeneralName> generalNames = new List<GeneralName>();
		private string subjectSurname;
		private string subjectGivenName;
		private string subjectTitle;
		private string subjectEmailAddress;
		private string[] subjectDNSNames;

		public SubjectAltName (ASNObjectIdentifier extensionID, bool critical, ASNObject value) {
			this.extensionID = extensionID;
			this.critical = critical;
			this.value = value;
			List<string> genDNSNames = new List<string>();
			// The GeneralName constructor throws FormatException on an unknown tag or other-name
			// type, which aborts the whole extension.
			ASNSequenceOrSet generalNames = (ASNSequenceOrSet) value;
			for (int i = 0; i < generalNames.size(); i++) {
				GeneralName generalName = new GeneralName((ASNTaggedObject)generalNames.getComponentAt(i));
				this.generalNames.Add (generalName);
				// A null result means this entry lacks the value, so an earlier entry's value is
				// kept.
				string person = generalName.getSurname ();
				if (person != null) {
					subjectSurname = person;
				}
				string givenName = generalName.getGivenName ();
				if (givenName != null) {
					subjectGivenName = givenName;
				}
				string title = generalName.getTitle ();
				if (title != null) {
					subjectTitle = title;
				}
				string email = generalName.getEmailAddress ();
				if (email != null) {
					subjectEmailAddress = email;
				}
				string dnsName = generalName.getDNSName ();
				if (dnsName != null) {
					genDNSNames.Add (dnsName);
				}
			}
			// After construction this is always an array, empty when no entry had a DNS name.
			subjectDNSNames = genDNSNames.ToArray ();
		}

		#region getters

		public string getSubjectSurname () {
			return subjectSurname;
		}

		public string getSubjectGivenName () {
			return subjectGivenName;
		}

		public string getSubjectTitle () {
			return subjectTitle;
		}

		public string getSubjectEmailAddress () {
			return subjectEmailAddress;
		}

		public string[] getSubjectDNSNames () {
			// Returns the stored array itself, so a caller's changes to it are seen by later
			// callers.
			return subjectDNSNames;
		}
		#endregion
		#region methods
		public override string toString (string indent, bool indentFirstLine) {
			StringBuilder buffer = new StringBuilder ();
			string indent1 = indent + "    ";
			if (indentFirstLine) {
				buffer.Append (indent);
			}
			buffer.Append("{\n");
			for (int i = 0; i < generalNames.Count(); i++) {
				// Each entry is printed on its own line, one indent step deeper than the braces.
				buffer.Append(generalNames.ElementAt(i).toString(indent1, true) + "\n");
			}
			buffer.Append (indent + "}");
			return buffer.ToString ();
		}
		#endregion
	}
}
