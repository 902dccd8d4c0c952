/*
 * Builds message type 23, version 1, on AccountAccessMsg without overriding any parameter methods,
 * so its body comes entirely from the base class.
 */
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation
{
    /**
     *ElleBex Authentication Protocol Verify Private Key message.
     */
    public class VerifyPrivateKeyMsg : AccountAccessMsg
    {

        //Begin Constructors ///////////////////////////////////////////////
        public VerifyPrivateKeyMsg(string theUserID, int theKeyID): base(23, 1, theUserID, theKeyID)
        {

        }

        /// <summary>
        /// Also passes a device index to the base constructor.
        /// </summary>
        public VerifyPrivateKeyMsg(string theUserID, int theKeyID, uint deviceIndex) : base(23, 1, theUserID, theKeyID, deviceIndex)
        {

        }
    }
}
