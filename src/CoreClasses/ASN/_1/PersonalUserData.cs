/*
 * Holds a user's gender, first name, family name and email address, and converts them to and from
 * an ASN.1 sequence. The sequence starts with a version number, followed by context-tagged
 * optional fields in any order. Parsing dispatches on each tag, and encoding writes only the
 * fields that are set. setPropertyValues copies the four fields from another instance but not its
 * version.
 */
using GalroTo.Utilities.Mathematics;
using System;

namespace BrariTro.CoreClasses.ASN._1
{
    public class PersonalUserData
    {
        /// <summary>
        /// The numeric values 0, 1 and 2 are what travel in the ASN.1 enumerated field; None is
        /// never encoded.
        /// </summary>
        public enum SecPKIDB_GenderType
        {
            kGenderTypeNone = 0,
            kGenderTypeFemale,
            kGenderTypeMale
        }

        public const int kASNSequenceVersion1_0 = 0x00010000;
        public const int kASNCurrentSequenceVersion = kASNSequenceVersion1_0;

        /// <summary>
        /// Context tags that identify each optional field in the sequence; the same numbers are
        /// used for reading and writing.
        /// </summary>
        public const int kASNTagGender = 1;
        public const int kASNTagFirstName = 2;
        public const int kASNTagFamilyName = 3;
        public const int kASNTagEmailAddress = 4;

        private int asnSequenceVersion;

        private SecPKIDB_GenderType genderType;
        private String firstName;
        private String familyName;
        private String emailAddress;

        public string getEmailAddress()
        {
            return this.emailAddress;
        }

        public void setEmailAddress(string emailAddress)
        {
            this.emailAddress = emailAddress;
        }

        public void setPropertyValues(PersonalUserData accountInfo)
        {
            this.genderType = accountInfo.genderType;
            this.firstName = accountInfo.firstName;
            this.familyName = accountInfo.familyName;
            this.emailAddress = accountInfo.emailAddress;
        }

        /// <summary>
        /// Fresh instances encode as the current version.
        /// </summary>
        public PersonalUserData()
        {
            this.asnSequenceVersion = kASNSequenceVersion1_0;
        }

        /// <summary>
        /// Reads the version first and stops if it is not an integer or is above
        /// kASNSequenceVersion1_0. Every remaining component is then decoded by its tag, so missing
        /// fields stay null and field order does not matter.
        /// </summary>
        public PersonalUserData(ASNSequenceOrSet asnSequence)
        {
            var res = new PersonalUserData();

            if (asnSequence == null)
            {
                Log.write("PersonalUserData : asnSequence is not an ASNSequenceOrSet");
                return;
            }

            int index = 0;

            ASNObject firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNInteger)
            {
                this.asnSequenceVersion = ((ASNInteger)firstObj).getValue().intValue();
            }
            else
            {
                Log.write("PersonalUserData : The parameter versionNumber is not an ASNInteger");
                return;
            }

            if (this.asnSequenceVersion > kASNSequenceVersion1_0)
            {
                Log.write("PersonalUserData : The version of this user info sequence is too new: " + this.asnSequenceVersion + " > " + kASNSequenceVersion1_0);
                return;
            }

            for (int i = index; i < asnSequence.size(); i++)
            {
                ASNObject newObj = asnSequence.getComponentAt(i);

                if (newObj is ASNTaggedObject)
                {
                    ASNTaggedObject tObj = (ASNTaggedObject)newObj;
                    try
                    {
                        int outer = tObj.getOuterTag();

                        switch (outer)
                        {
                            case kASNTagGender:
                                // 10 and 12 are the universal ASN.1 tag numbers for ENUMERATED and
                                // UTF8String, used to reinterpret the implicitly tagged content.
                                ASNEnumerated e = (ASNEnumerated)tObj.getImplicitUnderlyingObject(10);
                                // The enumerated value is cast straight to the enum, so a value
                                // outside 0 to 2 becomes an unnamed enum value.
                                this.genderType = (SecPKIDB_GenderType)(e.getValue().intValue());
                                break;
                            case kASNTagFirstName:
                                ASNUTF8String name = (ASNUTF8String)tObj.getImplicitUnderlyingObject(12);
                                this.firstName = name.toString();
                                break;
                            case kASNTagFamilyName:
                                ASNUTF8String fName = (ASNUTF8String)tObj.getImplicitUnderlyingObject(12);
                                this.familyName = fName.toString();
                                break;
                            case kASNTagEmailAddress:
                                ASNUTF8String mail = (ASNUTF8String)tObj.getImplicitUnderlyingObject(12);
                                this.emailAddress = mail.toString();
                                break;

                            // Unknown tags are logged and skipped, and parsing continues with the
                            // next component.
                            default:
                                Log.write("PersonalUserData : Object with unknown tag found.");
                                break;
                        }
                    }
                    catch (FormatException fe)
                    {
                        // A FormatException in one field is logged, and the loop continues with
                        // the next component.
                        Log.write("PersonalUserData : ParseException");
                    }
                }
                else
                {
                    Log.write("PersonalUserData : Parameter is not an ASNTaggedObject");
                }
            }
        }

        public string getDescription()
        {
            return "Account-Info:\nTitle-Code: " + this.genderType.ToString("G") +
                   "\nFirst Name: " + this.firstName +
                   "\nFamily Name: " + this.familyName +
                   "\nE-Mail Address: " + this.emailAddress;
        }

        /// <summary>
        /// Writes the stored version, so an instance parsed from a lower-numbered sequence
        /// re-encodes with that number. Gender None and null strings are omitted, matching the
        /// parser, which leaves absent fields at their defaults.
        /// </summary>
        public ASNSequenceOrSet getASNSequence()
        {
            ASNSequenceOrSet res = new ASNSequenceOrSet(true);

            res.addComponent(new ASNInteger(new BigInteger(this.asnSequenceVersion.ToString())));

            if (this.genderType != 0)
            {
                res.addComponent(new ASNTaggedObject(new ASNEnumerated(new BigInteger(((int)this.genderType).ToString())), kASNTagGender, true));
            }

            if (this.firstName != null)
            {
                res.addComponent(new ASNTaggedObject(new ASNUTF8String(this.firstName), kASNTagFirstName, true));
            }

            if (this.familyName != null)
            {
                res.addComponent(new ASNTaggedObject(new ASNUTF8String(this.familyName), kASNTagFamilyName, true));
            }

            if (this.emailAddress != null)
            {
                res.addComponent(new ASNTaggedObject(new ASNUTF8String(this.emailAddress), kASNTagEmailAddress, true));
            }

            return res;
        }
    }
}
