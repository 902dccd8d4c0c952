// Stand-in identity server: the IDs, devices, sign-ins and portal sessions it holds in memory, and
// the answer to each request, computed from the request and that state.
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;
using BrariTro.Messages;
using static BrariTro.Messages.MessageTypes;

namespace IdentityServerStandIn;

sealed class Device
{
    public int Index;
    public string Name;
    public int Type;
    public string Ip;
    public DateTime Created;
    public BigInteger N, E;
    public int KeyId;
    public byte[] DeviceHash;
}

sealed class PendingSignIn
{
    public long Id;
    public string Service, ServiceAddress, Message, State = "pending";
    public bool ShowIcons;
    public List<string[]> MetaInfo = new();
    public byte[][] Icons;
}

sealed class PortalSession
{
    public string Id, Service, Ip, Country, Browser;
    public long LastUse;
}

sealed class User
{
    public string Id, Email, RestorationCode, TransactionId, MailCode;
    public int NextIndex = 1, Failures;
    public bool Locked;
    public List<Device> Devices = new();
    public List<PendingSignIn> SignIns = new();
    public List<PortalSession> Sessions = new();
}

sealed class Challenge
{
    public byte[] Nonce;
    public BigInteger N, E;
    public User User;
    public int Type;
    public Func<Reply> Action;
}

sealed class IdentityStore
{
    // Type ids that the program's message classes give as literals.
    const int kResultCode = 0, kCRAMResponse = 2, kCreateAccount = 11, kSavePersonalData = 21, kSaveNewPublicKey = 22,
        kVerifyPrivateKey = 23, kGetPendingSession = 28, kAuthenticateSession = 30, kDenySession = 31;

    // Result codes, as in the program's ResultCodeMsg.ResultCode.
    const int rcOK = 0, rcUnsupportedMessageType = 1, rcAnonymousIdentity = 4, rcCRAuthenticationFailed = 5,
        rcInvalidKeyID = 7, rcContinuousFailuresExceeded = 8, rcDuplicateUserID = 20, rcUserIDNotFound = 21,
        rcNoTicketPending = 22, rcIDLocked = 23, rcSessionIDNotFound = 30, rcRestorationCodeWrong = 103,
        rcEMailAddressMissing = 104, rcNoRestorationCodeSet = 106, rcCannotDeleteCurrentDevice = 107;

    const int kMaxFailures = 3;
    const string ServerName = "Identity server (stand-in)";

    readonly Dictionary<string, User> users = new();
    readonly Dictionary<string, Challenge> challenges = new();
    long nextSignInId = 1000;

    public byte[] Handle(byte[] gzipped, string ip)
    {
        Request request = Request.Parse(gzipped);
        request.Ip = ip;
        lock (this)
            return Dispatch(request).Encode();
    }

    Reply Dispatch(Request r)
    {
        switch (r.Type)
        {
            case kCRAMResponse: return ChallengeAnswered(r);
            case kResultCode: return Reply.Result(rcAnonymousIdentity);
            case (int)MessageType.GetServerInfoMsg: return ServerInfo(new Reply(MessageTypeID.kServerInfoResultMsg, rcOK));
            case (int)MessageType.TestUserIDMsg:
            {
                var reply = new Reply(MessageTypeID.kTestUserIDResultMsg, rcOK);
                reply.Body.WriteBoolean(users.ContainsKey(r.Utf8(1)));
                return ServerInfo(reply);
            }
            case (int)ElleBexIDMsgTags.MSG_VALIDATE_RESTORATION_CODE: return ValidateRestorationCode(r.Utf8(1), r.Utf8(2));
            case (int)ElleBexIDMsgTags.MSG_GET_IDS_WITH_OPEN_PORTAL_SESSIONS: return IdsWithOpenSessions(r.Octets(1));
            case kCreateAccount: return CreateAccount(r);
        }
        // Every other request names an ID and a key of one of its devices, and is signed.
        if (!users.TryGetValue(r.Utf8(1), out User user))
            return Reply.Result(rcUserIDNotFound);
        BigInteger? index = r.OptInt(10020);
        int keyId = (int)r.Int(2);
        Device device = user.Devices.Find(d => index == null ? d.KeyId == keyId : d.Index == index);
        if (device == null)
            return Reply.Result(rcUserIDNotFound);
        if (device.KeyId != keyId)
            return Reply.Result(rcInvalidKeyID);
        if (user.Locked && r.Type != kSaveNewPublicKey)
            return Reply.Result(rcIDLocked);
        Func<Reply> action = Action(r, user, device);
        if (action == null)
            return Reply.Result(rcUnsupportedMessageType);
        return NewChallenge(device.N, device.E, user, r.Type, action);
    }

    Func<Reply> Action(Request r, User user, Device device)
    {
        switch (r.Type)
        {
            case kVerifyPrivateKey: return () => Reply.Result(rcOK);
            case kGetPendingSession: return () => PendingSignIn(user);
            case kAuthenticateSession: return () => AnswerSignIn(user, (long)r.Int(3), "approved");
            case kDenySession: return () => AnswerSignIn(user, (long)r.Int(3), "denied");
            case (int)ElleBexIDMsgTags.MSG_GET_PERSONAL_DATA: return () =>
            {
                var reply = new Reply(MessageTypeID.kPersonalDataResultMsg, rcOK);
                PersonalData(reply.Body, user.Email);
                return reply;
            };
            case kSavePersonalData: return () =>
            {
                user.Email = ReadEmail(r.Sequence(3));
                return Reply.Result(rcOK);
            };
            case kSaveNewPublicKey:
            {
                byte[] publicKey = r.Octets(3);
                if (!ReadPublicKey(publicKey, out BigInteger n, out BigInteger e) || !Verify(r.Octets(4), publicKey, n, e))
                    return () => Reply.Result(rcCRAuthenticationFailed);
                return () =>
                {
                    device.N = n;
                    device.E = e;
                    device.KeyId = (int)r.Int(5);
                    device.DeviceHash = r.Octets(6);
                    user.Locked = false;
                    return Reply.Result(rcOK);
                };
            }
            case (int)ElleBexIDMsgTags.MSG_ENABLE_RESTORATION: return () => EnableRestoration(user, r.Bool(3));
            case (int)ElleBexIDMsgTags.MSG_GET_RESTORATION_CODE: return () =>
            {
                if (user.RestorationCode == null)
                    return Reply.Result(rcNoRestorationCodeSet);
                var reply = new Reply(MessageTypeID.kGetRestorationCodeResultMsg, rcOK);
                Reply.Utf8(reply.Body, user.RestorationCode);
                return reply;
            };
            case (int)ElleBexIDMsgTags.MSG_GET_DEVICES: return () => Devices(new Reply(MessageTypeID.kGetDevicesOfIdResultMsg, rcOK), user);
            case (int)ElleBexIDMsgTags.MSG_DELETE_DEVICE: return () =>
            {
                int toDelete = (int)r.Int(3);
                if (toDelete == device.Index)
                    return Reply.Result(rcCannotDeleteCurrentDevice);
                if (user.Devices.RemoveAll(d => d.Index == toDelete) == 0)
                    return Reply.Result(rcUserIDNotFound);
                return Devices(new Reply(MessageTypeID.kDeleteMobileDeviceResultMsg, rcOK), user);
            };
            case (int)ElleBexIDMsgTags.MSG_GET_PORTAL_SESSIONS: return () => Sessions(user);
            case (int)ElleBexIDMsgTags.MSG_CLOSE_PORTAL_SESSION: return () =>
                user.Sessions.RemoveAll(s => s.Id == r.Utf8(3)) == 0 ? Reply.Result(rcSessionIDNotFound) : Sessions(user);
        }
        return null;
    }

    // ---- Challenge and response ----

    Reply NewChallenge(BigInteger n, BigInteger e, User user, int type, Func<Reply> action)
    {
        byte[] taskId = RandomNumberGenerator.GetBytes(16);
        var challenge = new Challenge { Nonce = RandomNumberGenerator.GetBytes(32), N = n, E = e, User = user, Type = type, Action = action };
        challenges[Convert.ToHexString(taskId)] = challenge;
        var reply = new Reply(MessageTypeID.kCRAMChallengeMsg);
        reply.Body.WriteOctetString(challenge.Nonce);
        reply.Body.WriteOctetString(taskId, Reply.Context(119));
        return reply;
    }

    Reply ChallengeAnswered(Request r)
    {
        byte[] taskId = r.OptOctets(119);
        if (taskId == null || !challenges.Remove(Convert.ToHexString(taskId), out Challenge challenge))
            return Reply.Result(rcCRAuthenticationFailed);
        User user = challenge.User;
        if (Verify(r.Octets(1), challenge.Nonce, challenge.N, challenge.E))
        {
            if (user != null)
                user.Failures = 0;
            return challenge.Action();
        }
        if (user == null)
            return Reply.Result(rcCRAuthenticationFailed);
        if (++user.Failures >= kMaxFailures)
        {
            user.Locked = true;
            return Reply.Result(rcContinuousFailuresExceeded);
        }
        // Only these requests' callers read the remaining attempts; the others get the bare code.
        if (challenge.Type is kVerifyPrivateKey or kGetPendingSession or kSaveNewPublicKey or (int)ElleBexIDMsgTags.MSG_GET_PERSONAL_DATA)
        {
            var failed = new Reply(MessageTypeID.kFailedAuthenticationResultMsg, rcCRAuthenticationFailed);
            failed.Body.WriteInteger(kMaxFailures - user.Failures);
            return failed;
        }
        return Reply.Result(rcCRAuthenticationFailed);
    }

    /// <summary>
    /// The program signs SHA-256(data) padded with PKCS#1 block type 1, without a DigestInfo.
    /// </summary>
    static bool Verify(byte[] signature, byte[] data, BigInteger n, BigInteger e)
    {
        int length = (int)((n.GetBitLength() + 7) / 8);
        byte[] opened = BigInteger.ModPow(new BigInteger(signature, true, true), e, n).ToByteArray(true, true);
        byte[] expected = new byte[length];
        expected[1] = 1;
        byte[] hash = SHA256.HashData(data);
        for (int i = 2; i < length - hash.Length - 1; i++)
            expected[i] = 0xFF;
        hash.CopyTo(expected, length - hash.Length);
        return opened.Length <= length && expected.AsSpan(length - opened.Length).SequenceEqual(opened)
            && expected.AsSpan(0, length - opened.Length).IndexOfAnyExcept((byte)0) < 0;
    }

    static bool ReadPublicKey(byte[] der, out BigInteger n, out BigInteger e)
    {
        n = e = 0;
        try
        {
            var key = new AsnReader(der, AsnEncodingRules.BER).ReadSequence();
            n = key.ReadInteger();
            e = key.ReadInteger();
            return n > 0 && e > 0;
        }
        catch (AsnContentException)
        {
            return false;
        }
    }

    // ---- The jobs ----

    static Reply ServerInfo(Reply reply)
    {
        reply.Body.PushSequence();
        reply.Body.WriteInteger(Reply.Version);
        Reply.Utf8(reply.Body, ServerName);
        reply.Body.WriteInteger(1);
        Reply.Utf8(reply.Body, "1.0");
        reply.Body.PopSequence();
        return reply;
    }

    Reply CreateAccount(Request r)
    {
        string userId = r.Utf8(1);
        byte[] publicKey = r.Octets(5);
        if (!ReadPublicKey(publicKey, out BigInteger n, out BigInteger e) || !Verify(r.Octets(6), publicKey, n, e))
            return Reply.Result(rcCRAuthenticationFailed);
        string transactionId = r.OptUtf8(10023);
        users.TryGetValue(userId, out User user);
        if (transactionId == null && user != null)
            return Reply.Result(rcDuplicateUserID);
        if (transactionId != null)
        {
            if (user == null)
                return Reply.Result(rcUserIDNotFound);
            if (transactionId != user.TransactionId || (r.OptUtf8(10022) ?? "") != user.MailCode)
                return Reply.Result(rcRestorationCodeWrong);
        }
        string email = r.OptUtf8(120);
        bool activateRestore = r.OptBool(121) == true;
        return NewChallenge(n, e, user, kCreateAccount, () =>
        {
            if (user == null)
                users[userId] = user = new User { Id = userId, Email = email };
            user.TransactionId = user.MailCode = null;
            var device = new Device
            {
                Index = user.NextIndex++, Name = r.OptUtf8(10025) ?? "", Type = r.Enumerated(3),
                Ip = r.Ip, Created = DateTime.UtcNow, N = n, E = e, KeyId = (int)r.Int(2), DeviceHash = r.Octets(7)
            };
            user.Devices.Add(device);
            var reply = new Reply(MessageTypeID.kRegisterDeviceResultMsg, rcOK);
            reply.Body.WriteInteger(device.Index);
            if (activateRestore && email != null)
                Reply.Utf8(reply.Body, user.RestorationCode = NewCode(64), 110);
            return reply;
        });
    }

    Reply ValidateRestorationCode(string code, string userId)
    {
        if (!users.TryGetValue(userId, out User user))
            return Reply.Result(rcUserIDNotFound);
        if (user.RestorationCode == null)
            return Reply.Result(rcNoRestorationCodeSet);
        if (code != user.RestorationCode)
            return Reply.Result(rcRestorationCodeWrong);
        if (user.Email == null)
            return Reply.Result(rcEMailAddressMissing);
        user.TransactionId = NewCode(16);
        // The code "sent" by e-mail; the portal route /portal/mail shows it.
        user.MailCode = NewCode(6);
        var reply = new Reply(MessageTypeID.kValidateRestorationCodeResultMsg, rcOK);
        Reply.Utf8(reply.Body, user.TransactionId);
        Reply.Utf8(reply.Body, user.Email);
        return reply;
    }

    Reply EnableRestoration(User user, bool enable)
    {
        if (enable && user.Email == null)
            return Reply.Result(rcEMailAddressMissing);
        user.RestorationCode = enable ? NewCode(64) : null;
        var reply = new Reply(MessageTypeID.kEnableRestorationResultMsg, rcOK);
        if (enable)
            Reply.Utf8(reply.Body, user.RestorationCode, 10021);
        return reply;
    }

    Reply PendingSignIn(User user)
    {
        PendingSignIn signIn = user.SignIns.Find(s => s.State == "pending");
        if (signIn == null)
            return Reply.Result(rcNoTicketPending);
        var reply = new Reply(MessageTypeID.kGetPendingSessionResultMsg, rcOK);
        AsnWriter body = reply.Body;
        body.WriteInteger(signIn.Id);
        foreach (byte[] icon in signIn.Icons)
            body.WriteOctetString(icon);
        Reply.Utf8(body, signIn.Service);
        Reply.Utf8(body, signIn.ServiceAddress);
        Reply.Enumerated(body, 1);
        body.WriteBoolean(signIn.ShowIcons, Reply.Context((int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_SHOW_ACCESS_ICONS));
        if (signIn.Message != null)
            Reply.Utf8(body, signIn.Message, (int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_SESSION_MESSAGE);
        if (signIn.MetaInfo.Count > 0)
        {
            body.PushSequence(Reply.Context((int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_TRANSACTION_META_INFO));
            foreach (string[] pair in signIn.MetaInfo)
            {
                body.PushSequence();
                Reply.Utf8(body, pair[0]);
                Reply.Utf8(body, pair[1]);
                body.PopSequence();
            }
            body.PopSequence(Reply.Context((int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_TRANSACTION_META_INFO));
        }
        return reply;
    }

    static Reply AnswerSignIn(User user, long id, string state)
    {
        PendingSignIn signIn = user.SignIns.Find(s => s.Id == id && s.State == "pending");
        if (signIn == null)
            return Reply.Result(rcSessionIDNotFound);
        signIn.State = state;
        return Reply.Result(rcOK);
    }

    static void PersonalData(AsnWriter writer, string email)
    {
        writer.PushSequence();
        writer.WriteInteger(Reply.Version);
        if (email != null)
            Reply.Utf8(writer, email, 4);
        writer.PopSequence();
    }

    static string ReadEmail(AsnReader personalData)
    {
        string email = null;
        personalData.ReadInteger();
        while (personalData.HasData)
        {
            Asn1Tag tag = personalData.PeekTag();
            if (tag.TagValue == 4)
                email = personalData.ReadCharacterString(UniversalTagNumber.UTF8String, tag);
            else
                personalData.ReadEncodedValue();
        }
        return email;
    }

    static Reply Devices(Reply reply, User user)
    {
        reply.Body.PushSequence();
        foreach (Device device in user.Devices)
        {
            reply.Body.PushSequence();
            reply.Body.WriteInteger(Reply.Version);
            Reply.Utf8(reply.Body, device.Name);
            reply.Body.WriteInteger(device.Index);
            reply.Body.WriteInteger(device.Type);
            Reply.Utf8(reply.Body, device.Ip);
            reply.Body.WriteUtcTime(device.Created);
            reply.Body.PopSequence();
        }
        reply.Body.PopSequence();
        return reply;
    }

    Reply IdsWithOpenSessions(byte[] deviceHash)
    {
        var reply = new Reply(MessageTypeID.kGetIDsWithOpenPortalSessionsResultMsg, rcOK);
        reply.Body.PushSequence();
        foreach (User user in users.Values)
            if (user.Sessions.Count > 0 && user.Devices.Exists(d => d.DeviceHash.AsSpan().SequenceEqual(deviceHash)))
                Reply.Utf8(reply.Body, user.Id);
        reply.Body.PopSequence();
        return reply;
    }

    static Reply Sessions(User user)
    {
        var reply = new Reply(MessageTypeID.kGetPortalSessionsResultMsg, rcOK);
        reply.Body.PushSequence();
        foreach (PortalSession session in user.Sessions)
        {
            reply.Body.PushSequence();
            reply.Body.WriteInteger(Reply.Version);
            reply.Body.WriteInteger(1);
            Reply.Utf8(reply.Body, session.Id);
            Reply.Utf8(reply.Body, user.Id);
            reply.Body.WriteInteger(session.LastUse);
            Reply.Utf8(reply.Body, session.Ip, 1);
            Reply.Utf8(reply.Body, session.Country, 2);
            reply.Body.WriteInteger(1, Reply.Context(3));
            Reply.Utf8(reply.Body, session.Browser, 4);
            reply.Body.PopSequence();
        }
        reply.Body.PopSequence();
        return reply;
    }

    static string NewCode(int length)
    {
        const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        return RandomNumberGenerator.GetString(chars, length);
    }

    // ---- What the web portal does: start sign-ins and sessions, and see their state ----

    public object NewSignIn(string userId, string service, bool showIcons, string message, string metaInfo)
    {
        lock (this)
        {
            if (!users.TryGetValue(userId, out User user))
                return null;
            var signIn = new PendingSignIn
            {
                Id = nextSignInId++, Service = service ?? "Portal", ServiceAddress = "https://localhost/portal",
                ShowIcons = showIcons, Message = message, Icons = Png.PassIcons(out string passColour)
            };
            foreach (string pair in (metaInfo ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                signIn.MetaInfo.Add(pair.Split(':', 2));
            user.SignIns.Add(signIn);
            return new { sessionId = signIn.Id, pass = passColour };
        }
    }

    public string SignInState(string userId, long id)
    {
        lock (this)
            return users.TryGetValue(userId, out User user) ? user.SignIns.Find(s => s.Id == id)?.State : null;
    }

    public object NewSession(string userId, string service, string browser, string ip)
    {
        lock (this)
        {
            if (!users.TryGetValue(userId, out User user))
                return null;
            var session = new PortalSession
            {
                Id = NewCode(12), Service = service, Browser = browser ?? "Browser", Ip = ip, Country = "Local",
                LastUse = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            user.Sessions.Add(session);
            return new { sessionId = session.Id };
        }
    }

    public object Sessions(string userId)
    {
        lock (this)
            return users.TryGetValue(userId, out User user) ? user.Sessions.ConvertAll(s => s.Id) : null;
    }

    public string MailCode(string userId)
    {
        lock (this)
            return users.TryGetValue(userId, out User user) ? user.MailCode : null;
    }
}
