/*
 * Decodes a CRL distribution points extension: a sequence of distribution points, each a sequence
 * of context-tagged components that processDistPointComponent sorts into three stores. Names from
 * every point are pooled into one flat distribution point list and one CRL issuer list. The reason
 * flags are shared by all points, so a later reasons component overwrites an earlier one. getURIs
 * and toString read these stores after the constructor has filled them, and an unknown tag at
 * either level throws FormatException out of the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.Cryptography.X509.Extensions
{
	/////
	// CRL distribution points extenstion.
	public class CRLDistributionPoints : CertificateExtension {
		/// <summary>
		/// These are the outer context tags of a distribution point component; FULL_NAME and
		/// RELATIVE_NAME are the tags of the inner choice found under DISTRIBUTION_POINT.
		/// </summary>
		private const int DISTRIBUTION_POINT = 0;
		private const int REASONS = 1;
		private const int ISSUER = 2;
		private const int FULL_NAME = 0;
		private const int RELATIVE_NAME = 1;
		/// <summary>
		/// There is one reason flag per bit 0 to 6 of the reasons bit string, and all stay false
		/// unless a reasons component was read.
		/// </summary>
		private bool reasonUnused;
		private bool reasonKeyCompromise;
		private bool reasonCACompromise;
		private bool reasonAffiliationChanged;
		private bool reasonSuperseded;
		private bool reasonCessationOfOperation;
		private bool reasonCertificateHold;
		/* Each element of _distributionPoints may be a GeneralName if the tagged object was taggednumber 0,
		 * which indicates a fullName, or it is a ASNSeqenceOrSet if the tagged object was taggednumber 1, which indicates a RelativeDistinguishedName.
		 */
		private List<Object> _distributionPoints = new List<System.Object>();
		/// <summary>
		/// Issuer names from every point, kept in the order they were found.
		/// </summary>
		private List<GeneralName> _crlIssuers = new List<GeneralName>();

		public CRLDistributionPoints (ASNObjectIdentifier extensionID, bool critical, ASNObject value) {
			this.extensionID = extensionID;
			this.critical = critical;
			this.value = value;

			ASNSequenceOrSet distPoints = (ASNSequenceOrSet) value;
			// Each element of the outer sequence must itself be a sequence of tagged objects, or a
			// cast throws.
			for (int i = 0; i < distPoints.size (); i++) {
				ASNSequenceOrSet method = (ASNSequenceOrSet)distPoints.getComponentAt (i);
				for (int j = 0; j < method.size (); j++) {
					ASNTaggedObject distPointComp = (ASNTaggedObject) method.getComponentAt (j);
					processDistPointComponent (distPointComp);
				}
			}
		}

		private void processDistPointComponent (ASNTaggedObject distPointComp) {
			int tag = distPointComp.getOuterTag ();
			switch (tag) {
				case 0:
					// The distributionPoint component is explicitly tagged, so its content is the
					// inner tagged choice, whose own tag selects a full name or a relative name.
					ASNTaggedObject distPointName = (ASNTaggedObject) distPointComp.getExplicitUnderlyingObject ();
					int distPointNameTag = distPointName.getOuterTag ();
					switch (distPointNameTag) {
						case FULL_NAME:
							// A full name is a SEQUENCE (universal 16) of general names, and each
							// name becomes its own entry, so one point with two names adds two
							// entries.
							ASNSequenceOrSet fullName = (ASNSequenceOrSet) distPointName.getImplicitUnderlyingObject (16);
							for (int i = 0; i < fullName.size (); i++) {
								GeneralName generalName = new GeneralName ((ASNTaggedObject)fullName.getComponentAt (i));
								_distributionPoints.Add (generalName);
							}
							break;
						case RELATIVE_NAME:
							// A relative name is stored undecoded as the sequence itself; getURIs
							// skips it because it is not a GeneralName.
							ASNSequenceOrSet relativeName = (ASNSequenceOrSet) distPointName.getImplicitUnderlyingObject (16);
							_distributionPoints.Add (relativeName);
							break;
						default:
							throw new FormatException ("CRLDistPoints unknown distPoint tag: " + distPointNameTag);
					}
					break;
				case REASONS:
					// Reasons is implicit and is rebuilt as BIT STRING (universal 3). Bits 0 to 6
					// map in order onto the seven flags.
					ASNBitString reasons = (ASNBitString) distPointComp.getImplicitUnderlyingObject (3);
					reasonUnused = reasons.getBit (0);
					reasonKeyCompromise = reasons.getBit (1);
					reasonCACompromise = reasons.getBit (2);
					reasonAffiliationChanged = reasons.getBit (3);
					reasonSuperseded = reasons.getBit (4);
					reasonCessationOfOperation = reasons.getBit (5);
					reasonCertificateHold = reasons.getBit (6);
					break;
				case ISSUER:
					// cRLIssuer is an implicit SEQUENCE of general names, flattened into the
					// issuer list the same way as full names.
					ASNSequenceOrSet crlIssuer = (ASNSequenceOrSet) distPointComp.getImplicitUnderlyingObject (16);
					for (int i = 0; i < crlIssuer.size (); i++) {
						GeneralName crlIssuerName = new GeneralName ((ASNTaggedObject)crlIssuer.getComponentAt (i));
						_crlIssuers.Add (crlIssuerName);
					}
					break;
				default:
					throw new FormatException ("CRLDistPoints unknown tag: " + tag);
			}
		}

		#region getters
		/// <summary>
		/// Collects URIs from GeneralName entries only, in list order. Names of other forms return
		/// null from getURI and are dropped, and the result is an empty array when nothing matches.
		/// </summary>
		public string[] getURIs () {
			List<string> URIs = new List<string>();
			foreach (Object obj in _distributionPoints) {
				if (obj is GeneralName) {
					string uri = ((GeneralName)obj).getURI ();
					if (uri != null) {
						URIs.Add (uri);
					}
				}
			}
			return URIs.ToArray ();
		}

		public ASNObjectIdentifier getExtensionID () {
			// Builds the identifier from the fixed constant instead of returning the stored
			// extensionID.
			return new ASNObjectIdentifier (ASNObjectIdentifier.CERT_EXT_CRL_DISTRIBUTION_POINTS);
		}
		#endregion

		#region methods
		public override string toString (string indent, bool indentFirstLine) {
			string indent1 = indent + "    ";
			string indent2 = indent + "        ";
			StringBuilder buffer = new StringBuilder ();
			if (indentFirstLine) {
				buffer.Append(indent);
			}
			buffer.Append("{\n");
			if (0 < _distributionPoints.Count()) {
				buffer.Append(indent1+"distribution points = \n");
				buffer.Append(indent1 + "{\n");
				for (int i = 0; i < _distributionPoints.Count();i++) {
					// Entries of both kinds are printed through ASNObject's toString with the
					// deeper indent.
					buffer.Append(((ASNObject)_distributionPoints.ElementAt(i)).toString(indent2, true) + "\n");
				}
				buffer.Append (indent1 + "}\n");
			}
			// The reasons block is written only when at least one flag is set. Each set flag
			// writes its label, a newline and then indent2, ready for the next label.
			if (reasonUnused || reasonKeyCompromise || reasonCACompromise || reasonAffiliationChanged || reasonSuperseded || reasonCessationOfOperation || reasonCertificateHold) {
				buffer.Append(indent1 + "reasons = \n");
				buffer.Append (indent1 + "{\n");
				if (reasonUnused) {
					buffer.Append ("Unused\n"); buffer.Append (indent2);
				}
				if (reasonKeyCompromise) {
					buffer.Append ("Key compromise\n"); buffer.Append (indent2);
				}
				if (reasonCACompromise) {
					buffer.Append ("CA compromise\n"); buffer.Append (indent2);
				}
				if (reasonAffiliationChanged) {
					buffer.Append ("Affiliation changed\n"); buffer.Append (indent2);
				}
				if (reasonSuperseded) {
					buffer.Append ("Superseded\n"); buffer.Append (indent2);
				}
				if (reasonCessationOfOperation) {
					buffer.Append ("Cessation of operation\n"); buffer.Append (indent2);
				}
				if (reasonCertificateHold) {
					buffer.Append ("Certificate hold\n"); buffer.Append (indent2);
				}
				buffer.Append (indent1 + "}\n");
			}
			// Issuer names are printed one per line at the deeper indent, and the block is left
			// out when the list is empty.
			if (0 < _crlIssuers.Count) {
				buffer.Append(indent1 + "CRL issuers = \n");
				buffer.Append (indent1 + "{\n");
				for (int i = 0; i < _crlIssuers.Count;i++) {
					buffer.Append (_crlIssuers.ElementAt(i).toString(indent2, true) + "\n");
				}
				buffer.Append (indent1 + "}\n");
			}
			buffer.Append (indent + "}");
			return buffer.ToString ();
		}
		#endregion
	}
}
