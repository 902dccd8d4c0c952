/*
 * Keeps each callback the network layer makes on this listener as its name plus its arguments
 * after api, in one list that is both the lock and the monitor. Callback threads append and pulse;
 * a test thread calls wait or waitCode to take out the oldest record with a given name, sleeping
 * on the monitor until one arrives. Records stay until taken, so a callback that fires before the
 * test starts waiting is still found. stateChanged records nothing. A wait gives up after about 30
 * seconds with a TimeoutException listing every record still pending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;

namespace BrariTro.Tests
{
    /// <summary>
    /// Records the callbacks of the network layer, as the program's controllers receive them.
    /// </summary>
    public sealed class Recorder : ElleBexIDApiListener
    {
        /// <summary>
        /// Shared by the callback threads and the test thread; each access holds the lock on this
        /// list, and Monitor.Wait and PulseAll need that same object locked.
        /// </summary>
        private readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

        private void record(string name, params object[] args)
        {
            lock (calls)
            {
                calls.Add(new KeyValuePair<string, object[]>(name, args));
                // PulseAll wakes every waiting thread, whatever name it waits for; each searches
                // again and sleeps again if its name is still absent.
                Monitor.PulseAll(calls);
            }
        }

        /// <summary>
        /// Waits for the next call of this callback and returns its arguments after the API.
        /// </summary>
        public object[] wait(string name)
        {
            // The deadline is fixed once before the loop, so wake-ups by other callbacks do not
            // extend it.
            DateTime end = DateTime.Now.AddSeconds(30);
            lock (calls)
            {
                while (true)
                {
                    // FindIndex returns the first match, so repeated calls of one callback are
                    // handed out in the order they were recorded.
                    int i = calls.FindIndex(call => call.Key == name);
                    if (i >= 0)
                    {
                        object[] args = calls[i].Value;
                        // Removing the record means the next wait for the same name gets the
                        // following call, not this one again.
                        calls.RemoveAt(i);
                        return args;
                    }
                    // The deadline is checked only after a search, so a record present when time
                    // runs out is still returned.
                    if (DateTime.Now > end)
                    {
                        throw new TimeoutException("No " + name + "; calls: " + string.Join(", ", calls.ConvertAll(call => call.Key + "(" + string.Join(", ", call.Value) + ")")));
                    }
                    // Wait releases the lock while sleeping and retakes it before returning; the
                    // one-second cap makes the loop recheck the deadline even if nothing pulses,
                    // so a timeout can come up to about a second after the 30 seconds.
                    Monitor.Wait(calls, 1000);
                }
            }
        }

        public ResultCodeMsg.ResultCode waitCode(string name)
        {
            // Needs a callback whose first recorded argument is a ResultCode; taskEnded and
            // readyReceived record none, so index 0 is out of range for them, and the unboxing
            // cast throws InvalidCastException for any other first argument.
            return (ResultCodeMsg.ResultCode)wait(name)[0];
        }

        /// <summary>
        /// Each record's name is the method's own name, the string a test passes to wait; arguments
        /// are stored in parameter order as given, not copied.
        /// </summary>
        public void taskEnded(SecPKIServerAPI api) { record("taskEnded"); }
        public void handleError(SecPKIServerAPI api, string title, string message) { record("handleError", title, message); }
        /// <summary>
        /// Nothing is recorded, so a wait for stateChanged always ends in a TimeoutException.
        /// </summary>
        public void stateChanged(SecPKIServerAPI api, int task, SecPKIServerAPI.PKITaskState newState, SecPKIServerAPI.PKITaskState oldState) { }
        public void readyReceived(ElleBexIDApi api) { record("readyReceived"); }
        public void registerIdentityResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, uint deviceIndex, string restoreCode) { record("registerIdentityResult", rc, deviceIndex, restoreCode); }
        public void pendingSessionResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, AuthenticationSession session) { record("pendingSessionResult", rc, session); }
        public void authenticateSessionResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("authenticateSessionResult", rc); }
        public void denySessionResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("denySessionResult", rc); }
        public void personalDataResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, PersonalUserData data) { record("personalDataResult", rc, data); }
        public void saveAccountInfoResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("saveAccountInfoResult", rc); }
        public void exchangePublicKeyResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("exchangePublicKeyResult", rc); }
        /// <summary>
        /// state and expiry are stored boxed; a test casts element 1 to
        /// MobileAuthAccount.ElleBexIDState and element 2 to DateTime.
        /// </summary>
        public void identityInfoResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, MobileAuthAccount.ElleBexIDState state, DateTime expiry) { record("identityInfoResult", rc, state, expiry); }
        public void receivedInfoMessage(ElleBexIDApi api, ServerInfoMessage message) { record("receivedInfoMessage", message); }
        public void serverInfoResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, ServerInfoData info) { record("serverInfoResult", rc, info); }
        public void testUserIDResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, bool exists, ServerInfoData info) { record("testUserIDResult", rc, exists, info); }
        public void privateKeyVerificationResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("privateKeyVerificationResult", rc); }
        public void authenticationFailedWithResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, int remainingAttempts) { record("authenticationFailedWithResult", rc, remainingAttempts); }
        public void updateDeviceTokenResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("updateDeviceTokenResult", rc); }
        public void frozenIdResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, string priorityCode) { record("frozenIdResult", rc, priorityCode); }
        /// <summary>
        /// Five values follow api here, so the record is { rc, codeCorrect, transactionID, email,
        /// skipEmailOTP } and skipEmailOTP is element 4.
        /// </summary>
        public void testRestorationCodeResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, bool codeCorrect, string transactionID, string email, bool skipEmailOTP) { record("testRestorationCodeResult", rc, codeCorrect, transactionID, email, skipEmailOTP); }
        public void enableRestorationResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, string code) { record("enableRestorationResult", rc, code); }
        public void getRestorationCodeResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, string code) { record("getRestorationCodeResult", rc, code); }
        public void getDevicesOfIdResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, MobileDevice[] devices) { record("getDevicesOfIdResult", rc, devices); }
        public void deleteMobileDeviceResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, MobileDevice[] devices) { record("deleteMobileDeviceResult", rc, devices); }
        public void getIDsWithOpenPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, string[] ids) { record("getIDsWithOpenPortalSessionsResult", rc, ids); }
        public void getPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc, ElleBexIDSession[] sessions) { record("getPortalSessionsResult", rc, sessions); }
        public void closePortalSessionResult(ElleBexIDApi api, ResultCodeMsg.ResultCode rc) { record("closePortalSessionResult", rc); }
    }
}
