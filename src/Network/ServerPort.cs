/*
 * Manages a single TLS connection over TCP to one host and port, either direct or through an HTTP
 * proxy found automatically or taken from stored settings, and reports each state change to a
 * ServerPortListener. sendMessage stores the payload and then either starts a background connect,
 * which sends the payload after the handshake, or writes it at once on an open stream. receiveData
 * reads on a background task and appends the bytes to dataReceived. It then hands that buffer to
 * the listener repeatedly, and each call returns how many bytes one message used, until the buffer
 * is used up. The background tasks all work on the shared state, payload, buffer and stream
 * fields.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;
using System.Net;
namespace BrariTro.Network
{
	public class ServerPort
	{
		public enum ServerPortState
		{
			stateNotConnected,
			stateConnecting,
			stateConnected,
			stateDisconnecting,
			stateVerifyServerCert,
			stateServerCertAccepted,
			stateServerCertRejected,
			stateSendingData,
			stateMessageSent,
			stateReceivingData,
			stateMessageReceived,
			stateNoMessageReceived,
			stateUnknownHost,
			stateCantConnectToHost
		}

		public enum SecNetworkErrorCode
		{
			NoError,
			ServerNotAvailableError,
			NetworkNotAvailableError,
			ServerCertificateRejectedError
		}

		/// <summary>
		/// Gets changedState for every transition and receivedMessage for every message split out
		/// of dataReceived; changeState calls it with no null check.
		/// </summary>
		private ServerPortListener spdelegate;

		/// <summary>
		/// Changed only through changeState, except for the initial value set in the constructor.
		/// </summary>
		private ServerPort.ServerPortState state;

		private string hostAddress;

		private int portNumber;

		private StreamWriter outputStream;

		private Stream inputStream;
		
		private TcpClient client;

		/// <summary>
		/// Pending payload, kept across a background connect and cleared after sendDataSync writes
		/// it.
		/// </summary>
		private byte[] dataToSend;

		/// <summary>
		/// Collects bytes across receiveDataSync calls until messageReceived hands them to the
		/// listener.
		/// </summary>
		private byte[] dataReceived;

		private Stream stream; //reading and writing from this stream

		/// <summary>
		/// The initial state is assigned directly, so the listener gets no changedState call for
		/// it.
		/// </summary>
		public ServerPort(string theHostAddress, int thePortNumber, ServerPortListener listener)
		{
			this.hostAddress = theHostAddress;
			this.portNumber = thePortNumber;
			this.spdelegate = listener;
			this.state = ServerPort.ServerPortState.stateNotConnected;
		}

		public void setServerPortListener(ServerPortListener listener)
		{
			this.spdelegate = listener;
		}

		/// <summary>
		/// The message is kept until sent. When not yet connected, or while connecting, connectSync
		/// sends it after the handshake succeeds. A connection that failed or was closed is opened
		/// anew.
		/// </summary>
		public void sendMessage(byte[] message)
		{
			this.dataToSend = message;
			if (this.state == ServerPort.ServerPortState.stateConnecting)
			{
				return;
			}
			if (this.state == ServerPort.ServerPortState.stateNotConnected || this.stream == null || !this.stream.CanWrite)
			{
				this.connect();
				return;
			}
			// The write runs on a background task, so sendMessage returns before any data is
			// written.
			this.sendData();
		}

		//verify the certificate of the server with our pinned certificate
		public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			//check if app is for blackberry, if yes use self pinning, if not use normal method
			if (ElleBexerAppProperties.isBB())
			{
				//SELF PINNING adjust to your certificate fingerprint
				//this should be used in the "production" environment
				string certFingerPrint = certificate.GetCertHashString();

				// When isBB() holds, the SHA-1 hash string of the server certificate must equal
				// one of these two values, or validation fails before the policy errors are even
				// checked.
				if (certFingerPrint.Equals("6A95455ECFBAB6E9A18270627F7BC55C30768E36")
					||
					certFingerPrint.Equals("385A92887FFEA8EA5C7A1FEE29F4CEF2878F80E2"))
				{
					Log.write("Certificate equals the pinned one");

				}
				else
				{
					Log.write("Certificate doesn't equal the pinned one:" + certFingerPrint);
					return false;
				}
			}


			// A pinned certificate still passes only when the platform reports no chain or name
			// errors.
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			Log.write("Certificate error: " + sslPolicyErrors);

			return false;
		}

		private void connect()
		{
			// The task is not returned, so the caller learns the outcome only through listener
			// state changes.
			Task.Factory.StartNew(() =>
			{
				this.connectSync();
			});
		}

		public void disconnect()
		{
			Task.Factory.StartNew(() =>
			{
				this.disconnectSync();
			});
		}

		private void connectSync()
		{
			// Any earlier state, including a failure state, closes the old writer and client
			// first.
			if (this.state != ServerPort.ServerPortState.stateNotConnected)
			{
				this.disconnectSync();
			}
			try
			{
				this.changeState(ServerPort.ServerPortState.stateConnecting);
				// Stored proxy usage 1 means auto detect, 2 with a stored host means manual proxy,
				// and any other value means a direct connection.
				if (BrariTro.Storage.InternalStorage.getInstance().getProxyUsage() == 1)
				{	//auto detect
					Log.write("Connecting to server using auto detect proxy settings");
					this.client = createTCPClient(this.hostAddress, this.portNumber, autoDetectWebProxy());
				}
				else if (BrariTro.Storage.InternalStorage.getInstance().getProxyUsage() == 2 && BrariTro.Storage.InternalStorage.getInstance().getProxyHost() != null)
				{	//use manual proxy
					Log.write("Connecting to server using manual proxy settings");
					WebProxy webProxy = createWebProxy(BrariTro.Storage.InternalStorage.getInstance().getProxyHost()
					                                   , BrariTro.Storage.InternalStorage.getInstance().getProxyPort()
					                                   , BrariTro.Storage.InternalStorage.getInstance().getProxyUser()
					                                   , BrariTro.Storage.InternalStorage.getInstance().getProxyPassword());
					this.client = createTCPClient(this.hostAddress, this.portNumber, webProxy);
				}
				else
				{	// no proxy
					Log.write("Connecting to server using no proxy");
					this.client = new TcpClient(this.hostAddress, this.portNumber);
				}
				// Only the proxy path can yield null here, when tunnelling fails; the direct
				// TcpClient constructor throws SocketException instead, which ends in
				// stateUnknownHost.
				if (this.client == null)
				{
					this.changeState(ServerPort.ServerPortState.stateCantConnectToHost);
					return;
				}

				RemoteCertificateValidationCallback certCall = new RemoteCertificateValidationCallback(ValidateServerCertificate);
				// With true as the second argument, disposing the SslStream leaves the inner
				// network stream open; the pinning callback decides whether the server certificate
				// is accepted.
				this.stream = new SslStream(this.client.GetStream(), true, certCall, null);

			    var sslStream = (SslStream) stream;

                // The host address is the TLS target name; a rejected certificate raises
                // AuthenticationException and ends in stateServerCertRejected.
                sslStream.AuthenticateAsClient(this.hostAddress);
                // Reads block for at most 10 seconds, and a timeout reaches receiveDataSync as an
                // IOException.
                this.stream.ReadTimeout = 10000;
				this.outputStream = new StreamWriter(this.stream);

				this.changeState(ServerPort.ServerPortState.stateConnected);
				// A payload stored by sendMessage during the connect is sent now.
				if (this.dataToSend != null && this.dataToSend.Length != 0)
				{
					this.sendData();
				}
			}
			catch (SocketException)
			{
				this.changeState(ServerPort.ServerPortState.stateUnknownHost);
			}
			catch (AuthenticationException)
			{
				this.changeState(ServerPort.ServerPortState.stateServerCertRejected);
			}
			catch (IOException)
			{
				this.changeState(ServerPort.ServerPortState.stateCantConnectToHost);
			}
		}

		/// <summary>
		/// Closing outputStream also closes the SslStream it wraps, so stream keeps a closed stream
		/// whose CanWrite is false and the next sendMessage reconnects. The state is left as it
		/// was.
		/// </summary>
		private void disconnectSync()
		{
			if (this.inputStream != null)
			{
				this.inputStream.Close();
				this.inputStream = null;
			}
			if (this.outputStream != null)
			{
				this.outputStream.Close();
				this.outputStream = null;
			}
			if (this.client != null)
			{
				this.client.Close();
				this.client = null;
			}
		}

		private void sendData()
		{
			Task.Factory.StartNew(() =>
			{
				this.sendDataSync();
			});
		}

		/// <summary>
		/// Flushing pushes the payload through the TLS layer before stateMessageSent is reported. A
		/// write failure is not caught here, so dataToSend stays set.
		/// </summary>
		private void sendDataSync()
		{

			this.stream.Write(this.dataToSend, 0, this.dataToSend.Length);
			this.stream.Flush();

			this.changeState(ServerPort.ServerPortState.stateMessageSent);
			this.dataToSend = null;
		}

		public void receiveData()
		{
			// The continuation runs whatever the read returned, so any bytes already in
			// dataReceived are still handed to the listener after a failed or empty read.
			Task.Factory.StartNew(() =>
			{
				return this.receiveDataSync();
			}).ContinueWith(delegate(Task t)
			{
				this.messageReceived();
			});
		}

		/// <summary>
		/// Returns true only when at least one byte arrived. If there is no stream, the result
		/// stays false and the state stays stateReceivingData.
		/// </summary>
		private bool receiveDataSync()
		{
			bool result = false;
			try
			{
				this.changeState(ServerPort.ServerPortState.stateReceivingData);
				if (this.stream != null)
				{
					Log.write("received message stream != null");
					
					//in case we didnt get everything at once, we receive more
					int receivecount = 0;
					int bytesread = 0;
					List<byte[]> datalist = new List<byte[]>();
					
					// Reads in 1024-byte chunks. The loop ends at the end of the stream, or when a
					// chunk that is not 512 bytes long ends in a zero byte.
					while (receivecount != -1)
					{
						byte[] tempdata = new byte[1024];
						// Read returns 0 at end of stream, which becomes the -1 marker that ends
						// the loop.
						receivecount = this.stream.Read(tempdata, 0, 1024);
						if (receivecount == 0)
						{
							receivecount = -1;
						}

						if (receivecount != -1)
						{
							bytesread += receivecount;
							// Full chunks are kept as they are and shorter reads are trimmed, so
							// the list holds only received bytes.
							if (receivecount == tempdata.Length)
							{
								datalist.Add(tempdata);
							}
							else
							{
								//we didnt read enough bytes to fill the tempdata array, so copy the rest
								byte[] written = new byte[receivecount];
								Array.Copy(tempdata, 0, written, 0, written.Length);
								datalist.Add(written);
							}
							// For example, reads of 1024 and then 300 bytes ending in 0 stop the
							// loop with bytesread at 1324, and a single read of 300 such bytes at 300.
							byte[] tempLastpart = datalist[datalist.Count - 1];
							if(tempLastpart.Length != 512 && tempLastpart[tempLastpart.Length-1] == 0)
							{
								//we got last part
								receivecount = -1;
							}
						}
						
					}

					if (bytesread > 0)
					{
						Log.write(bytesread + " bytes were read");
						result = true;
						int datalistCounter = 0;
						//combine all read bytes into one byte array.
						if (this.dataReceived == null)
						{
							// With no earlier bytes, the buffer is sized exactly to this batch.
							this.dataReceived = new byte[bytesread];
						}
						else
						{
							//combine the old dataReceived array with the new
							byte[] newdata = new byte[dataReceived.Length + bytesread];
							Array.Copy(dataReceived, 0, newdata, 0, dataReceived.Length);
							datalistCounter = dataReceived.Length;
							dataReceived = newdata;
						}
						
						//add all read bytes together
						for (int i = 0; i < datalist.Count;i++ )
						{
							// bytesread counts down the bytes left to copy. With chunks of 1024
							// and 300 and bytesread at 1324, the copies are 1024 and then 300
							// bytes, because each chunk holds only received bytes.
							Array.Copy(datalist[i], 0, this.dataReceived, datalistCounter, Math.Min(datalist[i].Length,bytesread));
							datalistCounter += datalist[i].Length;
							bytesread -= datalist[i].Length;
						}
						

						this.changeState(ServerPort.ServerPortState.stateMessageReceived);
					}
				}
			}
			catch (System.IO.IOException e)
			{
				Log.write(e);
				// Any read failure, a timeout included, is reported as stateUnknownHost.
				this.changeState(ServerPort.ServerPortState.stateUnknownHost);
			}
			return result;
		}

		private void messageReceived()
		{
			if (this.dataReceived != null && this.dataReceived.Length != 0)
			{
                int lengthOfNextMessage = 0;
                this.changeState(ServerPort.ServerPortState.stateMessageReceived);
                do
                {
                    // The listener returns the number of bytes its first message used in the
                    // buffer.
                    lengthOfNextMessage = spdelegate.receivedMessage(this, dataReceived);
                    // With 500 bytes buffered and 200 used, bytes 200 to 499 become a new 300-byte
                    // buffer for the next call; a return of 500 or more ends the loop.
                    if(lengthOfNextMessage < dataReceived.Length)
                    {	//this package still contains bytes at the end for another message
                        byte[] remainingBytes = new byte[dataReceived.Length - lengthOfNextMessage];
                        Array.Copy(dataReceived, lengthOfNextMessage, remainingBytes, 0, dataReceived.Length - lengthOfNextMessage);
                        dataReceived = remainingBytes;
                    }
                    else
                    {   //this received package is done!
                        dataReceived = null;
                    }
                } while (dataReceived != null);
			}
			else
			{
				Log.write("dataReceived = " + this.dataReceived);
				this.changeState(ServerPort.ServerPortState.stateNoMessageReceived);
			}
			// Unless a listener callback moved the state elsewhere, a used-up buffer returns the
			// port to stateConnected, while stateNoMessageReceived is kept.
			if (this.state == ServerPort.ServerPortState.stateMessageReceived)
			{
				this.changeState(ServerPort.ServerPortState.stateConnected);
			}
		}

		public int getPortNumber()
		{
			return this.portNumber;
		}

		public string getHostAddress()
		{
			return this.hostAddress;
		}

		public ServerPort.ServerPortState getState()
		{
			return this.state;
		}

		/// <summary>
		/// A call with the current state is ignored, so the listener sees each transition once with
		/// both values. The listener runs on whichever thread made the change, often a pool task.
		/// </summary>
		public void changeState(ServerPort.ServerPortState newState)
		{
			if (newState != this.state)
			{
				ServerPort.ServerPortState oldState = this.state;
				this.state = newState;
				this.spdelegate.changedState(this, newState, oldState);
			}
		}
		
		/// <summary>
		/// A null proxy or one without an address falls back to a direct TcpClient, which throws on
		/// failure instead of returning null.
		/// </summary>
		public TcpClient createTCPClient(string targetHost, int targetPort, WebProxy webProxy) {
			if (webProxy != null && webProxy.Address != null && !webProxy.Address.AbsoluteUri.Equals(string.Empty))
			{
				Log.write("Using Proxy URL: "+webProxy.Address.AbsoluteUri);
			}
			else
			{	//Dont continue with no webProxy settings given
				Log.write("Giving Proxy Config is empty -> using no Proxy");
				return new TcpClient(targetHost, targetPort);
			}
				
			
			try {
				// Sends an HTTP CONNECT for host:port through the proxy. It then reads the
				// non-public Connection, NetworkStream and Socket properties of the response
				// stream to reach the tunnelled socket and wraps it in a TcpClient for the TLS
				// handshake. Any exception on this path, including a missing property, returns
				// null.
				WebRequest req = WebRequest.Create("http://" + targetHost + ":" + targetPort);
				req.Proxy = webProxy;
				req.Method = "CONNECT"; //constuct a CONNECT
				Stream resultstream = req.GetResponse().GetResponseStream();
				//use reflection to get connection
				//stream -> get connection
				var connectionProperty = resultstream.GetType().GetProperty("Connection", BindingFlags.NonPublic | BindingFlags.Instance);
				object connection = connectionProperty.GetValue(resultstream, null);
				//connection -> get NetworkStream
				var networkStreamProperty = connection.GetType().GetProperty("NetworkStream", BindingFlags.NonPublic | BindingFlags.Instance);
				object networkStream = networkStreamProperty.GetValue(connection, null);
				//networkStream -> get Socket
				var socketProperty = networkStream.GetType().GetProperty("Socket", BindingFlags.NonPublic | BindingFlags.Instance);
				Socket resultSocket = (Socket)socketProperty.GetValue(networkStream, null);
				TcpClient result = new TcpClient{Client = resultSocket};
				return result;
			} catch(Exception e) {
				Log.write("Exception while trying to connect to proxy: " + e.ToString());
				return null;
			}
		}
		
		//create a web proxy using the given arguments
		public WebProxy createWebProxy(string httpProxyHost, int httpProxyPort, string proxyUserName, string proxyPassword)
		{
			// Builds an http proxy URI from host and port; credentials are attached only when a
			// user name is given.
			UriBuilder proxy = new UriBuilder();
			proxy.Scheme = Uri.UriSchemeHttp;
			proxy.Host = httpProxyHost;
			proxy.Port = httpProxyPort;
			WebProxy myProxy = new WebProxy(proxy.Uri);
			if(proxyUserName != null) {
				Log.write("Authenticating to Proxy using User "+proxyUserName);
				//build credentials if neccessary
				NetworkCredential credentials = new NetworkCredential(proxyUserName, proxyPassword);
				myProxy.Credentials = credentials;
			}
			return myProxy;
		}
		
		//try to automatically detect our proxy to use
		public WebProxy autoDetectWebProxy() {
			try {
				// Reads the non-public WebProxy property of the system default proxy. It returns
				// null when there is no default proxy or reflection fails, and createTCPClient
				// then connects directly.
				IWebProxy proxy = WebRequest.DefaultWebProxy;
				if(proxy == null) {
					return null;
				}
				var webProxyProp = proxy.GetType().GetProperty("WebProxy", BindingFlags.NonPublic | BindingFlags.Instance);
				WebProxy webProxy = (WebProxy)webProxyProp.GetValue(proxy, null);
				return webProxy;
			} catch(Exception e) {
				Log.write("Exception while trying to auto detect the proxy: " + e.ToString());
				return null;
			}
		}
	}
}
