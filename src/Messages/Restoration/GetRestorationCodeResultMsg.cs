/*
 * Reads a single restoration code from the component that directly follows the base class's
 * required ones.
 */
namespace BrariTro.Messages.Restoration {
    public class GetRestorationCodeResultMsg : ResultCodeMsg {
        private string restorationCode;

        public string getRestorationCode() {
            return this.restorationCode;
        }

        public GetRestorationCodeResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// A null component, or one that is not an ASNUTF8String, sets restorationCode to null
        /// without logging, so callers must test for null. The returned index advances by one
        /// either way.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            BrariTro.CoreClasses.ASN._1.ASNObject thisUserRestorationCodeObject = msgBody.getComponentAt( i++ );

            if( thisUserRestorationCodeObject != null && thisUserRestorationCodeObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                restorationCode = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) thisUserRestorationCodeObject ).toString();
            }
            else {
                restorationCode = null;
            }

            return i;
        }
    }
}
