/*
 * Drives the program's ElleBexIDApi client against the StandInServer fixture, which xUnit shares
 * among all tests of the class, and checks the result codes each operation reports to the
 * listener. The api() helper builds a client for an account and private key and routes its
 * callbacks to the recorder. register() uses api() to create and save an ID, and most tests start
 * from it. The server's portal routes start sign-ins and sessions and read back their state. Two
 * tests use their own endpoints: a SocketServer for the socket fallback, and a local TCP listener
 * acting as a proxy, which InternalStorage's settings point at until they are reset in finally.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Storage;
using Xunit;

namespace BrariTro.Tests
{
    /// <summary>
    /// Each server job through the program's network layer, against the stand-in identity server.
    /// </summary>
    public class ServerTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Shorthand for the success code that most assertions compare against.
        /// </summary>
        private const ResultCodeMsg.ResultCode OK = ResultCodeMsg.ResultCode.kResultOK;
        /// <summary>
        /// One server instance serves every test in the class, so IDs registered in one test stay
        /// on it for the others; each test registers a different user ID.
        /// </summary>
        private readonly StandInServer server;
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh Recorder,
        /// and every client made by api() reports to it.
        /// </summary>
        private readonly Recorder recorder = new Recorder();

        public ServerTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Builds a client bound to an account rather than to a host and port. The key given
        /// answers the server's challenges; with null the client answers anonymously, as
        /// UnknownIDBadSignatureAndNoPendingSignIn checks at its end.
        /// </summary>
        private ElleBexIDApi api(MobileAuthAccount identity, SecPrivateKeyRSA key)
        {
            ElleBexIDApi serverAPI = new ElleBexIDApi(identity);
            serverAPI.setListener(recorder);
            serverAPI.setPrivateKey(key);
            return serverAPI;
        }

        private static byte[] publicKeyOf(KeyPair pair)
        {
            // Re-encodes the public half from its modulus and exponent as an RSAPublicKey, the
            // byte form that registerIdentity and exchangePublicKey take.
            return new RSAPublicKey(pair.getPublic().getModulus(), pair.getPublic().getExponent()).getEncoded();
        }

        /// <summary>
        /// Registers a new ID as the register assistant does, and saves it with its key.
        /// </summary>
        private MobileAuthAccount register(string userID, string email = null)
        {
            // newAccount also gives the account an account ID and a device ID from the
            // MobileAuthData singleton; the server entry points at the fixture's host and port.
            MobileAuthAccount identity = StorageTests.newAccount(userID, new IdentityServer(StandInServer.Host, server.Port));
            // Later tests rely on this key ID: ExchangeTheKeyPair moves to 8 and then expects 7 to
            // be refused.
            identity.setKeyID(7);
            // The fourth and fifth arguments stay null for a new ID; the restore test fills them
            // with the validated value and the mailed code.
            api(identity, Keys.pair.getPrivate()).registerIdentity(identity, publicKeyOf(Keys.pair), null, null, null, identity.getDeviceName(), null, email);
            object[] result = recorder.wait("registerIdentityResult");
            Assert.Equal(OK, result[0]);
            // The second result element is the device index the server assigned; the first device
            // of an ID gets 1, as RegisterAnID checks.
            identity.setDeviceIndex((uint)result[1]);
            // Adding the account to the singleton and writing it to disk lets RegisterAnID read it
            // back through a new MobileAuthData, as the next program start would.
            MobileAuthData.getInstance().addIdentity(identity);
            MobileAuthData.getInstance().writeData();
            // The key is stored encrypted under this password, and tests decrypt it with the same
            // string.
            identity.savePrivateKey(Keys.pair.getPrivate(), "password1");
            return identity;
        }

        private object[] pendingSignIn(MobileAuthAccount identity, out long sessionId)
        {
            // A sign-in must already have been started through the portal; otherwise the code is
            // kResultNoTicketPending and the assertion below fails.
            api(identity, Keys.pair.getPrivate()).getPendingSessionForIdentity(identity);
            object[] result = recorder.wait("pendingSessionResult");
            Assert.Equal(OK, result[0]);
            // The out parameter hands the session ID to callers, which approve, deny or look up
            // that same sign-in with it.
            sessionId = ((AuthenticationSession)result[1]).getSessionID();
            return result;
        }

        private string signInState(string userID, long sessionId)
        {
            // Casts the JSON answer to a dictionary; for a 404 portal returns null and the indexer
            // would throw.
            return (string)((Dictionary<string, object>)server.portal(HttpMethod.Get, "/portal/signin/" + sessionId + "?user=" + userID))["state"];
        }

        [Fact]
        public void RegisterAnID()
        {
            // A client built from host and port alone, with no account, because no ID exists yet.
            ElleBexIDApi wizard = new ElleBexIDApi(StandInServer.Host, server.Port);
            wizard.setListener(recorder);
            wizard.testUserID("alice");
            object[] test = recorder.wait("testUserIDResult");
            // Before registration the second element is false, and the third carries the server's
            // info, including its name.
            Assert.Equal(false, test[1]);
            Assert.Equal("Identity server (stand-in)", ((ServerInfoData)test[2]).getServerName());

            register("alice");

            // A new MobileAuthData rather than getInstance, so the account comes from what
            // writeData put on disk, not from memory.
            MobileAuthData nextStart = new MobileAuthData();
            nextStart.readData();
            MobileAuthAccount saved = nextStart.getAccount("alice", StandInServer.Host, server.Port);
            Assert.Equal(1u, saved.getDeviceIndex());
            SecPrivateKeyRSA key = saved.decryptPrivateKey("password1");
            // Equal moduli show that the decrypted key is the one saved in register.
            Assert.Equal(Keys.pair.getPrivate().getModulus(), key.getModulus());

            // The saved ID signs for itself.
            api(saved, key).verifyPrivateKeyOfIdentity(saved);
            Assert.Equal(OK, recorder.waitCode("privateKeyVerificationResult"));

            // A user ID can be registered once.
            MobileAuthAccount again = StorageTests.newAccount("alice", saved.getServer());
            // The new account gets its own account ID and device ID, yet the server refuses it on
            // the user ID alone.
            api(again, Keys.pair.getPrivate()).registerIdentity(again, publicKeyOf(Keys.pair), null, null, null, "other", null, null);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultDuplicateUserID, recorder.waitCode("registerIdentityResult"));
        }

        [Fact]
        public void ApproveAPendingSignIn()
        {
            MobileAuthAccount identity = register("bob");
            // Starting the sign-in on the portal creates the session that pendingSignIn fetches;
            // the JSON answer carries its ID.
            Dictionary<string, object> started = (Dictionary<string, object>)server.portal(HttpMethod.Post, "/portal/signin?user=bob&service=Shop");

            object[] result = pendingSignIn(identity, out long sessionId);
            AuthenticationSession session = (AuthenticationSession)result[1];
            // JavaScriptSerializer gives small JSON numbers as int, so the long session ID is cast
            // to int before comparing the boxed values.
            Assert.Equal(started["sessionId"], (int)sessionId);
            Assert.Equal("Shop", session.getServerName());
            // This query has no showIcons parameter, while DenyAPendingSignIn passes false and
            // gets false back.
            Assert.True(session.isShowAccessPassIcons());
            // The access-pass icon and the three others are each checked for the same two leading
            // bytes.
            foreach (byte[] icon in new[] { session.getPassIcon(), session.getOtherIcon1(), session.getOtherIcon2(), session.getOtherIcon3() })
            {
                Assert.Equal(0x89, icon[0]);
                Assert.Equal((byte)'P', icon[1]);
            }

            api(identity, Keys.pair.getPrivate()).authenticatePendingSession(sessionId, identity);
            Assert.Equal(OK, recorder.waitCode("authenticateSessionResult"));
            // The portal's view of the same session records the answer the program sent.
            Assert.Equal("approved", signInState("bob", sessionId));

            // Once answered, nothing is pending any more.
            api(identity, Keys.pair.getPrivate()).getPendingSessionForIdentity(identity);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultNoTicketPending, recorder.waitCode("pendingSessionResult"));
        }

        [Fact]
        public void DenyAPendingSignIn()
        {
            MobileAuthAccount identity = register("carl");
            // The message is URL-encoded in the query, so "Pay%2010%20EUR" comes back as "Pay 10
            // EUR", and metaInfo "To:Shop" comes back split at the colon into two strings.
            server.portal(HttpMethod.Post, "/portal/signin?user=carl&service=Bank&showIcons=false&message=Pay%2010%20EUR&metaInfo=To:Shop");
            object[] result = pendingSignIn(identity, out long sessionId);
            AuthenticationSession session = (AuthenticationSession)result[1];
            Assert.False(session.isShowAccessPassIcons());
            Assert.Equal("Pay 10 EUR", session.getTransactionMsg());
            Assert.Equal(new[] { "To", "Shop" }, session.getTransactionMetaInfo().First.Value);

            // Denying signs with the same key as approving; only the portal state, denied here,
            // tells the two apart.
            api(identity, Keys.pair.getPrivate()).denyPendingSession(sessionId, identity);
            Assert.Equal(OK, recorder.waitCode("denySessionResult"));
            Assert.Equal("denied", signInState("carl", sessionId));
        }

        [Fact]
        public void ReadAndSaveTheEmail()
        {
            MobileAuthAccount identity = register("dora");
            api(identity, Keys.pair.getPrivate()).getUserDataForIdentity(identity);
            object[] read = recorder.wait("personalDataResult");
            Assert.Equal(OK, read[0]);
            PersonalUserData data = (PersonalUserData)read[1];
            // register was called without an e-mail, so the server holds no address for this ID.
            Assert.Null(data.getEmailAddress());
            // Restoration needs the e-mail address first.
            api(identity, Keys.pair.getPrivate()).enableRestorationForIdentity(identity, true);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultEMailAddressMissing, recorder.waitCode("enableRestorationResult"));

            // The object read from the server is changed and sent back with saveUserData.
            data.setEmailAddress("dora@example.test");
            api(identity, Keys.pair.getPrivate()).saveUserData(data, identity);
            Assert.Equal(OK, recorder.waitCode("saveAccountInfoResult"));

            // Reading the data again shows that the server stored the address, not just the local
            // object.
            api(identity, Keys.pair.getPrivate()).getUserDataForIdentity(identity);
            Assert.Equal("dora@example.test", ((PersonalUserData)recorder.wait("personalDataResult")[1]).getEmailAddress());
        }

        [Fact]
        public void ExchangeTheKeyPair()
        {
            MobileAuthAccount identity = register("emil");
            // As the key pair controller does: sign with the old key, send the new one.
            api(identity, Keys.pair.getPrivate()).exchangePublicKey(publicKeyOf(Keys.other), Keys.other.getPrivate(), 8, identity, null);
            Assert.Equal(OK, recorder.waitCode("exchangePublicKeyResult"));
            // The local key ID and the stored key change only after the server has confirmed; the
            // new key gets its own password.
            identity.setKeyID(8);
            identity.savePrivateKey(Keys.other.getPrivate(), "password2");

            // Decrypting with the new password and verifying under key ID 8 shows that the stored
            // key is the one the server now holds.
            api(identity, identity.decryptPrivateKey("password2")).verifyPrivateKeyOfIdentity(identity);
            Assert.Equal(OK, recorder.waitCode("privateKeyVerificationResult"));
            identity.setKeyID(7);
            // The replaced key under its old key ID is refused with kResultInvalidKeyID.
            api(identity, Keys.pair.getPrivate()).verifyPrivateKeyOfIdentity(identity);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultInvalidKeyID, recorder.waitCode("privateKeyVerificationResult"));
        }

        [Fact]
        public void RestoreTheIDAsASecondDeviceAndDeleteTheFirst()
        {
            // This ID is registered with an e-mail address, which enabling restoration requires,
            // as ReadAndSaveTheEmail shows.
            MobileAuthAccount first = register("fred", "fred@example.test");
            api(first, Keys.pair.getPrivate()).enableRestorationForIdentity(first, true);
            object[] enabled = recorder.wait("enableRestorationResult");
            Assert.Equal(OK, enabled[0]);
            // The second element of the answer is the restoration code; fetching it again must
            // give the same value.
            string code = (string)enabled[1];
            api(first, Keys.pair.getPrivate()).getRestorationCodeForIdentity(first);
            Assert.Equal(code, recorder.wait("getRestorationCodeResult")[1]);

            // The restore assistant on the second device: code, then the code sent by e-mail.
            ElleBexIDApi assistant = new ElleBexIDApi(StandInServer.Host, server.Port);
            assistant.setListener(recorder);
            // The assistant's client has no account; the code is checked against the user ID
            // alone.
            assistant.validateRestorationCode("wrong", "fred");
            Assert.Equal(ResultCodeMsg.ResultCode.kResultRestorationCodeWrong, recorder.waitCode("testRestorationCodeResult"));
            assistant.validateRestorationCode(code, "fred");
            object[] validated = recorder.wait("testRestorationCodeResult");
            // On success the third element is passed to registerIdentity below, and the fourth is
            // the ID's e-mail address.
            Assert.Equal(true, validated[1]);
            Assert.Equal("fred@example.test", validated[3]);
            // The portal exposes the mailed code, so the test can read it without a mailbox.
            string mailCode = (string)((Dictionary<string, object>)server.portal(HttpMethod.Get, "/portal/mail?user=fred"))["code"];

            MobileAuthAccount second = StorageTests.newAccount("fred", first.getServer());
            second.setKeyID(9);
            // The second device registers the same user ID with the other key pair and key ID 9,
            // passing the validated value and the mail code where a new registration passes nulls.
            api(second, Keys.other.getPrivate()).registerIdentity(second, publicKeyOf(Keys.other), null, (string)validated[2], mailCode, "second", null, null);
            object[] restored = recorder.wait("registerIdentityResult");
            Assert.Equal(OK, restored[0]);
            second.setDeviceIndex((uint)restored[1]);
            // Index 2 shows that the server added a device to the existing ID instead of creating
            // a new ID.
            Assert.Equal(2u, second.getDeviceIndex());

            api(second, Keys.other.getPrivate()).getDevicesOfIdentity(second);
            object[] devices = recorder.wait("getDevicesOfIdResult");
            Assert.Equal(2, ((MobileDevice[])devices[1]).Length);

            // Device 2 is the one sending the request, so the server refuses to delete it.
            api(second, Keys.other.getPrivate()).deleteMobileDeviceOfIdentity(second, 2);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultCannotDeleteCurrentDevice, recorder.waitCode("deleteMobileDeviceResult"));
            api(second, Keys.other.getPrivate()).deleteMobileDeviceOfIdentity(second, 1);
            // A successful delete answers with the devices that remain; only the device named
            // second is left.
            object[] remaining = recorder.wait("deleteMobileDeviceResult");
            Assert.Equal("second", ((MobileDevice[])remaining[1])[0].getDeviceName());

            // The deleted device no longer belongs to the ID.
            api(first, Keys.pair.getPrivate()).verifyPrivateKeyOfIdentity(first);
            // The first device's key no longer matches any device, so the server answers
            // kResultUserIDNotFound.
            Assert.Equal(ResultCodeMsg.ResultCode.kResultUserIDNotFound, recorder.waitCode("privateKeyVerificationResult"));
        }

        [Fact]
        public void ListAndCloseOpenPortalSessions()
        {
            MobileAuthAccount identity = register("gina");
            // Opens a portal session from the server side; its ID is what the program later lists
            // and closes.
            string sessionId = (string)((Dictionary<string, object>)server.portal(HttpMethod.Post, "/portal/session?user=gina&service=Portal&browser=Firefox"))["sessionId"];

            // A client with no account: this query is not tied to any one ID.
            ElleBexIDApi remoteLogout = new ElleBexIDApi(StandInServer.Host, server.Port);
            remoteLogout.setListener(recorder);
            remoteLogout.getIDsWithOpenPortalSessions();
            object[] ids = recorder.wait("getIDsWithOpenPortalSessionsResult");
            Assert.Contains("gina", (string[])ids[1]);
            // Only IDs with open portal sessions are listed; an ID registered earlier without a
            // session is absent, and the assertion also holds if it was never registered.
            Assert.DoesNotContain("alice", (string[])ids[1]);

            api(identity, Keys.pair.getPrivate()).getPortalSessionsforIdentity(identity);
            ElleBexIDSession[] sessions = (ElleBexIDSession[])recorder.wait("getPortalSessionsResult")[1];
            Assert.Equal(sessionId, sessions[0].getSessionID());
            Assert.Equal("Firefox", sessions[0].getClientBrowserName());

            // Closing answers with getPortalSessionsResult and the sessions still open, which are
            // none here; the portal then confirms this on the server side.
            api(identity, Keys.pair.getPrivate()).closePortalSession(identity, sessionId);
            Assert.Empty((ElleBexIDSession[])recorder.wait("getPortalSessionsResult")[1]);
            Assert.Empty((object[])server.portal(HttpMethod.Get, "/portal/sessions?user=gina"));
        }

        [Fact]
        public void UnknownIDBadSignatureAndNoPendingSignIn()
        {
            // This account was never registered, so even the pending-session query is refused.
            MobileAuthAccount unknown = StorageTests.newAccount("nobody", new IdentityServer(StandInServer.Host, server.Port));
            api(unknown, Keys.pair.getPrivate()).getPendingSessionForIdentity(unknown);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultUserIDNotFound, recorder.waitCode("pendingSessionResult"));

            MobileAuthAccount identity = register("hugo");
            api(identity, Keys.pair.getPrivate()).getPendingSessionForIdentity(identity);
            // A registered ID with no sign-in started has nothing pending.
            Assert.Equal(ResultCodeMsg.ResultCode.kResultNoTicketPending, recorder.waitCode("pendingSessionResult"));

            // Signed with another key: the challenge fails, with the attempts that remain.
            api(identity, Keys.other.getPrivate()).verifyPrivateKeyOfIdentity(identity);
            // The server holds the key from register, so a response from Keys.other fails; the
            // second element, 2 here, is the number of attempts remaining.
            object[] failed = recorder.wait("authenticationFailedWithResult");
            Assert.Equal(ResultCodeMsg.ResultCode.kResultCRAuthenticationFailed, failed[0]);
            Assert.Equal(2, failed[1]);
            // Without a key the program answers the challenge anonymously.
            api(identity, null).verifyPrivateKeyOfIdentity(identity);
            Assert.Equal(ResultCodeMsg.ResultCode.kResultAnonymousIdentity, recorder.waitCode("privateKeyVerificationResult"));
        }
        [Fact]
        public void SocketProtocolWhenHttpsFails()
        {
            // Disposing the SocketServer at the end stops its listener.
            using (SocketServer socket = new SocketServer())
            {
                // The client uses the fixture's host with the SocketServer's port; that server
                // turns HTTP away, so the client falls back to the socket protocol.
                ElleBexIDApi serverAPI = new ElleBexIDApi(StandInServer.Host, socket.Port);
                serverAPI.setListener(recorder);
                // The answer comes on a connection that the server keeps open; the next request,
                // after the first has ended, opens a new one.
                socket.answer = new ResultCodeMsg(ResultCodeMsg.ResultCode.kResultUnsupportedMessageType);
                // A second pass shows that a request after the first has ended still gets its
                // answer.
                for (int i = 0; i < 2; i++)
                {
                    serverAPI.testUserID("ida");
                    Assert.Equal(ResultCodeMsg.ResultCode.kResultUnsupportedMessageType, recorder.waitCode("testUserIDResult"));
                }

                // A server that closes the connection without an answer.
                socket.answer = null;
                // With answer null the server reads the message and closes the connection; the
                // client reports this through handleError with the localised text.
                serverAPI.testUserID("ida");
                Assert.Equal(SecLocString.getString("server_connection_closed"), recorder.wait("handleError")[1]);

                // One that drops it in the handshake, for this request and the next.
                socket.tls = false;
                for (int i = 0; i < 2; i++)
                {
                    serverAPI.testUserID("ida");
                    Assert.Equal(SecLocString.getString("cant_connect_to_server"), recorder.wait("handleError")[1]);
                }
            }
        }

        [Fact]
        public void ProxySettingsCarryTheRequests()
        {
            // A proxy that notes each CONNECT it is asked for, and refuses it.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            BlockingCollection<string> connects = new BlockingCollection<string>();
            // Reads only the request line of each connection, then closes the connection, refusing
            // the tunnel. proxy.Stop in finally makes AcceptTcpClient throw SocketException, which
            // ends the loop.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = proxy.AcceptTcpClient())
                        {
                            connects.Add(new StreamReader(client.GetStream(), Encoding.ASCII).ReadLine());
                        }
                    }
                }
                catch (SocketException)
                {
                }
            });
            // The proxy settings live in the InternalStorage singleton, so they are set before the
            // client is created and reset in finally for the tests that follow.
            InternalStorage.getInstance().setProxySettings(2, "127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port, null, null);
            try
            {
                // The client never contacts this host directly; the name and port appear only in
                // the CONNECT request line sent to the proxy.
                ElleBexIDApi serverAPI = new ElleBexIDApi("id.example.test", 8443);
                serverAPI.setListener(recorder);
                serverAPI.getServerInfo();
                string connect;
                // TryTake waits up to 30 seconds for the proxy to record a request.
                Assert.True(connects.TryTake(out connect, 30000));
                Assert.Equal("CONNECT id.example.test:8443 HTTP/1.1", connect);
                // Refused, the same message goes to the socket, through the proxy too.
                Assert.True(connects.TryTake(out connect, 30000));
                // Only the start of the request line and the host and port are checked for this
                // second request.
                Assert.StartsWith("CONNECT ", connect);
                Assert.Contains("id.example.test:8443", connect);
            }
            finally
            {
                // The reset runs even when an assertion fails, because every later test shares the
                // singleton.
                InternalStorage.getInstance().setProxySettings(0, null, 0, null, null);
                proxy.Stop();
            }
        }
    }
}
