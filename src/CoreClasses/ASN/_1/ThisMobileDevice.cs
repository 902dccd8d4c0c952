/*
 * Copies a device by encoding it to ASN, then reparsing it.
 */
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.ASN._1
{
    public class ThisMobileDevice : MobileDevice
    {
        public ThisMobileDevice(MobileDevice inner) : base(inner.getASNSequence())
        {
        }
    }
}
