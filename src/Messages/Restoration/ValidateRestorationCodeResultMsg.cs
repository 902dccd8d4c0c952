/*
 * Parses the result of validating a restoration code. Two required string components follow the
 * base class's own, and one optional tagged boolean can set skipEmailOTP.
 */
using System;

namespace BrariTro.Messages.Restoration {
    public class ValidateRestorationCodeResultMsg : ResultCodeMsg {
        private string restorationTransactionId;
        private string ephRestoreCodeSentToEMailAddr;
        /// <summary>
        /// False unless the optional component with tag 122 supplies a value.
        /// </summary>
        private bool skipEmailOTP;

        public string getRestorationTransactionId() {
            return this.restorationTransactionId;
        }

        public string getEphRestoreCodeSentToEMailAddr() {
            return this.ephRestoreCodeSentToEMailAddr;
        }

        public bool isSkipEmailOTP() {
            return this.skipEmailOTP;
        }

        public ValidateRestorationCodeResultMsg( int theTypeID, int theVersion ) : base(theTypeID, theVersion ) {
        }

        /// <summary>
        /// Reads restorationTransactionId and then ephRestoreCodeSentToEMailAddr, each from the
        /// next index. A null or non-string component sets that field to null without logging. For
        /// example, if the base returns 2, components 2 and 3 are read and 4 is returned.
        /// </summary>
        override public int getRequiredParameters(BrariTro.CoreClasses.ASNSequenceOrSet msgBody) {
            int i = base.getRequiredParameters( msgBody );

            BrariTro.CoreClasses.ASN._1.ASNObject componentObject = msgBody.getComponentAt( i++ );

            if( componentObject != null && componentObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                restorationTransactionId = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) componentObject ).toString();
            }
            else {
                restorationTransactionId = null;
            }

            componentObject = msgBody.getComponentAt( i++ );

            if( componentObject != null && componentObject is BrariTro.CoreClasses.ASN._1.ASNUTF8String ) {
                ephRestoreCodeSentToEMailAddr = ( ( BrariTro.CoreClasses.ASN._1.ASNUTF8String ) componentObject ).toString();
            }
            else {
                ephRestoreCodeSentToEMailAddr = null;
            }

            return i;
        }

        /// <summary>
        /// Tag 122 carries the skipEmailOTP boolean. A FormatException while reading it is logged
        /// and the flag keeps its current value. Every other tag is handed to the base class.
        /// </summary>
        override public void handleOptionalParameter(BrariTro.CoreClasses.ASN._1.ASNTaggedObject taggedParameter) {
            int innerTag = taggedParameter.getOuterTag();

            switch( innerTag ) {
                case 122:
                    try {
                        BrariTro.CoreClasses.ASN._1.ASNBoolean skipEmail = (BrariTro.CoreClasses.ASN._1.ASNBoolean) taggedParameter.getImplicitUnderlyingObject(1);

                        skipEmailOTP = skipEmail.getValue();
                    }
                    catch( System.FormatException e ) {
                        Log.write( "ValidateRestorationCodeResultMsg : handleOptionalParameter: " + e );
                    }
                    break;

                default:
                    //Continue parsing in the superclass if necessary.
                    base.handleOptionalParameter( taggedParameter );
                    break;
            }
        }
    }
}
