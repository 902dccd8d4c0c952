/*
 * Holds the parsed answer to an identity info query. getRequiredParameters reads four fixed
 * components after the base class's own: user ID, status, server info and secPKIVersion, in that
 * order. handleOptionalParameter fills three more fields from tagged components matched against
 * the constants below. getIdentityState turns the numeric status into an ElleBexIDState, but only
 * when the result code is zero; otherwise the state comes from the result code alone.
 */
using System;
using static BrariTro.Model.MobileAuthAccount;

namespace BrariTro.Messages.IdentityInformation {
    public class IdentityInfoResultMsg : ResultCodeMsg {
        private string userID;
        /// <summary>
        /// Read from an enumerated component. It stays 0 if that component has another type, and
        /// with a zero result code getIdentityState then reports the identity as inactive.
        /// </summary>
        private int userStatus;
        private string serverInfo;
        private string secPKIVersion;
        private string identityInfoMessage;
        private string serverInfoMessage;
        /// <summary>
        /// Stays at default(DateTime), which is DateTime.MinValue, unless a component tagged
        /// kASNTagTicketExpiry is parsed.
        /// </summary>
        private DateTime ticketExpiry;

        /// <summary>
        /// Outer tag values matched in handleOptionalParameter; any other tag is passed on to the
        /// base class.
        /// </summary>
        public const int kASNTagIdentityInfoMessage = 10001;
        public const int kASNTagServerInfoMessage = 10002;
        public const int kASNTagTicketExpiry = 10003;

        public IdentityInfoResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// Status 0 maps to inactive, 1 to valid, 2 to temporarily locked and 3 to irrevocably
        /// locked. Any other value, such as 7, also maps to valid. With a non-zero result code,
        /// userStatus is not consulted at all.
        /// </summary>
        public ElleBexIDState getIdentityState() {
            if( this.resultCode == 0 ) {
                switch( userStatus ) {
                    case 0:
                        return ElleBexIDState.StateInactive;
                    case 1:
                        return ElleBexIDState.StateValid;
                    case 2:
                        return ElleBexIDState.StateTemporarilyLocked;
                    case 3:
                        return ElleBexIDState.StateIrrevocablyLocked;
                    default:
                        return ElleBexIDState.StateValid;
                }
            }
            else {
                return ResultCodeMsg.identityStateForResultCode( this.resultCode );
            }
        }

        /// <summary>
        /// Consumes four components starting at the index the base returns: if that index is 1, the
        /// fields come from components 1 to 4 and 5 is returned. A component of the wrong type is
        /// logged and its field keeps its default, but the index still advances, so the later
        /// fields stay aligned.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            BrariTro.CoreClasses.ASN._1.ASNObject thisUserIDObject = msgBody.getComponentAt( i++ );

            if( thisUserIDObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                userID = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) thisUserIDObject ).toString();
            }
            else {
                Log.write( "IdentityInfoResultMsg : getRequiredParameters: The parameter userID is not an ASNUTF8String" );
            }

            // The same local is reused for every component, not only the user ID.
            thisUserIDObject = msgBody.getComponentAt( i++ );
            if( thisUserIDObject is BrariTro.CoreClasses.ASN._1.ASNEnumerated ) {
                userStatus = ( ( BrariTro.CoreClasses.ASN._1.ASNEnumerated ) thisUserIDObject ).getValue().intValue();
            }
            else {
                Log.write( "IdentityInfoResultMsg : getRequiredParameters: The parameter userStatus is not an ASNEnumerated" );
            }

            thisUserIDObject = msgBody.getComponentAt( i++ );
            if( thisUserIDObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                serverInfo = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) thisUserIDObject ).toString();
            }
            else {
                Log.write( "IdentityInfoResultMsg : getRequiredParameters: The parameter serverInfo is not an ASNUTF8String" );
            }

            thisUserIDObject = msgBody.getComponentAt( i++ );
            if( thisUserIDObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                secPKIVersion = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) thisUserIDObject ).toString();
            }
            else {
                Log.write( "IdentityInfoResultMsg : getRequiredParameters: The parameter secPKIVersion is not an ASNUTF8String" );
            }

            return i;
        }

        /// <summary>
        /// Dispatches on the outer tag. Each known tag reads its value as an implicitly tagged
        /// object and casts it to the type that field expects.
        /// </summary>
        override public void handleOptionalParameter(BrariTro.CoreClasses.ASN._1.ASNTaggedObject taggedParameter) {
            try {
                int innerTag = taggedParameter.getOuterTag();

                switch( innerTag ) {
                    case kASNTagIdentityInfoMessage:
                        BrariTro.CoreClasses.ASN._1.ASNUTF8String theIdentityInfoMessage = ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) taggedParameter.getImplicitUnderlyingObject(12);
                        identityInfoMessage = theIdentityInfoMessage.toString();
                        break;
                    case kASNTagServerInfoMessage:
                        BrariTro.CoreClasses.ASN._1.ASNUTF8String theServerInfoMessage = ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) taggedParameter.getImplicitUnderlyingObject(12);
                        serverInfoMessage = theServerInfoMessage.toString();
                        break;
                    case kASNTagTicketExpiry:
                        BrariTro.CoreClasses.ASN._1.ASNTime thisTicketExpiry = ( BrariTro.CoreClasses.ASN._1.ASNTime ) taggedParameter.getImplicitUnderlyingObject(23);
                        ticketExpiry = thisTicketExpiry.getTime();
                        break;
                    default:
                        //Continue parsing in the superclass if necessary.
                        base.handleOptionalParameter( taggedParameter );
                        break;
                }
            }
            catch( System.FormatException ) {
                // Only a FormatException is caught here. It is logged, and the field being parsed
                // keeps its earlier value.
                Log.write( "IdentityInfoResultMsg : handleOptionalParameter: ParseException" );
            }
        }

        /// <summary>
        /// Returns the default DateTime unless a ticket expiry tag was parsed.
        /// </summary>
        public DateTime getTicketExpiry() {
            return this.ticketExpiry;
        }

        public string getIdentityInfoMessage() {
            return this.identityInfoMessage;
        }

        public string getUserID() {
            return this.userID;
        }

        public string getServerInfo() {
            return this.serverInfo;
        }

        public string getServerInfoMessage() {
            return this.serverInfoMessage;
        }

        public string getSecPKIVersion() {
            return this.secPKIVersion;
        }
    }
}
