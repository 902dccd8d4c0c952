using BrariTro.Model;

namespace BrariTro.Messages.RemoteLogout {
    /// <summary>
    /// The result message that is returned from the MobileAuth server with the open portal sessions.
    /// </summary>
    public class GetPortalSessionsResultMsg : ResultCodeMsg {
        private ElleBexIDSession[] sessions;

        /// <summary>
        /// Get the open portal sessions.
        /// </summary>
        /// <returns>The list of open portal sessions.</returns>
        public ElleBexIDSession[] getSessions() {
            return this.sessions;
        }

        public GetPortalSessionsResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// The session list is optional. If no component follows the base required parameters,
        /// sessions stays null and the index is returned unchanged, so getSessions can return null.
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

                // One slot per sequence element, in the same order. Each element must itself be a
                // sequence to build a ElleBexIDSession. Any other element is logged and leaves
                // its slot null, so callers of getSessions must allow for null entries.
                sessions = new ElleBexIDSession[elleBexIDsWithOpenPortalSessionsSeq.size()];

                for( int parameterCount = 0; parameterCount < elleBexIDsWithOpenPortalSessionsSeq.size(); parameterCount++ ) {
                    BrariTro.CoreClasses.ASN._1.ASNObject asnElleBexIDObject = elleBexIDsWithOpenPortalSessionsSeq.getComponentAt( parameterCount );

                    if( asnElleBexIDObject is BrariTro.CoreClasses.ASNSequenceOrSet ) {
                        sessions[parameterCount] = new ElleBexIDSession( ( BrariTro.CoreClasses.ASNSequenceOrSet ) asnElleBexIDObject );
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
