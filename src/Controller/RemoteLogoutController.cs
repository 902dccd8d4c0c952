/*
 * Lets a user end portal sessions of their IDs in three steps. It first asks each identity server
 * in turn, one request at a time, which enabled IDs have open portal sessions. The walk moves on
 * through askNextServer, called from both the result callback and handleError, and the collected
 * accounts are then shown in idView. Picking an account asks for its password; once the server has
 * verified the decrypted private key, that identity's sessions are fetched and shown in
 * sessionView, grouped under header rows. Clicking a session sends a close request, and the shared
 * identity, privateKey and serverAPI fields carry state between these asynchronous steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.MoreTab.Options.Remote_Logout;

namespace BrariTro.Controller
{
    class RemoteLogoutController: IdentityAccessController
    {
        /// <summary>
        /// Set by the constructor to the most recently created controller; getInstance returns it.
        /// </summary>
        public static RemoteLogoutController instance;


        /// <summary>
        /// Accounts found to have open sessions, bound as the ItemsSource of idView.accountList, so
        /// row positions index into it. When none are found and no session list has been shown yet,
        /// it holds a single NoAccountProxy instead.
        /// </summary>
        List<Object> activeSessionAccounts;

        /// <summary>
        /// Enabled accounts grouped by their server. Only the first account of each group is used
        /// to query that server, so each server is asked once.
        /// </summary>
        Dictionary<IdentityServer, List<MobileAuthAccount>> serverDict;

        /// <summary>
        /// Header rows (SessionHeaderType) and ElleBexIDSession rows share this list. Click
        /// positions index into it directly, header rows included.
        /// </summary>
        List<Object> activeSessions;

        List<ElleBexIDApi> serverAPIs;

        /// <summary>
        /// Set once a close request is sent, so the next successful session fetch shows the success
        /// message and clears it.
        /// </summary>
        bool sessionClosed;

        /// <summary>
        /// Becomes true once a session list has been shown. After that, an empty account result
        /// leaves remote logout through backClicked rather than showing the empty-list entry.
        /// </summary>
        bool fromSessions;

        /// <summary>
        /// Position in serverDict of the server whose answer is awaited.
        /// </summary>
        int lastCheckedServerIndex;


        AccountsWithOpenSessionsList idView;

        PortalSessionList sessionView;

        /// <summary>
        /// Set after the first server-state alert and never cleared here, so later failing servers
        /// during this controller's life get no alert.
        /// </summary>
        bool hasShownMessage;


//  -------- Begin

        public static RemoteLogoutController getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Remembers the content shown before and registers itself as the shared instance. The
        /// argument must be a ContentControl or the cast throws.
        /// </summary>
        public RemoteLogoutController(Object container1)
        {
            container = (ContentControl)container1;
            viewBefore = container.Content;
            instance = this;

            sessionClosed = false;
            fromSessions = false;

            activeSessionAccounts = new List<Object>();
        }

        public void showRemoteLogout()
        {
            // The view is created and the fetch started on the UI thread; Invoke waits for this to
            // finish.
            container.Dispatcher.Invoke(new Action(() =>{
                idView = new AccountsWithOpenSessionsList();
                container.Content = idView;

                idView.startProgress();
                getPortalSessionsFromServers();
            }));
        }



//  -------- Get IDs with open Sessions

        public void getPortalSessionsFromServers()
        {
            // Cleared first, so a refresh after returning from the session list does not repeat
            // accounts.
            activeSessionAccounts.Clear();

            MobileAuthData mobileAuthData = MobileAuthData.getInstance();
            if (mobileAuthData != null)
            {
                // Restarts the server walk at the first entry of serverDict, which is asked right
                // below.
                lastCheckedServerIndex = 0;

				serverDict = new Dictionary<IdentityServer, List<MobileAuthAccount>>();

                int count = mobileAuthData.getEnabledIdentitiesCount();
                for (int i = 0; i < count; i++)
                {
                    MobileAuthAccount identity = mobileAuthData.getEnabledAccount(i);

                    // Accounts sharing a server land in one list; for example, three IDs on two
                    // servers give two entries.
                    if (serverDict.ContainsKey(identity.getServer()))
                    {
                        serverDict[identity.getServer()].Add(identity);
                    }
                    else
                    {
                        List<MobileAuthAccount> accounts = new List<MobileAuthAccount>();
                        accounts.Add(identity);
                        serverDict.Add(identity.getServer(), accounts);
                    }
                }

                if (serverDict.Count != 0)
                { 
				    // The first account of the first server stands for that server and is kept in
				    // identity.
				    identity = serverDict.First().Value[0];
				    newServerAPIForIdentity(identity).getIDsWithOpenPortalSessions();
                }
                else
                {
                    // With no IDs there is no server to ask, and the list says so at once.
                    askNextServer();
                }
            }
        }

        public void getPortalSessionsForIdentity()
        {
            serverAPI = newServerAPI();
            serverAPI.getPortalSessionsforIdentity(identity);
        }

        /// <summary>
        /// Each returned ID is mapped to its position among the stored accounts, and IDs not found
        /// (-1) are skipped. The walk moves to the next server only on success; a failed result
        /// code shows an alert instead.
        /// </summary>
        public override void getIDsWithOpenPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, String[] elleBexIDsWithOpenPortalSessions)
        {
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                for (int i = 0 ; i < elleBexIDsWithOpenPortalSessions.Length; i++)
                {
                    int index = MobileAuthData.getInstance().getPosition(elleBexIDsWithOpenPortalSessions[i]);
                    if (index != -1)
                    {
                        activeSessionAccounts.Add(MobileAuthData.getInstance().getEnabledAccount(index));
                    }
                }
                askNextServer();
            }
            else
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                    ElleBexIDMessages.messageContentForResultCode(resultCode));
            }
        }

        /// <summary>
        /// Walks serverDict by index. With three servers, the request for index 0 is made before
        /// the first call; the next two calls raise the index to 1 and 2, and the call after index
        /// 2 shows the list. With an empty serverDict, Count - 1 is -1, so the list is shown at
        /// once.
        /// </summary>
        void askNextServer()
        {
            if (lastCheckedServerIndex < serverDict.Count - 1)
            {
                lastCheckedServerIndex++;
                identity = serverDict.ElementAt(lastCheckedServerIndex).Value[0];
                newServerAPIForIdentity(identity).getIDsWithOpenPortalSessions();
            }
            else
            {
                // No account with open sessions was found on any server.
                if (activeSessionAccounts.Count == 0)
                {
                    idView.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!fromSessions)
                        {
                            activeSessionAccounts.Add(new NoAccountProxy());
                            idView.accountList.ItemsSource = activeSessionAccounts;
                            idView.accountList.Items.Refresh();
                            idView.stopProgress();
                        }
                        else
                        {
                            backClicked();
                        }
                    }));
                }
                else
                {
                    idView.Dispatcher.Invoke(new Action(() =>
                    {
                        idView.accountList.ItemsSource = activeSessionAccounts;
                        idView.accountList.Items.Refresh();
                        idView.stopProgress();
                    }));
                }
            }
        }



//  -------- Verify Password

        void authenticateAccount(int position)
        {
            // position comes from the account list and must point at a MobileAuthAccount row. The
            // account is kept in identity for the later steps.
            identity = (MobileAuthAccount)activeSessionAccounts[position];
            startPasswordInput((int)IdentityAccessSource.kRemoteLogoutRequest, identity.isPasscodeNumeric(), identity.getUserID(), identity.getNumericPasscodeLength(), false, null);
        }

        /// <summary>
        /// A null key means the password did not decrypt the stored key, so no request is sent and
        /// the password is asked for again. Otherwise the server checks the key and
        /// passwordVerified follows.
        /// </summary>
        public void verifyPassword(String thePassword)
        {
            privateKey = identity.decryptPrivateKey(thePassword);
            if (privateKey == null)
            {
                showWrongPassword();
                return;
            }
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            serverAPI.verifyPrivateKeyOfIdentity(identity);
        }

        public void passwordVerified()
        {
            // Invoke is synchronous, so sessionView exists before the session request goes out and
            // before its result callback uses it.
            container.Dispatcher.Invoke(new Action(() =>
            {
                sessionView = new PortalSessionList();
                sessionView.startProgress();
                container.Content = sessionView;
            }));
			
			getPortalSessionsForIdentity();
        }



//  -------- Get Portal Sessions

        public override void getPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, ElleBexIDSession[] sessions)
        {
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                // Rebuilt on every successful fetch, so rows of closed sessions disappear.
                activeSessions = new List<Object>();

                if (sessionClosed)
                {
                    sessionClosed = false;
                    container.Dispatcher.Invoke(new Action(() => {
                        MainView.getInstance().showSuccess(SecLocString.getString("ellebexid_remotelogout_message_sessionclosed")); }));
                }

                // A header row goes before a session whose ID and service pair has not appeared
                // yet. For example, A/s1, A/s1, A/s2 gives header A, A/s1, A/s1, header A, A/s2.
                for (int i = 0; i < sessions.Length; i++)
                {
                    if (!idAlreadyInList(sessions[i]))
                    {
                        activeSessions.Add(new SessionHeaderType(sessions[i].getElleBexID()));
                        activeSessions.Add(sessions[i]);
                    }
                    else
                    {
                        activeSessions.Add(sessions[i]);
                    }
                }

                container.Dispatcher.Invoke(new Action(() =>
                {
                    // With no sessions left, the screen goes back to the account list and
                    // refetches it.
                    if (activeSessions.Count != 0)
                    {
                        sessionView.sessionList.ItemsSource = activeSessions;
                        fromSessions = true;
                        sessionView.stopProgress();
                    }
                    else
                    {
                        backOnSessionListClicked();
                    }
                }));
            }
            else
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                    ElleBexIDMessages.messageContentForResultCode(resultCode));
            }
        }

        /// <summary>
        /// position indexes activeSessions and must point at a session row, not a header, or the
        /// cast throws. The request uses the key verified earlier.
        /// </summary>
        void closePortalSession(int position)
        {
            sessionView.startProgress();
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            serverAPI.closePortalSession(identity, ((ElleBexIDSession)activeSessions[position]).getSessionID());
            sessionClosed = true;
        }

        /// <summary>
        /// Compares only against session rows, skipping headers, and needs both the ID and the
        /// service ID to match.
        /// </summary>
        bool idAlreadyInList(ElleBexIDSession session)
        {
            foreach (ElleBexIDSession s in activeSessions.OfType<ElleBexIDSession>())
            {
                if (session.getElleBexID().Equals(s.getElleBexID()))
                {
                    if (session.getServiceID().Equals(s.getServiceID()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }



//  -------- Respond to Notifications

        public override void handleError(SecPKIServerAPI pkiServerAPI, String errorTitle, String message) {
            // The cast requires every error reaching this controller to come from a ElleBexIDApi.
            ElleBexIDApi.ElleBexIDTask currentTask = ((ElleBexIDApi)pkiServerAPI).getCurrentTask();
            // An error while asking a server for IDs is reported as a server-state alert, and the
            // walk goes on to the next server, so one failing server does not hold up the list.
            // Errors from other tasks get the base handling.
            if (currentTask == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetIDsWithOpenPortalSessions) {

                if (!hasShownMessage)
                {
                    String title = ElleBexIDMessages.messagesTitleForStateOfServer(server);
                    String message1 = ElleBexIDMessages.messagesContentForStateOfServer(server);
                    UIHelper.showStandardAlertWithTitle(title, message1);
                    hasShownMessage = true;
                }
                askNextServer();         
            }
            else
            {
                base.handleError(pkiServerAPI, errorTitle, message);
            }
        }

        public override void closePortalSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
            handleResultCode(resultCode, true);
        }



//  -------- Page changes

        public void cellClicked(Tabs.ElleBexIDTab.UserIDWithSession cell)
        {
            // SelectedIndex is the clicked row's position in activeSessionAccounts.
            int position = idView.accountList.SelectedIndex;
            authenticateAccount(position);
        }

        public void sessionClicked(object sender)
        {
            // The clicked element's DataContext is the bound row object. Its index among the list
            // items equals its index in activeSessions, header rows counted.
            var item = (sender as FrameworkElement).DataContext;
            var index = sessionView.sessionList.Items.IndexOf(item);
            closePortalSession(index);
        }

        /// <summary>
        /// Also reached when the session list comes back empty. Shows the account list again and
        /// restarts the server walk.
        /// </summary>
        public void backOnSessionListClicked()
        {
            container.Dispatcher.Invoke(new Action(() =>
            {
                container.Content = idView;

                idView.startProgress();
                getPortalSessionsFromServers();
            }));
        }

        /// <summary>
        /// Hands control back to the More tab.
        /// </summary>
        public override void backClicked()
        {
            Tabs.MoreTab.MoreTab.getInstance().backFromRemoteLogout();
        }
    }
}
