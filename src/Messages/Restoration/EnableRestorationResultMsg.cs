/*
 * Parses the result of enabling restoration. The restoration code arrives only as an optional
 * tagged component with outer tag 10021.
 */
namespace BrariTro.Messages.Restoration {
    public class EnableRestorationResultMsg : ResultCodeMsg {
        private string restorationCode;

        public string getRestorationCode() {
            return this.restorationCode;
        }

        public EnableRestorationResultMsg( int theTypeID, int theVersion ) : base( theTypeID, theVersion ) {
        }

        /// <summary>
        /// The code is read from the implicitly tagged value under tag 10021. A FormatException
        /// while reading it is logged with its stack trace, and restorationCode stays null. Other
        /// tags go to the base class.
        /// </summary>
        override public void handleOptionalParameter(BrariTro.CoreClasses.ASN._1.ASNTaggedObject taggedParameter) {
            int innerTag = taggedParameter.getOuterTag();

            switch( innerTag ) {
                case 10021: //kASNTagRestorationCode
                    try {
                        BrariTro.CoreClasses.ASN._1.ASNUTF8String parsedRestorationCode = ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) taggedParameter.getImplicitUnderlyingObject(12);
                        this.restorationCode = parsedRestorationCode.toString();
                    }
                    catch( System.FormatException e ) {
                        Log.write( e.StackTrace );
                    }
                    break;

                default:
                    //Continue parsing in the superclass if necessary.
                    base.handleOptionalParameter( taggedParameter );
                    break;
            }

            base.handleOptionalParameter( taggedParameter );
        }
    }
}
