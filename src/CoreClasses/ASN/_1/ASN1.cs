namespace BrariTro.CoreClasses.ASN._1
{
    /// <summary>
    /// Universal tag numbers, as passed to ASNTaggedObject.getImplicitUnderlyingObject.
    /// </summary>
    public class ASN1
    {
        public const int ENUMERATED = DER.TAG_ENUMERATED;
        public const int UTF8_STRING = DER.TAG_UTF8_STRING;
    }

    public enum ASNTaggedObjectType
    {
        PRIMITIVE_UTF8_STRING = DER.TAG_UTF8_STRING,
        SEQUENCE = DER.TAG_SEQUENCE
    }
}
