using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation
{
    /// <summary>
    /// Request type 21, version 1. It appends the user data as one nested sequence after the base
    /// fields.
    /// </summary>
    public class SavePersonalDataMsg : AccountAccessMsg
    {
        private PersonalUserData userData;

        //Begin Constructors ///////////////////////////////////////////////

        public SavePersonalDataMsg(PersonalUserData theAccountInfo, string theUserID, int theKeyID, uint theDeviceIndex) : base(21, 1, theUserID, theKeyID, theDeviceIndex)
        {
            // The data must be non-null by the time the body is built, since getASNSequence is
            // called on it then.
            userData = theAccountInfo;
        }

        //End Constructors /////////////////////////////////////////////////
        //Begin Methods ////////////////////////////////////////////////////

        //NOTE: This method allow subclasses to build messages tht consist of bytes
        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            //Add the encrypted database data
            msgBody.addComponent(userData.getASNSequence());
        }

        //End Methods //////////////////////////////////////////////////////
    }
}
