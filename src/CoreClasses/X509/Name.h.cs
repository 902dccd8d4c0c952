using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using BrariTro.CoreClasses.ASN._1;


namespace BrariTro.CoreClasses.X509{
	public class Name : ASNObject, System.IComparable, ASNConstructedType{
		private string ldapString;
		private List<ASNSequenceOrSet> rdns;
		private ASNObject commonName;
		private List<ASNObject> organizationalUnitNames=new List<ASNObject>();
		private ASNObject countryName;
		private ASNObject localityName;
		private ASNObject stateOrProvinceName;
		private ASNObject streetAddress;
		private ASNObject organizationName;
		private ASNObject postalCode;
		private ASNObject emailAddress;
		private ASNObject givenName;
		private ASNObject surname;
		private ASNObject pseudonym;
		private ASNObject title;
		private ASNObject serialnumber;
		private ASNObject telesecNameDistinguisher;

		public Name(ASNSequenceOrSet name){
			parse(name);
		}

		public Name() {
			rdns = new List<ASNSequenceOrSet>();
		}

		/// <summary>
		/// The encoded name lists RDNs in order, and the LDAP string lists them last-first. Walking
		/// backwards and inserting at index 0 keeps rdns in encoded order while the string is built
		/// in reverse. Example: encoded C=DE, O=X, CN=Foo gives "CN=Foo,O=X,C=DE". Attributes that
		/// share one RDN are joined with '+'.
		/// </summary>
		private void parse(ASNSequenceOrSet name){
			rdns=new List<ASNSequenceOrSet>(name.size());
			StringBuilder stringBuilder=new StringBuilder();
			for (int rdnNo = name.size() - 1; rdnNo >= 0; rdnNo--) {
				ASNSequenceOrSet rdn=(ASNSequenceOrSet)name.getComponentAt(rdnNo);
				rdns.Insert(0, rdn);
				for (int attrNo = 0; attrNo < rdn.size(); attrNo++) {
					if(attrNo>0){
						stringBuilder.Append('+');
					}
					ASNSequenceOrSet att=(ASNSequenceOrSet)rdn.getComponentAt(attrNo);
					ASNObjectIdentifier oidObject=(ASNObjectIdentifier)att.getComponentAt(0);
					ASNObject valueObject = att.getComponentAt(1);
					// Only CN, C, L, ST, STREET, O and OU get a short label. Every other type,
					// including the ones stored in fields below, keeps its dotted OID in the LDAP
					// string.
					string oid=oidObject.toOIDString();
					if(oidObject.isEqual(ASNObjectIdentifier.COMMON_NAME)){
						this.commonName=valueObject;
						oid="CN";
					}else if(oidObject.isEqual(ASNObjectIdentifier.COUNTRY_NAME)){
						this.countryName=valueObject;
						oid="C";
					}else if(oidObject.isEqual(ASNObjectIdentifier.LOCALITY_NAME)){
						this.localityName=valueObject;
						oid="L";
					}else if(oidObject.isEqual(ASNObjectIdentifier.STATE_OR_PROVINCE_NAME)){
						this.stateOrProvinceName=valueObject;
						oid="ST";
					}else if(oidObject.isEqual(ASNObjectIdentifier.STREET_ADDRESS)){
						this.streetAddress=valueObject;
						oid="STREET";
					}else if(oidObject.isEqual(ASNObjectIdentifier.ORGANIZATION_NAME)){
						this.organizationName=valueObject;
						oid="O";
					}else if(oidObject.isEqual(ASNObjectIdentifier.ORGANIZATIONAL_UNIT_NAME)){
						this.organizationalUnitNames.Add(valueObject);
						oid="OU";
					}else if(oidObject.isEqual(ASNObjectIdentifier.POSTAL_CODE)){
						this.postalCode=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.EMAIL_ADDRESS)){
						this.emailAddress=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.SURNAME)){
						this.surname=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.GIVEN_NAME)){
						this.givenName=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.PSEUDONYM)){
						this.pseudonym=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.TITLE)){
						this.title=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.TELESEC_NAME_DISTINGUISHER)){
						this.telesecNameDistinguisher=valueObject;
					}else if(oidObject.isEqual(ASNObjectIdentifier.SERIALNUMBER)){
						this.serialnumber=valueObject;
					}
					stringBuilder.Append(oid);
					stringBuilder.Append('=');
					string value=valueObject.toString();
					stringBuilder.Append(escapeCharacters(value));
				}
				if(rdnNo!=0){
					stringBuilder.Append(',');
				}
			}
			// ldapString is set only here. The setters do not refresh it, and the parameterless
			// constructor leaves it null.
			this.ldapString=stringBuilder.ToString();
		}

		/// <summary>
		/// Characters in the first group get a backslash in front. '#' is escaped only at the
		/// start, and a space only at the start or end. Characters in the second group become a
		/// backslash and two hex digits. Example: '=' (0x3D) becomes "\3D", and '\n' (0x0A) is
		/// padded to "\0A".
		/// </summary>
		private string escapeCharacters(string original){
			StringBuilder stringBuilder=new StringBuilder();
			int len = original.Length;
			for (int i = 0; i < len; i++) {
				char ch = original.ElementAt(i);
				if(ch==',' || ch=='+' || ch=='"' || ch=='\\' || ch=='<' || ch=='>' || ch==';'
					|| (ch=='#' && i==0) || (ch==' ' && (i==0 || i==len-1))){
					stringBuilder.Append('\\');
					stringBuilder.Append(ch);
				}else if(ch=='\n' || ch=='&' || ch=='(' || ch==')' || ch=='~'
					|| ch=='*' || ch=='=' || ch=='/'){
					stringBuilder.Append('\\');
					string hex=((int)ch).ToString("X");
					if(hex.Length<2){
						hex="0"+hex;
					}
					stringBuilder.Append(hex);
				}else{
					stringBuilder.Append(ch);
				}
			}
			return stringBuilder.ToString();
		}

		private ASNSequenceOrSet createRDN(byte[] oidValueDer, ASNObject text){
			ASNSequenceOrSet set=new ASNSequenceOrSet(ASNSequenceOrSet.SET);
			ASNSequenceOrSet seq=new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
			set.addComponent(seq);
			seq.addComponent(new ASNObjectIdentifier(oidValueDer));
			seq.addComponent(text);
			return set;
		}

		/// <summary>
		/// Returns every attribute of the given type across all RDNs, so a name holding several
		/// values of one type, such as OUs, can match any of them.
		/// </summary>
		private List<ASNSequenceOrSet> findRDNVector(List<ASNSequenceOrSet> rdnVector, byte[] oidValueDer){
			List<ASNSequenceOrSet> result=new List<ASNSequenceOrSet>();
			for (int j = 0; j < rdnVector.Count; j++) {
				ASNSequenceOrSet rdn = rdnVector.ElementAt(j);
				for (int k = 0; k < rdn.size(); k++) {
					ASNSequenceOrSet set=(ASNSequenceOrSet)rdn.getComponentAt(k);
					if(((ASNObjectIdentifier)set.getComponentAt(0)).isEqual(oidValueDer)){
						result.Add(set);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first attribute of the given type, or null when no RDN holds it.
		/// </summary>
		private ASNSequenceOrSet findRDN(List<ASNSequenceOrSet> relDistNames, byte[] oidValueDer){
			for (int i = 0; i < relDistNames.Count; i++) {
				ASNSequenceOrSet relDistName = relDistNames.ElementAt(i);
				for (int j = 0; j < relDistName.size(); j++) {
					ASNSequenceOrSet attTypeAndValue=(ASNSequenceOrSet)relDistName.getComponentAt(j);
					if(((ASNObjectIdentifier)attTypeAndValue.getComponentAt(0)).isEqual(oidValueDer)){
						return attTypeAndValue;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only the first attribute of the given type is changed, in place. If there is none, a new
		/// single-attribute RDN is appended at the end of the encoded sequence.
		/// </summary>
		private void replaceRDN(List<ASNSequenceOrSet> relDistNames, byte[] oidValueDer, ASNObject newText){
			ASNSequenceOrSet att=findRDN(relDistNames, oidValueDer);
			if(att!=null){
				att.replaceComponentAt(newText, 1);
			}else{
				ASNSequenceOrSet rdn = createRDN(oidValueDer, newText);
				relDistNames.Add(rdn);
			}
		}

		/// <summary>
		/// Builds a new SEQUENCE from rdns on every call. The encoding and length methods therefore
		/// always reflect the latest setter changes.
		/// </summary>
		private ASNSequenceOrSet getName(){
			ASNSequenceOrSet seq=new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
			for (int i = 0; i < rdns.Count; i++) {
				seq.addComponent(rdns.ElementAt(i));
			}
			return seq;
		}

		/**
		 * The X.520 Common Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the common name (can be null)
		 */
		public string getCommonName() {
			// Returns null when the name has no common name attribute.
			if(commonName==null){
				return null;
			}else{
				return commonName.toString();
			}
		}

		/**
		 * The X.520 Common Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param commonName the new common name
		 */
		public void setCommonName(string commonName) {
			// The value is always stored as a UTF8String, whatever string type the parsed
			// attribute had.
			this.commonName=new ASNUTF8String(commonName);
			replaceRDN(rdns, ASNObjectIdentifier.COMMON_NAME, this.commonName);
		}

		/**
		 * The X.520 Country Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the country name
		 */
		public string getCountryName() {
			if(countryName==null){
				return null;
			}else{
				return countryName.toString();
			}
		}

		/**
		 * The X.520 Country Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param countryName the new country name
		 */
		public void setCountryName(string countryName) {
			this.countryName=new ASNUTF8String(countryName);
			replaceRDN(rdns, ASNObjectIdentifier.COUNTRY_NAME, this.countryName);
		}

		/**
		 * The X.520 Locality Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the locality name
		 */
		public string getLocalityName() {
			if(localityName==null){
				return null;
			}else{
				return localityName.toString();
			}
		}

		/**
		 * The X.520 Locality Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param localityName the new locality name
		 */
		public void setLocalityName(string localityName) {
			this.localityName=new ASNUTF8String(localityName);
			replaceRDN(rdns, ASNObjectIdentifier.LOCALITY_NAME, this.localityName);
		}

		/**
		 * The X.520 State or Province Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the state or province name (can be null)
		 */
		public string getStateOrProvinceName() {
			if(stateOrProvinceName==null){
				return null;
			}else{
				return stateOrProvinceName.toString();
			}
		}

		/**
		 * The X.520 State or Province Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param stateOrProvinceName the new state or province name
		 */
		public void setStateOrProvinceName(string stateOrProvinceName) {
			this.stateOrProvinceName=new ASNUTF8String(stateOrProvinceName);
			replaceRDN(rdns, ASNObjectIdentifier.STATE_OR_PROVINCE_NAME, this.stateOrProvinceName);
		}

		/**
		 * The X.520 Street Address attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the street address
		 */
		public string getStreetAddress() {
			if(streetAddress==null){
				return null;
			}else{
				return streetAddress.toString();
			}
		}

		/**
		 * The X.520 Street Address attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param streetAddress the new street address
		 */
		public void setStreetAddress(string streetAddress){
			this.streetAddress=new ASNUTF8String(streetAddress);
			replaceRDN(rdns, ASNObjectIdentifier.STREET_ADDRESS, this.streetAddress);
		}

		/**
		 * The X.520 Organization Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the organization name (can be null)
		 */
		public string getOrganizationName() {
			if(organizationName==null){
				return null;
			}else{
				return organizationName.toString();
			}
		}

		/**
		 * The X.520 Organization Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param organizationName the new organization name
		 */
		public void setOrganizationName(string organizationName) {
			this.organizationName=new ASNUTF8String(organizationName);
			replaceRDN(rdns, ASNObjectIdentifier.ORGANIZATION_NAME, this.organizationName);
		}

		/**
		 * The X.520 Organizational Unit Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the organizational unit name (can be null)
		 */
		public string getOrganizationalUnitName() {
			if (organizationalUnitNames.Count > 0) {
				return organizationalUnitNames.ElementAt(0).toString();
			} else {
				return null;
			}
		}

		/**
		 * The X.520 Organizational Unit Name attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param organizationalUnitName the new organizational unit name
		 */
		public void setOrganizationalUnitName(string organizationalUnitName) {
			// The empty placeholder makes sure index 0 exists. Only the first organizational unit
			// is ever replaced, and any others stay in both the list and the RDNs.
			if(organizationalUnitNames.Count()<1){
				organizationalUnitNames.Add((ASNObject)new ASNUTF8String(new byte[0]));
			}
			organizationalUnitNames[0]=(ASNObject)new ASNUTF8String(organizationalUnitName);
			replaceRDN(rdns, ASNObjectIdentifier.ORGANIZATIONAL_UNIT_NAME, organizationalUnitNames.ElementAt(0));
		}

		/**
		 * The X.520 Postal Code attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the postal code
		 */
		public string getPostalCode() {
			if(postalCode==null){
				return null;
			}else{
				return postalCode.toString();
			}
		}

		/**
		 * The X.520 Postal Code attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param postalCode the new postal code
		 */
		public void setPostalCode(string postalCode){
			this.postalCode=new ASNUTF8String(postalCode);
			replaceRDN(rdns, ASNObjectIdentifier.POSTAL_CODE, this.postalCode);
		}

		/**
		 * The X.520 Email Address attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @return the email address
		 */
		public string getEmailAddress() {
			if(emailAddress==null){
				return null;
			}else{
				return emailAddress.toString();
			}
		}

		/**
		 * The X.520 Email Address attribute type, which may constitute an element of a distinguished name.
		 * 
		 * @param emailAddress the new email address
		 */
		public void setEmailAddress(string emailAddress) {
			this.emailAddress=new ASNUTF8String(emailAddress);
			replaceRDN(rdns, ASNObjectIdentifier.EMAIL_ADDRESS, this.emailAddress);
		}

		/**
		 * The X.520 Surname attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @return the surname (can be null)
		 */
		public string getSurname() {
			if(surname==null){
				return null;
			}else{
				return surname.toString();
			}
		}

		/**
		 * The X.520 Surname attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @param surname the new surname
		 */
		public void setSurname(string surname) {
			this.surname=new ASNUTF8String(surname);
			replaceRDN(rdns, ASNObjectIdentifier.SURNAME, this.surname);
		}

		/**
		 * The X.520 Given Name attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @return the given name
		 */
		public string getGivenName() {
			if(givenName==null){
				return null;
			}else{
				return givenName.toString();
			}
		}

		/**
		 * The X.520 Given Name attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @param givenName the new given name
		 */
		public void setGivenName(string givenName) {
			this.givenName=new ASNUTF8String(givenName);
			this.replaceRDN(rdns, ASNObjectIdentifier.GIVEN_NAME, this.givenName);
		}

		/**
		 * The X.520 Pseudonym attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @return the pseudonym
		 */
		public string getPseudonym() {
			if(pseudonym==null){
				return null;
			}else{
				return pseudonym.toString();
			}
		}

		/**
		 * The X.520 Dnq Title attribute type, which can constitute an element of a distinguished name.
		 * 
		 * @return the title name (can be null)
		 */
		public string getTitle() {
			if(title==null){
				return null;
			}else{
				return title.toString();
			}
		}

		public string getTelesecNameDistinguisher() {
			if(telesecNameDistinguisher==null){
				return null;
			}else{
				return telesecNameDistinguisher.toString();
			}
		}

		public string getSerialnumber() {
			if(serialnumber==null){
				return null;
			}else{
				return serialnumber.toString();
			}
		}

		/**
		 * Returns a DER encoding of the data between the header and trailer.
		 * 
		 * @return Returns the der encoding.
		 */
		public byte[] getValueDer(){
			return getName().getValueDer();
		}

		/**
		 * Encodes the data between header and trailer and outputs it to the given stream
		 */
		public override void getEncoded(Stream derStream) {
			getName().getEncoded(derStream);
		}

		/**
		 * Returns the encoded length of the data between the header and trailer. The length does
		 * not contain the delimiters. Use this for optimizing purposes instead of getValueDer().Length
		 */
		public override long getValueDerLength(){
			return getName().getValueDerLength();
		}

		public override long getDerLength(){
			return getName().getDerLength();
		}

		/// <summary>
		/// Orders names by their DER encodings. Passing an object that is not a Name throws on the
		/// cast.
		/// </summary>
		public int CompareTo(Object other){
			return ArrayUtil.compared(getEncoded(), ((Name)other).getEncoded(), false);
		}

		/// <summary>
		/// Equals uses the text comparison, and GetHashCode also hashes text. Names that are equal
		/// by text therefore hash alike.
		/// </summary>
		public override bool Equals(Object other){
			return equals(other, true);
		}

		/// <summary>
		/// Two names are equal only if every attribute of this name has a value-equal attribute of
		/// the same type somewhere in the other name, and both names hold the same total number of
		/// attributes. The RDN grouping and order are ignored. Any exception, such as a failed cast
		/// on a malformed component, makes the result false.
		/// </summary>
		public bool equals(Object other, bool comparePrintableOnly){
			if(!(other is Name)){
				return false;
			}
			try{
				 int no_rdn_components=0;
				List<ASNSequenceOrSet> otherRDNs=((Name)other).rdns;
				for (int i = 0; i < otherRDNs.Count; i++) {
					 no_rdn_components+=((ASNSequenceOrSet)otherRDNs.ElementAt(i)).size();
				}
				int no_rdn_components_matched=0;
				for (int i = 0; i < rdns.Count; i++) {
					ASNSequenceOrSet rdn=rdns.ElementAt(i);
					for (int j = 0; j < rdn.size(); j++) {
						no_rdn_components_matched++;
						ASNSequenceOrSet set_j=(ASNSequenceOrSet)rdn.getComponentAt(j);
						ASNObjectIdentifier type_i = (ASNObjectIdentifier)set_j.getComponentAt(0);
						List<ASNSequenceOrSet> otherMatchingRDNs=findRDNVector(otherRDNs, type_i.getValueDer());
						if(otherMatchingRDNs.Count==0){
							return false;
						}else{
							bool foundMatching=false;
							for (int k = 0; k < otherMatchingRDNs.Count; k++) {
								ASNSequenceOrSet otherMatchingRDN=otherMatchingRDNs.ElementAt(k);
								ASNObject value1=set_j.getComponentAt(1);
								ASNObject value2=otherMatchingRDN.getComponentAt(1);
								// With comparePrintableOnly, two string values match by text
								// alone, so the same text stored as different string types counts
								// as equal. Otherwise the encoded objects themselves are compared.
								if(comparePrintableOnly && value1.isString() && value2.isString()){
									if(!value1.toString().Equals(value2.toString())){
										continue;
									}else {
										foundMatching=true;
										break;
									}
								}else if(set_j.getComponentAt(1).equals(otherMatchingRDN.getComponentAt(1))){
									foundMatching=true;
									break;
								}
							}
							if(!foundMatching){
								return false;
							}
						}
					}
				}
				// This count check rejects another name that has extra attributes this name lacks.
				// The loop above only checks in one direction.
				if(no_rdn_components_matched!=no_rdn_components){
					return false;
				}
				return true;
			}catch(Exception){
				return false;
			}
		}

		/// <summary>
		/// The hash takes the common name, or else the organization name, or else the country name;
		/// a name with none of them hashes no text.
		/// It uses the first four SHA-1 digest bytes, read big-endian, as the int.
		/// </summary>
		public override int GetHashCode(){
			GalroTo.CryptoLib.SecSHA1 hash=new GalroTo.CryptoLib.SecSHA1();
			if(getCommonName()!=null){
				hash.update(Encoding.UTF8.GetBytes(getCommonName()));
			}else if(getOrganizationName()!=null){
				hash.update(Encoding.UTF8.GetBytes(getOrganizationName()));
			}else if(getCountryName()!=null){
				hash.update(Encoding.UTF8.GetBytes(getCountryName()));
			}
			byte[] digest=hash.digest();
			byte b1 = digest[0];
			byte b2 = digest[1];
			byte b3 = digest[2];
			byte b4 = digest[3];
			return ((b1 & 0xFF) << 24) | ((b2 & 0xFF) << 16) | ((b3 & 0xFF) << 8) | (b4 & 0xFF);
		}

		public string getLdapString() {
			return ldapString;
		}

		/// <summary>
		/// Writes the title first. Next comes "given surname" when both are present, otherwise the
		/// common name. A common name that starts with the title text has that prefix removed and
		/// is trimmed. Example: title "Dr." and CN "Dr. Ana Lee" give "Ana Lee" after the title, so
		/// the title does not appear twice.
		/// </summary>
		public string getNameWithTitle() {
			StringBuilder stringBuilder=new StringBuilder();
			int partCounter=0;
			string titleStr=null;
			if(title!=null){
				titleStr=title.toString();
				stringBuilder.Append(title);
				partCounter++;
			}
			if(givenName!=null && surname!=null){
				if(partCounter>0){
					stringBuilder.Append(" ");
				}
				stringBuilder.Append(givenName);
				partCounter++;
				stringBuilder.Append(" ");
				stringBuilder.Append(surname);
				partCounter++;
			}else{
				if(partCounter>0){
					stringBuilder.Append(" ");
				}
				if(commonName!=null && titleStr!=null && commonName.toString().StartsWith(titleStr)){
					stringBuilder.Append(StringUtil.trimLeadingAndFinalSpaces(commonName.toString().Substring(titleStr.Length)));
				}else{
					stringBuilder.Append(commonName);
				}
				partCounter++;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Parts are separated by ", ". The country is used only when no title, common name,
		/// organization or unit was written.
		/// </summary>
		public string getDisplayString(bool includeOrg) {
			StringBuilder stringBuilder=new StringBuilder();
			int partCounter=0;
			string titleStr=null;
			if(title!=null){
				titleStr=title.toString();
				stringBuilder.Append(title);
				partCounter++;
			}
			if(commonName!=null){
				if(partCounter>0){
					stringBuilder.Append(" ");
				}
				if(commonName!=null && titleStr!=null && commonName.toString().StartsWith(titleStr)){
					stringBuilder.Append(StringUtil.trimLeadingAndFinalSpaces(commonName.toString().Substring(titleStr.Length)));
				}else{
					stringBuilder.Append(commonName);
				}
				partCounter++;
			}
			
			//Don't add tokens to the result name string - this should be handled the way the calling code wants it.
			if(includeOrg){
				if(organizationName!=null){
					if(partCounter>0){
						stringBuilder.Append(", ");
					}
					stringBuilder.Append(organizationName);
					partCounter++;
				}
				if(organizationalUnitNames.Count>0){
					Object organizationalUnit = organizationalUnitNames.ElementAt(0);
					// The first unit is added only when an organization name exists and the unit's
					// text differs from it.
					if(organizationalUnit!=null && organizationName != null && !organizationalUnit.ToString().Equals(organizationName.toString())) {
						if(partCounter>0){
							stringBuilder.Append(", ");
						}
						stringBuilder.Append(organizationalUnit);
						partCounter++;
					}
				}
				
			}
			if(partCounter<1 && countryName!=null) {
				stringBuilder.Append(countryName);
				partCounter++;
			}
			return stringBuilder.ToString();
		}

		public string getDisplayString() {
			return getDisplayString(true);
		}

		public override string toString(string indent, bool indentFirstLine) {
			return toString(indent, indentFirstLine, "{", "}", "\n", true, true);
		}

		/// <summary>
		/// When seperateLastLine is false, a separator is written only between attributes of the
		/// same RDN.
		/// </summary>
		public string toString(string indent, bool indentFirstLine, string start, string end, string seperator,
				bool seperateFirstLine, bool seperateLastLine) {
			ASNSequenceOrSet name = this.getName();
			string deeperIndent = indent + "    ";
			StringBuilder stringBuilder=new StringBuilder();
			
			if(indentFirstLine){
				stringBuilder.Append(indent);
			}
			if(start!=null){
				stringBuilder.Append(start);
			}
			if(seperateFirstLine) {
				stringBuilder.Append(seperator);
			}
			for (int i = 0; i < rdns.Count; i++) {
				ASNSequenceOrSet rdn=rdns.ElementAt(i);
				for (int j = 0; j < rdn.size(); j++) {
					ASNSequenceOrSet att=(ASNSequenceOrSet)rdn.getComponentAt(j);
					ASNObjectIdentifier idAtt=(ASNObjectIdentifier)att.getComponentAt(0);
					ASNObject valueAtt=att.getComponentAt(1);
					string valueAttStr=null;
					// A date-of-birth value must be an ASNTime, and it is shown as a date without
					// the time.
					if(idAtt.isEqual(ASNObjectIdentifier.DATE_OF_BIRTH)) {
						valueAttStr = ((ASNTime)valueAtt).toDateOnlyString(deeperIndent, false);
					}else{
						valueAttStr = valueAtt.toString(deeperIndent, false);
					}
					stringBuilder.Append(idAtt.toString(deeperIndent, true));
					stringBuilder.Append(" = ");
					stringBuilder.Append(valueAttStr);
					if(seperateLastLine) {
						stringBuilder.Append(seperator);
					}else if(j<rdn.size()-1){
						stringBuilder.Append(seperator);
					}
				}
			}
			stringBuilder.Append(indent);
			if(end!=null){
				stringBuilder.Append(end);
			}
			return stringBuilder.ToString();
		}
		// tokenize a ldap string (i.e. seperated by ",")
		private static HashSet<string> tokenizeLdapString(string ldapString){
			HashSet<string> result=new HashSet<string>();
			string[] tokens = ldapString.Split(',');
			foreach (var token in tokens)
			{
				result.Add(token.Trim());
			}
			return result;
		}

		/// <summary>
		/// The comparison ignores order and the whitespace around each part, and duplicate parts
		/// collapse. Example: "CN=A, O=B" equals "O=B,CN=A". The split happens at every comma,
		/// escaped or not.
		/// </summary>
		public static bool areLdapStringsEqual(string firstLdap, string secondLdap) {
			HashSet<string> firstLdapTokens=tokenizeLdapString(firstLdap);
			HashSet<string> secondLdapTokens=tokenizeLdapString(secondLdap);
			
			return firstLdapTokens.SetEquals(secondLdapTokens);
		}
    }
}
