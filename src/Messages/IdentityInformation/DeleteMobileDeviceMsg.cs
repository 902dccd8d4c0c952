/*
 * Builds a request to delete one device. The base is given the user ID, the key ID and the
 * caller's own device index, and addRequiredParameters then adds the index of the device to
 * remove.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Messages.RemoteLogout;
using GalroTo.Utilities.Mathematics;

namespace BrariTro.Messages.IdentityInformation
{
    public class DeleteMobileDeviceMsg : AccountAccessMsg
    {
        private uint deviceIndexToDelete;

        public DeleteMobileDeviceMsg(string theUserID, int theKeyID, uint deviceIndex, uint deviceIndexToDelete) : base((int)ElleBexIDMsgTags.MSG_DELETE_DEVICE, 1, theUserID, theKeyID, deviceIndex)
        {
            this.deviceIndexToDelete = deviceIndexToDelete;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            // Added after the base's components, so it is the last element of the body; the uint
            // is carried as an ASN.1 integer through BigInteger.valueOf.
            msgBody.addComponent(new ASNInteger(BigInteger.valueOf(deviceIndexToDelete)));
        }
    }
}
