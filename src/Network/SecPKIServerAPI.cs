/*
 * Runs request/response exchanges with a PKI server on behalf of a subclass that builds and
 * handles the concrete messages. An outgoing message is DER-encoded, gzipped, kept in
 * currentDERMessage and posted over HTTPS. If the post throws or returns an error status, the same
 * bytes go out through the ServerPort's TCP channel instead. Replies from either path enter
 * receivedMessage, which gunzips them, DER-decodes them, checks the header and body layout and
 * passes the result through createMessage and handleMessage. ServerPort callbacks drive the
 * PKITaskState machine in changedState, and handleError may resend once to a derived fallback
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Net.Http.Headers;
using BrariTro.Storage;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.SecPKIServer;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Network
{

    /// <summary>
    /// Acts as the ServerPortListener of its own ServerPort: both the constructor and setServerPort
    /// register this object with the port.
    /// </summary>
    public abstract class SecPKIServerAPI : ServerPortListener
    {
        /// <summary>
        /// currentTask equal to this value means no task. isBusy checks only currentTask, and
        /// neither stopTask nor taskEnded resets it, so subclasses must set and clear it
        /// themselves.
        /// </summary>
        public const int kPKIApiTaskNone = 0;
        /// <summary>
        /// Positions in the outer message sequence, as read by createMessageObject: the header is
        /// at 0 and the body at 1.
        /// </summary>
        public const int kMessageHeaderIx = 0;
        public const int kMessageBodyIx = 1;

        /// <summary>
        /// Positions inside the header sequence: the enumerated type ID is at 0 and the integer
        /// version at 1.
        /// </summary>
        public const int kTypeIDIx = 0;
        public const int kVersionIx = 1;

        /// <summary>
        /// changedState advances a task from TaskStarted to Connected, then MsgSent, then
        /// ResultReceived as port events arrive. stopTask passes through TaskStopped before
        /// taskEnded returns the task to Idle.
        /// </summary>
        public enum PKITaskState
        {
            kTaskStateIdle,
            kTaskStateTaskStarted,
            kTaskStateConnected,
            kTaskStateMsgSent,
            kTaskStateChallengeResponseSent,
            kTaskStateResultReceived,
            kTaskStateTaskStopped
        }

        /// <summary>
        /// Receives taskEnded, stateChanged and handleError calls. It is dereferenced without a
        /// null check, so it must be set with setPKIListener before any task runs.
        /// </summary>
        private SecPKIServerAPIListener apilistenerdelegate;

        protected int currentTask;
        protected PKITaskState currentState;

        private ServerPort serverPort;
        private string hostAddress;
        private int portNumber;
        private string fallbackHostAddress;

        /// <summary>
        /// Holds the gzipped bytes of the last outgoing message, kept for the TCP resend and for a
        /// fallback retry. changedState clears it once the port reports the message sent.
        /// handleError clears it after one fallback attempt, which stops any further retries.
        /// </summary>
        private byte[] currentDERMessage;
        /// <summary>
        /// The constructor sets this to true. handleError tries the fallback host only while it is
        /// true.
        /// </summary>
        protected bool useFallbackServer;

        public string getHostAddress()
        {

            return hostAddress;
        }

        public int getPortNumber()
        {
            return portNumber;
        }


        public void setPKIListener(SecPKIServerAPIListener l)
        {
            apilistenerdelegate = l;
        }

        /// <summary>
        /// Creates its own ServerPort to the primary host, with this object as its listener.
        /// setServerPort can replace that port later.
        /// </summary>
        public SecPKIServerAPI(string hostAddress, int portNumber)
        {
            this.hostAddress = hostAddress;
            this.portNumber = portNumber;
            this.useFallbackServer = true;

            currentTask = kPKIApiTaskNone;
            currentState = PKITaskState.kTaskStateIdle;

            serverPort = new ServerPort(hostAddress, portNumber, this);
        }

        /// <summary>
        /// Registers this object with the new port so the port's events arrive here rather than at
        /// a previous listener.
        /// </summary>
        public void setServerPort(ServerPort theServerPort)
        {
            this.serverPort = theServerPort;
            serverPort.setServerPortListener(this);
        }

        public bool isBusy()
        {
            return (currentTask != kPKIApiTaskNone);
        }

        /// <summary>
        /// Acts only while a task is active, so a second call does nothing. It sets TaskStopped
        /// first so that taskEnded sees a non-idle state and runs its cleanup.
        /// </summary>
        public void stopTask()
        {
            if ((currentState != PKITaskState.kTaskStateIdle) && (currentState != PKITaskState.kTaskStateTaskStopped))
            {
                currentState = PKITaskState.kTaskStateTaskStopped;
                taskEnded();
            }
        }

        /// <summary>
        /// The non-idle guard means the port is disconnected and the listener is told at most once
        /// per task. The state becomes Idle before the listener is called.
        /// </summary>
        public void taskEnded()
        {
            if (currentState != PKITaskState.kTaskStateIdle)
            {
                currentState = PKITaskState.kTaskStateIdle;
                serverPort.disconnect();
                apilistenerdelegate.taskEnded(this);
            }
        }

        /// <summary>
        /// As an async void method it returns to the caller at the first await, and callers cannot
        /// await it or observe its failures. The DER encoding is gzipped in memory and stored in
        /// currentDERMessage before the HTTPS post.
        /// </summary>
        public async void sendMessageAsync(MobileDeviceMessage message)
        {
            byte[] derMessage = message.getASNMessage().getEncoded();

            try
            {            
                //Compress data
                
                MemoryStream output = new MemoryStream();
                GZipStream gzipStream = new GZipStream(output, CompressionMode.Compress);

                gzipStream.Write(derMessage, 0, derMessage.Length);
                gzipStream.Flush();
                // Closing the gzip stream writes the final compressed block and trailer, so output
                // holds a complete gzip stream only after this call. MemoryStream.ToArray still
                // works after the underlying stream has been closed.
                gzipStream.Close();

                currentDERMessage = output.ToArray();
            }
            catch (Exception e)
            {
                Log.write("SecPKIServerAPI : sendMessage could not gzip the DER message: " + e.Message);
            }

            // The stored field is posted, not a local copy, so every TCP fallback below resends
            // exactly the same bytes.
            await sendHttpPostAsync(currentDERMessage);
            
        }


        /// <summary>
        /// Sends the compressed DER encoded message to the server with an https request. If the request fails, the message is sent using the old protocol.
        /// </summary>
        /// <param name="derMessage"></param>
        private async Task sendHttpPostAsync(byte[] derMessage)
        {
            // Proxy Settings for HttpClient
            HttpClient elleBexIdMobileHttpClient = null;

            // Autodetect proxy
            if (InternalStorage.getInstance().getProxyUsage() == 1)
            {
                // A proxy usage of 1 means auto-detection through ServerPort. A value of 2 means
                // manual settings with the stored host, port, user and password. Any other value,
                // or 2 with no stored host, gives a direct connection.
                Log.write("Connecting to HTTP server using auto detect proxy settings");
                WebProxy proxy = serverPort.autoDetectWebProxy();
                elleBexIdMobileHttpClient = new HttpClient(new HttpClientHandler { Proxy = proxy });
            }
            // Manual proxy Settings
            else if (InternalStorage.getInstance().getProxyUsage() == 2 && InternalStorage.getInstance().getProxyHost() != null)
            {
                Log.write("Connecting to HTTP server using manual proxy settings");

                string proxyHost = InternalStorage.getInstance().getProxyHost();
                int proxyPort = InternalStorage.getInstance().getProxyPort();
                string proxyUser = InternalStorage.getInstance().getProxyUser();
                string proxyPassword = InternalStorage.getInstance().getProxyPassword();

                WebProxy proxy = serverPort.createWebProxy(proxyHost, proxyPort, proxyUser, proxyPassword);
                elleBexIdMobileHttpClient = new HttpClient(new HttpClientHandler { Proxy = proxy });
            }
            else
            {
                Log.write("Connecting to HTTP server using no proxy");
                elleBexIdMobileHttpClient = new HttpClient();
            }

            // The using block disposes the client on every exit, including the early return after
            // the TCP fallback.
            using (elleBexIdMobileHttpClient)
            {

                byte[] httpResponseBytes;
                HttpResponseMessage response;

                try
                {

                    //Validate the server certificate
                    ServicePointManager.ServerCertificateValidationCallback += ServerPort.ValidateServerCertificate;

                    //ElleBexID API url
                    elleBexIdMobileHttpClient.BaseAddress = new Uri("https://" + serverPort.getHostAddress() + ":" + serverPort.getPortNumber());

                    //Clear Accept
                    elleBexIdMobileHttpClient.DefaultRequestHeaders.Accept.Clear();

                    //Set Accept type ( gzip )
                    MediaTypeWithQualityHeaderValue contentType = new MediaTypeWithQualityHeaderValue("application/gzip");
                    // The same media type, with its ellebexmobile=v1 parameter, is sent as both
                    // Accept and Content-Type.
                    contentType.Parameters.Add(new NameValueHeaderValue("ellebexmobile", "v1"));

                    elleBexIdMobileHttpClient.DefaultRequestHeaders.Accept.Add(contentType);

                    ByteArrayContent content = new ByteArrayContent(derMessage);
                    content.Headers.ContentType = contentType;
                    // The Content-Length is set explicitly to the compressed size of the body.
                    content.Headers.ContentLength = derMessage.Length;

                    //Send HttpPost Message Request
                    var httpPostTask = elleBexIdMobileHttpClient.PostAsync("/ElleBexAppApi", content);

                    // Awaiting first means the Result read below does not block. Connection and
                    // TLS failures surface here and go to the catch. The response body, however,
                    // is then read synchronously through Result.
                    await httpPostTask;

                    // get HTTP response
                    response = httpPostTask.Result;

                    // read as bytes
                    httpResponseBytes = response.Content.ReadAsByteArrayAsync().Result;

                }
                catch (Exception e)
                {
                    // Any exception up to reading the body resends the stored bytes through the
                    // port's TCP path and returns, which skips the response checks below.
                    Log.write("The ElleBex ID request via HTTP throw an exception. Will try to send the request using the old protocol. The HTTP error was:" + e.Message);
                    // send old tcp message to server. if tcpPKIFallback is activated an fallback server will be used to send the message --> fallback is done within the method "handle error"
                    this.serverPort.sendMessage(this.currentDERMessage);

                    return;
                }

                // There are three outcomes here. A successful, non-empty body is parsed. An error
                // status is resent over TCP. A successful but empty body is only logged, with no
                // listener call and no TCP retry.
                if (httpResponseBytes.Length > 0 && response.IsSuccessStatusCode)
                {
                    try
                    {
                        // Passing null as the port makes receivedMessage rethrow decode and
                        // handling failures instead of calling handleError. Those failures then
                        // reach the catch below and trigger a TCP resend.
                        receivedMessage(null, httpResponseBytes);
                    }
                    catch(Exception e)
                    {
                        Log.write("The ElleBex ID request via HTTP throw an exception. Will try to send the request using the old protocol. The HTTP error was:" + e);
                        // send old tcp message to server. if tcpPKIFallback is activated an fallback server will be used to send the message --> fallback is done within the method "handle error"
                        this.serverPort.sendMessage(this.currentDERMessage);
                    }
                }
                else if (!response.IsSuccessStatusCode)
                {
                    Log.write("The ElleBex ID request via HTTP failed. Will try to send the request using the old protocol. The HTTP error was:" + response.ReasonPhrase);
                    // send old tcp message to server. if tcpPKIFallback is activated an fallback server will be used to send the message --> fallback is done within the method "handle error"
                    this.serverPort.sendMessage(this.currentDERMessage);

                }
                else
                {
                    Log.write("The ElleBex ID request returned an empty response.");
                }
            }




        }



        /// <summary>
        /// Expects SEQUENCE { header SEQUENCE { ENUMERATED typeID, INTEGER version }, body SEQUENCE
        /// }. At the first mismatch it logs and returns null; otherwise it hands the type, version
        /// and body to the subclass's createMessage.
        /// </summary>
        private MobileDeviceMessage createMessageObject(ASNSequenceOrSet asnMsgSequence)
        {
            ASNSequenceOrSet asnMsgHdrSequence;
            ASNSequenceOrSet asnMsgBodySequence;
            int typeID;
            int version;

            ASNObject asnObj = asnMsgSequence.getComponentAt(kMessageHeaderIx);
            // check if CASNSequenceOrSet

            if (asnObj is ASNSequenceOrSet)
            {
                asnMsgHdrSequence = (ASNSequenceOrSet)asnObj;
            }
            else
            {
                Log.write("SecPKIServerAPI : createMessageObject: Message header is not an ASNSequence");
                return null;
            }

            ASNObject asnObj2 = asnMsgHdrSequence.getComponentAt(kTypeIDIx);

            if (asnObj2 is ASNEnumerated)
            {
                typeID = ((ASNEnumerated)asnObj2).getValue().intValue();
            }
            else
            {
                Log.write("SecPKIServerAPI : createMessageObject: Message type ID is not an ASNEnumerated");
                return null;
            }

            ASNObject asnObj3 = asnMsgHdrSequence.getComponentAt(kVersionIx);

            if (asnObj3 is ASNInteger)
            {
                version = ((ASNInteger)asnObj3).getValue().intValue();
            }
            else
            {
                Log.write("SecPKIServerAPI : createMessageObject: Message version is not an ASNInteger");
                return null;
            }

            ASNObject asnObj4 = asnMsgSequence.getComponentAt(kMessageBodyIx);

            if (asnObj4 is ASNSequenceOrSet)
            {
                asnMsgBodySequence = (ASNSequenceOrSet)asnObj4;
            }
            else
            {
                Log.write("SecPKIServerAPI : createMessageObject: Message body is not an ASNSequence");
                return null;
            }


            return createMessage(typeID, version, asnMsgBodySequence);
        }

        /// <summary>
        /// Decompresses, decodes and dispatches one reply. A null theServerPort marks the HTTP
        /// path, where failures are rethrown to the caller. With a port, failures go to handleError
        /// with a generic connection message. Every path that does not throw returns
        /// message.Length.
        /// </summary>
        public int receivedMessage(ServerPort theServerPort, byte[] message)
        {

            if (message == null)
            {
                Log.write("SecPKIServerAPI receivedMessage with message==null");
            }
            else
            {
                Log.write("SecPKIServerAPI receivedMessage with message of length " + message.Length);
            }

            // Uncompress Message 
            MemoryStream input = new MemoryStream(message);
            // create byte buffer for uncompressed data
            int uncompLength = 0, readLength = 1024;
            // The decompressed size is not known in advance, so the output is collected as a list
            // of chunks while uncompLength counts the total bytes.
            List<byte[]> readBytes = new List<byte[]>();
            byte[] uncompressed = null;


            // create GZip-Stream and decompress data into byte buffer
            GZipStream myStream = null;
            try
            {
                // Constructing the stream reads no data, so a corrupt gzip payload usually shows
                // up as an exception from Read below rather than here.
                myStream = new GZipStream(input, CompressionMode.Decompress);
            }
            catch (Exception e)
            {
                Log.write("SecPKIServerAPI : receivedMessage: Exception 1: " + e.ToString());

                // handle invalid message
                if (message == null)
                {
                    Log.write("SecPKIServerAPI receivedMessage with null array");
                }
                else
                {
                    Log.write("SecPKIServerAPI receivedMessage with length " + message.Length + "\n" + StringUtil.byteArrayToString(message, 64, 8));
                }
                if (theServerPort == null)
                {
                    throw e;
                }
                else
                {
                    handleError(theServerPort, "Connection Error", "Connection was interrupted. Please try again.");
                }
                return message.Length;
            }


            // readLength starts at 1024, so the loop runs at least once. It ends when Read returns
            // 0 at the end of the decompressed data.
            while (readLength != 0)
            {
                byte[] buffer = new byte[1024];
                try 
                {
                    readLength = myStream.Read(buffer, 0, 1024);
                } 
                catch (Exception e) 
                {
                    Log.write("SecPKIServerAPI : receivedMessage: Exception 2: " + e.ToString());
        
                    // handle invalid message
                    if (message == null) 
                    {
                        Log.write("SecPKIServerAPI receivedMessage with null array");
                    }
                    else
                    {
                        Log.write("SecPKIServerAPI receivedMessage with length " + message.Length + "\n" + StringUtil.byteArrayToString(message, 64, 8));
                    }
                    if (theServerPort == null)
                    {
                        throw e;
                    }
                    else
                    {
                        readLength = 0;
                        handleError(theServerPort, "Connection Error", "Connection was interrupted. Please try again.");
                    }
                        
                    return message.Length;
                }

                if (readLength != 0)
                {
                    uncompLength += readLength;
                    // store read data in array with length readLength
                    if (readLength == buffer.Length)
                    {
                        // store full buffer
                        readBytes.Add(buffer);
                    }
                    else
                    {
                        // store only part of the buffer
                        byte[] dataBuffer = new byte[readLength];
                        Array.Copy(buffer, 0, dataBuffer, 0, dataBuffer.Length);
                        readBytes.Add(dataBuffer);
                    }
                }



            }

            // combine byte buffers to one uncompressed byte array
            uncompressed = new byte[uncompLength];
            // For example, reads of 1024, 1024 and 452 bytes give an uncompLength of 2500. The
            // loop then copies the chunks to positions 0, 1024 and 2048.
            int position = 0;

            for (int i = 0; i < readBytes.Count; i++)
            {
                // The chunk lengths add up to uncompLength, so the remaining count is never
                // smaller than the current chunk and Math.Min always picks the chunk length. In
                // the example above, the third chunk has 452 remaining and is 452 long.
                Array.Copy(readBytes[i], 0, uncompressed, position, Math.Min(readBytes[i].Length, uncompLength));
                position += readBytes[i].Length;
                uncompLength -= readBytes[i].Length;
            }


            if (uncompressed != null)
            {
                try
                {
                    // use the uncompressed copy instead of reading from the stream
                    ASNObject asnObj = DER.decode(uncompressed);

                    // A top-level object that is not a sequence is only logged. handleMessage is
                    // not called and handleError is not reached.
                    if (!(asnObj is ASNSequenceOrSet))
                    {
                        Log.write("SecPKIServerAPI : receivedMessage: Message Sequence is not of type ASNSequenceOrSet");
                    }
                    else
                    {
                        // When a layout check fails, createMessageObject returns null, and that
                        // null still goes to handleMessage.
                        MobileDeviceMessage msg = createMessageObject((ASNSequenceOrSet)asnObj);

                        handleMessage(msg);
                    }
                }
                catch (Exception e)   
                {
                    // This catch covers DER decode errors as well as exceptions thrown by the
                    // subclass's createMessage and handleMessage.
                    Log.write("SecPKIServerAPI : receivedMessage Exception 3: " + e.ToString());

                    // handle invalid message
                    if (message == null)
                    {
                        Log.write("SecPKIServerAPI receivedMessage with null array");
                    }
                    else
                    {
                        Log.write("SecPKIServerAPI receivedMessage with length " + message.Length + "\n" + StringUtil.byteArrayToString(message, 64, 8));
                    }
                    if (theServerPort == null)
                    {
                        throw e;
                    }
                    else
                    {
                        handleError(theServerPort, "Connection Error", "Connection was interrupted. Please try again.");
                    }
                }
            }

            return message.Length;
        }

        /// <summary>
        /// newTaskState keeps the state from before the switch. The listener gets stateChanged only
        /// if the state changed, with the current state first and the previous one second. An abort
        /// runs after that notification.
        /// </summary>
        public void changedState(ServerPort theServerPort, ServerPort.ServerPortState newState, ServerPort.ServerPortState oldState)
        {
            Log.write("SecPKIServerAPI changedState " + newState.ToString("G"));
            PKITaskState newTaskState = this.currentState;
            bool abortCurrentTask = false;
            switch (newState)
            {
                case ServerPort.ServerPortState.stateConnected:
                    if (currentState == PKITaskState.kTaskStateTaskStarted)
                    {
                        currentState = PKITaskState.kTaskStateConnected;
                    }
                    break;

                case ServerPort.ServerPortState.stateMessageSent:
                    if (currentState == PKITaskState.kTaskStateConnected)
                    {
                        currentState = PKITaskState.kTaskStateMsgSent;
                        // Clearing the stored message here means a later handleError will not
                        // resend it to the fallback host once the port has reported a send.
                        currentDERMessage = null;
                        serverPort.receiveData();
                    }
                    else if (currentState == PKITaskState.kTaskStateChallengeResponseSent)
                    {
                        // After a challenge response the port only listens again. The task state
                        // stays the same.
                        currentDERMessage = null;
                        serverPort.receiveData();
                    }
                    break;

                case ServerPort.ServerPortState.stateMessageReceived:

                    if (currentState == PKITaskState.kTaskStateMsgSent)
                    {
                        currentState = PKITaskState.kTaskStateResultReceived;
                    }
                    break;
                case ServerPort.ServerPortState.stateNoMessageReceived:
                    // If the connection ends before a result was recorded, the listener gets a
                    // network error. In either case an active task is then aborted.
                    if (currentState != PKITaskState.kTaskStateResultReceived)
                    {
                        apilistenerdelegate.handleError(this, SecLocString.getString("network_error"), SecLocString.getString("server_connection_closed"));
                    }
                    abortCurrentTask = (currentState != PKITaskState.kTaskStateIdle) && (currentState != PKITaskState.kTaskStateTaskStopped);
                    break;

                case ServerPort.ServerPortState.stateNotConnected:
                    abortCurrentTask = (currentState != PKITaskState.kTaskStateIdle) && (currentState != PKITaskState.kTaskStateTaskStopped);
                    break;

                case ServerPort.ServerPortState.stateServerCertRejected:
                    // These errors go through handleError, which tries the fallback host only when
                    // the port is in the connecting or can't-connect state.
                    handleError(theServerPort, SecLocString.getString("server_certificate_rejected"), SecLocString.getString("the_certificate_received_from_server_is_untrustworthy_"));
                    break;

                case ServerPort.ServerPortState.stateUnknownHost:
                    handleError(theServerPort, SecLocString.getString("ellebexid_authentication_label_unknownserver"), "The Server was not found.");
                    break;

                case ServerPort.ServerPortState.stateCantConnectToHost:
                    // Null title and message make handleError use its default network-error texts,
                    // after it has had the chance to try the fallback host.
                    handleError(theServerPort, null, null);
                    break;
            }
            if (newTaskState != currentState)
            {
                apilistenerdelegate.stateChanged(this, currentTask, currentState, newTaskState);
            }
            if (abortCurrentTask)
            {
                stopTask();
            }
        }

        /// <summary>
        /// The fallback host is tried only when all of these hold: the port is connecting or cannot
        /// connect, a message is stored, the failing port's host is the primary host, and
        /// useFallbackServer is true. A fallback port has a different host, so a failure there is
        /// reported instead of retried.
        /// </summary>
        public void handleError(ServerPort theServerPort, string title, string message)
        {
            Log.write("SecPKIServerAPI handleError: " + title + " - " + message);
            bool unknownServerErrorAbort = false;
            if ((theServerPort.getState() == ServerPort.ServerPortState.stateConnecting) || (theServerPort.getState() == ServerPort.ServerPortState.stateCantConnectToHost))
            {
                if ((currentDERMessage != null) && theServerPort.getHostAddress().Equals(hostAddress) && (useFallbackServer == true))
                { // use secondary server
                  // try fallback host

                    int cutIndex = hostAddress.IndexOf('.');
                    if (cutIndex > 0)
                    {
                        if (hostAddress.ElementAt(cutIndex - 1) == '1')
                        {
                            fallbackHostAddress = hostAddress.Substring(0, cutIndex - 1) + '2' + hostAddress.Substring(cutIndex);
                        }
                        else
                        {
                            fallbackHostAddress = hostAddress.Substring(0, cutIndex) + '2' + hostAddress.Substring(cutIndex);
                        }
                    }
                    if (fallbackHostAddress != null)
                    {
                        // Replaces the serverPort field with a port to the fallback host on the
                        // same port number and resends the stored bytes. Later events then come
                        // from this new port.
                        serverPort = new ServerPort(fallbackHostAddress, portNumber, this);
                        serverPort.sendMessage(currentDERMessage);
                        unknownServerErrorAbort = true;
                        Log.write("SecPKIServerAPI : Using Fallbackserver: " + fallbackHostAddress + ":" + portNumber);
                    }
                    currentDERMessage = null;
                }
            }
            // The listener hears about the error unless a fallback send was just started. Null
            // title or message fall back to the default network-error texts.
            if ((fallbackHostAddress == null) || (unknownServerErrorAbort == false))
            {
                apilistenerdelegate.handleError(this, ((title != null) ? title : SecLocString.getString("network_error")), ((message != null) ? message : SecLocString.getString("cant_connect_to_server")));
            }
        }

        /// <summary>
        /// Subclass hook that builds a concrete message from the type ID, version and body
        /// sequence. Its result, null included, is passed unchanged to handleMessage.
        /// </summary>
        public abstract MobileDeviceMessage createMessage(int typeID, int versionNumber, ASNSequenceOrSet msgBody);

        /// <summary>
        /// Receives the result of createMessageObject. It can be null when the reply's layout
        /// checks fail or when createMessage returns null.
        /// </summary>
        public abstract void handleMessage(MobileDeviceMessage message);
    }
}
