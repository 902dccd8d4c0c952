// Stand-in identity server: reading the program's requests and writing its replies
// (gzip of one DER message: SEQUENCE { SEQUENCE { ENUMERATED type, INTEGER 1 }, SEQUENCE body }).
using System.Formats.Asn1;
using System.IO.Compression;
using System.Numerics;
using BrariTro.Messages;

namespace IdentityServerStandIn;

/// <summary>
/// A received message: its type and the components of its body.
/// </summary>
sealed class Request
{
    public int Type;
    public string Ip;
    readonly List<ReadOnlyMemory<byte>> items = new();

    public static Request Parse(byte[] gzipped)
    {
        using var input = new GZipStream(new MemoryStream(gzipped), CompressionMode.Decompress);
        var der = new MemoryStream();
        input.CopyTo(der);
        var message = new AsnReader(der.ToArray(), AsnEncodingRules.BER).ReadSequence();
        var header = message.ReadSequence();
        var request = new Request { Type = Enumerated(header) };
        var body = message.ReadSequence();
        while (body.HasData)
            request.items.Add(body.ReadEncodedValue());
        return request;
    }

    AsnReader At(int i) => new AsnReader(items[i], AsnEncodingRules.BER);

    static int Enumerated(AsnReader reader) => (int)new BigInteger(reader.ReadEnumeratedBytes().Span, isBigEndian: true);

    public BigInteger Int(int i) => At(i).ReadInteger();
    public string Utf8(int i) => At(i).ReadCharacterString(UniversalTagNumber.UTF8String);
    public byte[] Octets(int i) => At(i).ReadOctetString();
    public bool Bool(int i) => At(i).ReadBoolean();
    public int Enumerated(int i) => Enumerated(At(i));
    public AsnReader Sequence(int i) => At(i).ReadSequence();

    ReadOnlyMemory<byte>? Tagged(int tag)
    {
        foreach (var item in items)
        {
            var t = new AsnReader(item, AsnEncodingRules.BER).PeekTag();
            if (t.TagClass == TagClass.ContextSpecific && t.TagValue == tag)
                return item;
        }
        return null;
    }

    static Asn1Tag Context(int tag) => new(TagClass.ContextSpecific, tag);

    public string OptUtf8(int tag) =>
        Tagged(tag) is { } v ? new AsnReader(v, AsnEncodingRules.BER).ReadCharacterString(UniversalTagNumber.UTF8String, Context(tag)) : null;
    public byte[] OptOctets(int tag) =>
        Tagged(tag) is { } v ? new AsnReader(v, AsnEncodingRules.BER).ReadOctetString(Context(tag)) : null;
    public bool? OptBool(int tag) =>
        Tagged(tag) is { } v ? new AsnReader(v, AsnEncodingRules.BER).ReadBoolean(Context(tag)) : null;
    public BigInteger? OptInt(int tag) =>
        Tagged(tag) is { } v ? new AsnReader(v, AsnEncodingRules.BER).ReadInteger(Context(tag)) : null;
}

/// <summary>
/// Builds a reply: a result message body starts with the version and the result code.
/// </summary>
sealed class Reply
{
    public const int Version = 0x10000;
    readonly MessageTypes.MessageTypeID type;
    public readonly AsnWriter Body = new(AsnEncodingRules.DER);

    public Reply(MessageTypes.MessageTypeID type, int resultCode = -2)
    {
        this.type = type;
        Body.PushSequence();
        Body.WriteInteger(Version);
        if (resultCode != -2)
            Body.WriteInteger(resultCode);
    }

    public static Reply Result(int resultCode) => new(MessageTypes.MessageTypeID.kResultCodeMsg, resultCode);

    public static Asn1Tag Context(int tag) => new(TagClass.ContextSpecific, tag);

    public static void Enumerated(AsnWriter writer, long value)
    {
        var integer = new AsnWriter(AsnEncodingRules.DER);
        integer.WriteInteger(value);
        byte[] encoded = integer.Encode();
        encoded[0] = 0x0A;
        writer.WriteEncodedValue(encoded);
    }

    public static void Utf8(AsnWriter writer, string text, int? tag = null) =>
        writer.WriteCharacterString(UniversalTagNumber.UTF8String, text, tag is int t ? Context(t) : null);

    public byte[] Encode()
    {
        Body.PopSequence();
        var message = new AsnWriter(AsnEncodingRules.DER);
        message.PushSequence();
        message.PushSequence();
        Enumerated(message, (int)type);
        message.WriteInteger(1);
        message.PopSequence();
        message.WriteEncodedValue(Body.Encode());
        message.PopSequence();
        var output = new MemoryStream();
        using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
            gzip.Write(message.Encode());
        return output.ToArray();
    }
}

