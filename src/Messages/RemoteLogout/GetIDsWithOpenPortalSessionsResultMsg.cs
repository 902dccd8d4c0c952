using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.RemoteLogout {
    /// <summary>
    /// The result message that is returned from the MobileAuth server with the IDs that have open portal sessions.
    /// </summary>
    public class GetIDsWithOpenPortalSessionsResultMsg : ResultCodeMsg {
        private string[] elleBexIDsWithOpenPortalSessions;

        /// <summary>
        /// Get the ElleBexIDs with open portal sessions.
        /// </summary>
        /// <returns>The list of ElleBexIDs with open portal sessions.</returns>
        public string[] getElleBexIDsWithOpenPortalSessions() {
            return this.elleBexIDsWithOpenPortalSessions;
        }

        public GetIDsWithOpenPortalSessionsResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// The ID list is optional. When the body ends right after the base required parameters,
        /// the array stays null and the index comes back unchanged, so
        /// getElleBexIDsWithOpenPortalSessions can return null.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            if( i < msgBody.size() ) { //Check if optional parameters were returned
                BrariTro.CoreClasses.ASN._1.ASNObject asnElleBexIDsWithOpenPortalSessionsSeq = msgBody.getComponentAt( i++ );

                BrariTro.CoreClasses.ASNSequenceOrSet elleBexIDsWithOpenPortalSessionsSeq = null;
                if( asnElleBexIDsWithOpenPortalSessionsSeq is BrariTro.CoreClasses.ASNSequenceOrSet ) {
                    elleBexIDsWithOpenPortalSessionsSeq = ( BrariTro.CoreClasses.ASNSequenceOrSet ) asnElleBexIDsWithOpenPortalSessionsSeq;
                }
                else {
                    Log.write( "GetDevicesOfIdResultMsg : getRequiredParameters: The parameter asnMobileDevicesSeq is not an ASNSequenceOrSet" );
                }

                // Slot positions match element positions in the sequence. An element that is not a
                // UTF8String is logged and its slot stays null, so a returned array may hold null
                // entries among the IDs.
                elleBexIDsWithOpenPortalSessions = new string[elleBexIDsWithOpenPortalSessionsSeq.size()];

                for( int parameterCount = 0; parameterCount < elleBexIDsWithOpenPortalSessionsSeq.size(); parameterCount++ ) {
                    BrariTro.CoreClasses.ASN._1.ASNObject asnElleBexIDObject = elleBexIDsWithOpenPortalSessionsSeq.getComponentAt( parameterCount );

                    if( asnElleBexIDObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                        elleBexIDsWithOpenPortalSessions[parameterCount] = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) asnElleBexIDObject ).toString();
                    }
                    else {
                        Log.write( "GetDeviceOfIdResultMsg : The mobile device at index " + parameterCount + " is not an ASNSequenceOrSet" );
                    }
                }
            }

            return i;
        }
    }
}
