using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation {
    /// <summary>
    /// The result message that is returned from the MobileAuth server with the personal user data.
    /// This message contains all the personal user data stored on the server.
    /// </summary>
    public class PersonalDataResultMsg : ResultCodeMsg {
        private PersonalUserData userData;

        public PersonalDataResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// Personal data is one required sequence right after the base required parameters. If that
        /// component is not a sequence it is logged, userData stays null, and getUserData returns
        /// null.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            BrariTro.CoreClasses.ASN._1.ASNObject asnUserData = msgBody.getComponentAt( i++ );

            if( asnUserData is BrariTro.CoreClasses.ASNSequenceOrSet ) {
                userData = new PersonalUserData( ( BrariTro.CoreClasses.ASNSequenceOrSet ) asnUserData );
            }
            else {
                Log.write( "PersonalDataResultMsg : getRequiredParameters: The parameter userData is not an ASNSequenceOrSet" );
            }

            return i;
        }

        public PersonalUserData getUserData() {
            return userData;
        }
    }
}
