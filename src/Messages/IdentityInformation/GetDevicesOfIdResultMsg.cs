using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation {
    /// <summary>
    /// The result message that is returned from the MobileAuth server with the devices of an identity.
    /// This message contains a list of MobileDevices registered for a given MobileAuth Identity.
    /// </summary>
    public class GetDevicesOfIdResultMsg : ResultCodeMsg {
        private MobileDevice[] mobileDevices;

        /// <summary>
        /// Get the list of MobileAuthDevices.
        /// </summary>
        /// <returns>The list of MobileAuthDevices.</returns>
        public MobileDevice[] getMobileDevices() {
            return this.mobileDevices;
        }

        public GetDevicesOfIdResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// The device list is read unconditionally from the position right after the base required
        /// parameters, with no size check first. Exactly one index is consumed for it.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            BrariTro.CoreClasses.ASN._1.ASNObject asnMobileDevicesSeq = msgBody.getComponentAt( i++ );

            BrariTro.CoreClasses.ASNSequenceOrSet mobileDevicesSeq = null;
            if( asnMobileDevicesSeq is BrariTro.CoreClasses.ASNSequenceOrSet ) {
                mobileDevicesSeq = ( BrariTro.CoreClasses.ASNSequenceOrSet ) asnMobileDevicesSeq;
            }
            else {
                Log.write( "GetDevicesOfIdResultMsg : getRequiredParameters: The parameter asnMobileDevicesSeq is not an ASNSequenceOrSet" );
            }
            // The array length is the sequence size. Elements that are not sequences are logged
            // and stay null in place, so entries of getMobileDevices may be null while later ones
            // still keep their positions.
            mobileDevices = new MobileDevice[mobileDevicesSeq.size()];

            for( int parameterCount = 0; parameterCount < mobileDevicesSeq.size(); parameterCount++ ) {
                BrariTro.CoreClasses.ASN._1.ASNObject asnMobileDeviceObject = mobileDevicesSeq.getComponentAt( parameterCount );

                if( asnMobileDeviceObject is BrariTro.CoreClasses.ASNSequenceOrSet ) {
                    mobileDevices[parameterCount] = new MobileDevice( ( BrariTro.CoreClasses.ASNSequenceOrSet ) asnMobileDeviceObject );
                }
                else {
                    Log.write( "GetDeviceOfIdResultMsg : The mobile device at index " + parameterCount + " is not an ASNSequenceOrSet" );
                }
            }

            return i;
        }
    }
}
