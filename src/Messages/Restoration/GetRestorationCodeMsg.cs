using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.Restoration
{


    /// <summary>
    /// Gets the actually active restoration code from backend for the specified user
    /// and key id. Notice that the restoration code has to be activated before the
    /// backend returns it.
    /// </summary>
    public class GetRestorationCodeMsg : AccountAccessMsg
    {
        /// <summary>
        /// The request carries nothing beyond the account-access fields from the base class.
        /// </summary>
        public GetRestorationCodeMsg(string userID, int keyID, uint deviceIndex) : base((int)ElleBexIDMsgTags.MSG_GET_RESTORATION_CODE, 1, userID, keyID, deviceIndex)
        {
        }
    }
}
