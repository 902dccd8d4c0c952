/*
 * Reads the device list out of the body of a delete-device result. After the base class consumes
 * its own leading components, the next component must be a sequence, and each element of it is
 * turned into a MobileDevice. getMobileDevices hands back the array built here.
 */
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation {
    /// <summary>
    /// The result message that is returned from the MobileAuth server after deleting a mobile device.
    /// This message contains a list of MobileDevices registered for a given MobileAuth Identity.
    /// </summary>
    public class DeleteMobileDeviceResultMsg : ResultCodeMsg {
        /// <summary>
        /// Stays null until getRequiredParameters has run.
        /// </summary>
        private MobileDevice[] mobileDevices;

        /// <summary>
        /// Get the list of MobileAuthDevices.
        /// </summary>
        /// <returns>The list of MobileAuthDevices.</returns>
        public MobileDevice[] getMobileDevices() {
            return this.mobileDevices;
        }

        public DeleteMobileDeviceResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// Returns the index of the first component not yet read. The device list sits right after
        /// the base class's required components; for example, if the base returns 1, the list is
        /// read at 1 and 2 is returned.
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

            // One slot per sequence element, in element order, so an empty sequence gives an empty
            // array. An element that is not itself a sequence is logged and leaves its slot null,
            // so callers of getMobileDevices must allow for null entries.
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
