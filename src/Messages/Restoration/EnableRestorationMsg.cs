/*
 * Sends the wanted activation state of the restoration code. The flag given to the constructor is
 * added as an ASN.1 boolean after the base's account parameters and can be read back through
 * isEnable.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.Restoration
{


    /// <summary>
    /// Get or set the restoration code activation state for the specified ID.
    /// </summary>
    public class EnableRestorationMsg : AccountAccessMsg
    {
        /// <summary>
        /// Set only in the constructor and never changed later, so each change of state needs a new
        /// message.
        /// </summary>
        private bool enable;

        public bool isEnable()
        {
            return enable;
        }

        public EnableRestorationMsg(string userID, int keyID, uint deviceIndex, bool enable) : base((int)ElleBexIDMsgTags.MSG_ENABLE_RESTORATION, 1, userID, keyID, deviceIndex)
        {
            this.enable = enable;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            msgBody.addComponent(new ASNBoolean(enable));
        }
    }
}
