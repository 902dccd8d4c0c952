/*
 * Requests the devices of an ID and sends only what the base receives: user ID, key ID and device
 * index, under the get-devices tag with version 1.
 */
using BrariTro.CoreClasses;

namespace BrariTro.Messages.IdentityInformation
{
    public class GetDevicesOfIdMsg : AccountAccessMsg
    {
        public GetDevicesOfIdMsg(string theUserID, int theKeyID, uint deviceIndex) : base((int)ElleBexIDMsgTags.MSG_GET_DEVICES, 1, theUserID, theKeyID, deviceIndex)
        {
        }
    }
}
