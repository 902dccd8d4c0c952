/*
 * Decodes the result of account creation: a required device index after the base result-code
 * fields, plus an optional restore code under tag 110. getRequiredParameters consumes one
 * component and returns the next index. handleOptionalParameter stores the UTF-8 string for tag
 * 110 and passes other tags to the base class.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.CreateIdentity
{
    public class CreateAccountResultMsg : ResultCodeMsg
    {
        private uint deviceIndex;
        private string restoreCode;

        public string getRestoreCode()
        {
            return restoreCode;
        }

        public uint getDeviceIndex()
        {
            return deviceIndex;
        }

        public CreateAccountResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            int index = base.getRequiredParameters(msgBody);
            ASNObject obj = msgBody.getComponentAt(index++);
            if (obj is ASNInteger)
            {
                // In an unchecked context, casting a negative int to uint wraps, so -1 becomes
                // 4294967295. A non-integer component is skipped without logging, which leaves
                // deviceIndex at 0 while the index still advances.
                deviceIndex = (uint) ((ASNInteger) obj).getValue().intValue();
            }

            return index;
        }

        public override void handleOptionalParameter(ASNTaggedObject taggedParameter)
        {
            int outerTag = taggedParameter.getOuterTag();
            if (outerTag == 110)
            {
                try
                {
                    // Implicit tag 12 is the universal ASN.1 UTF8String tag. A FormatException is
                    // logged and leaves restoreCode null.
                    var obj = (ASNUTF8String)taggedParameter.getImplicitUnderlyingObject(12);
                    restoreCode = obj.toString();
                }
                catch (System.FormatException)
                {
                    Log.write("CreateAccountResultMsg : handleOptionalParameter");
                }
            }
            else
            {
                base.handleOptionalParameter(taggedParameter);
            }
        }
    }
}
