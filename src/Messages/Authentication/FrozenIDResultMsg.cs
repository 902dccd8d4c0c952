/*
 * Decodes a result message that adds one optional UTF-8 string, the priority code, to the shared
 * result-code handling. When handleOptionalParameter gets a parameter with outer tag 10010, it
 * stores the string. Any other tag is passed back to the base class.
 */
using System;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.Authentication
{
    public class FrozenIDResultMsg : ResultCodeMsg
    {
        public const int kASNTagSPriorityCode = 10010;
        /// <summary>
        /// Null until setPriorityCode runs or a tag-10010 parameter decodes.
        /// </summary>
        private string priorityCode;

        public FrozenIDResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override void handleOptionalParameter(ASNTaggedObject taggedParameter)
        {
            int outerTag = taggedParameter.getOuterTag();
            if (outerTag == kASNTagSPriorityCode)
            {
                try
                {
                    // Implicit tag 12 is the universal ASN.1 UTF8String tag, and the cast assumes
                    // that type. A FormatException is only logged, and the previously held
                    // priority code is kept.
                    var obj = (ASNUTF8String) taggedParameter.getImplicitUnderlyingObject(12);
                    setPriorityCode(obj.toString());
                }
                catch (FormatException)
                {
                    Log.write("FrozenIDResult : handleOptionalParameter");
                }
            }
            else
            {
                base.handleOptionalParameter(taggedParameter);
            }
        }

        public string getPriorityCode()
        {
            return priorityCode;
        }

        public void setPriorityCode(string priorityCode)
        {
            this.priorityCode = priorityCode;
        }
    }
}
