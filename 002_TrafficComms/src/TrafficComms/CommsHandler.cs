using System;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Threading;

using Crypto;

namespace TrafficComms
{
    /// <summary>
    /// Summary description for CommsHandler.
    /// </summary>
    public class CommsHandler
    {
        /// <summary>
        /// These values are read from ResourceStrings once, when the class is first used.
        /// </summary>
        static String MAIN_SCRIPT = ResourceStrings.ResourceTextAt400();
        static String SERVER_URL_DEV = ResourceStrings.ResourceTextAt286();
        static String SERVER_URL_DEV_DEFAULT = ResourceStrings.ResourceTextAt632();
        static String SERVER_URL_DEV_RESPONSE = ResourceStrings.ResourceTextAt674();
        static String SERVER_URL_DEV_SECURE_DEFAULT = ResourceStrings.ResourceTextAt718();
        static String SERVER_URL_LIVE = ResourceStrings.ResourceTextAt232();
        static String SERVER_URL_LIVE_DEFAULT = ResourceStrings.ResourceTextAt0();
        static String SERVER_URL_LIVE_RESPONSE = ResourceStrings.ResourceTextAt556();
        static String SERVER_URL_LIVE_SECURE_DEFAULT = ResourceStrings.ResourceTextAt508();

        public enum RequestType { Refresh, Response };

        /// <summary>
        /// Base part of every request URI. GetRequestUri resolves the endpoint against it.
        /// </summary>
        private string SERVER_URL_BASE
        {
            get
            {
                if (!useDevelopmentServer)
                {
                    return SERVER_URL_LIVE;
                }
                return SERVER_URL_DEV;
            }
        }

        // Placeholder key; supply the shared key here.
        private byte[] encryptionTable = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07,
            0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

        /// <summary>
        /// caller's Invoke is used to run every event handler on that control's thread.
        /// </summary>
        private Control caller;
        // user response is available in this message when the message is complete
        private Message message;
        private string userAgent;
        /// <summary>
        /// The worker thread writes message and eargs. The UI thread takes them through Response
        /// and CommsError, both under messageLock.
        /// </summary>
        CommsErrorEventArgs eargs = null;
        bool useProxy = false;


        private String proxyServer;
        private String proxyHTTPPort;

        bool useDevelopmentServer = false;
        bool useSecureComms = false;
        
        #region Events

        /// <summary>
        /// Backing delegates for the events. The add and remove accessors take no lock.
        /// </summary>
        private EventHandler RequestCommencedEvent;
        private EventHandler RequestCompletedEvent;
        private EventHandler RequestErrorEvent;

        public event EventHandler RequestCommenced
        {
            add
            {
                RequestCommencedEvent += value;
            }
            //value is the eventhandler
            remove
            {
                RequestCommencedEvent -= value;
            }
        } //end event

        public event EventHandler RequestCompleted
        {
            add
            {
                RequestCompletedEvent += value;
            }
            //value is the eventhandler
            remove
            {
                RequestCompletedEvent -= value;
            }
        } //end event

        public event EventHandler RequestError
        {
            add
            {
                RequestErrorEvent += value;
            }
            //value is the eventhandler
            remove
            {
                RequestErrorEvent -= value;
            }
        } //end event

        #endregion

        Thread requestThread;
        object messageLock = new Object();



        /// <summary>
        /// Requests are handled one at a time, in queue order, by requestThread.
        /// </summary>
        RequestQueue requestQueue = new RequestQueue();


        /// <summary>
        /// Handler for all communications, queue one at a time if multiple attempts
        /// are made at the same time.  Fires appropriate events when requests are started and completed.
        /// Will create an inner thread until Exit method called.
        /// </summary>
        /// <param name="caller"></param>
        public CommsHandler(Control caller)
        {
            this.caller = caller;

            // The worker starts at once and waits on the queue until Exit enqueues null. It is a
            // foreground thread, so the process keeps running until Exit is called.
            requestThread = new Thread(new ThreadStart(HandleRequestThread));
            requestThread.Start();

        }


        /// <summary>
        /// Called exclusively by the UI thread
        /// </summary>
        public Message Response
        {
            // Take-and-clear: each response is returned once. Later reads return null until
            // another response is stored.
            get
            {
                Message tmpMessage;
                lock (messageLock)
                {
                    tmpMessage = message;
                    message = null;
                }
                return tmpMessage;
            }
        }

        /// <summary>
        /// Called exclusively by the UI thread
        /// </summary>
        public CommsErrorEventArgs CommsError
        {
            // Take-and-clear, like Response: each error is returned once.
            get
            {
                CommsErrorEventArgs tmpArgs;
                lock (messageLock)
                {
                    tmpArgs = eargs;
                    eargs = null;
                }
                return tmpArgs;
            }
        }


        /// <summary>
        /// USE THIS ONLY FOR DEVELOPMENT OR ALPHA CODE TESTING!!!
        /// </summary>
        public bool UsingDevelopmentServer
        {
            get { return useDevelopmentServer; }
            set { useDevelopmentServer = value; }
        }

        public bool UsingSecureComms
        {
            get { return useSecureComms; }
            set { useSecureComms = value; }
        }


        /// <summary>
        /// Endpoint for Refresh requests. Write and Read never encrypt these.
        /// </summary>
        private string SERVER_URL
        {
            get
            {
                if (!useDevelopmentServer)
                {
                    return SERVER_URL_LIVE_DEFAULT;
                }
                return SERVER_URL_DEV_DEFAULT;
            }
        }

        /// <summary>
        /// Endpoint for Response requests. The secure variant follows useSecureComms, the same flag
        /// that switches encryption on in Write and Read.
        /// </summary>
        private string RESPONSE_DEFAULT
        {
            get
            {
                if (!useDevelopmentServer)
                {
                    if (useSecureComms)
                    {
                        return SERVER_URL_LIVE_SECURE_DEFAULT; 
                    }
                    return SERVER_URL_LIVE_RESPONSE;
                }
                if (useSecureComms)
                {
                    return SERVER_URL_DEV_SECURE_DEFAULT; 
                }
                return SERVER_URL_DEV_RESPONSE; 
            }
        }

        /// <summary>
        /// If overriding default user agent, supply a URL-encoded value,
        /// i.e. spaces written as + or %20
        /// </summary>
        public string UserAgent
        {
            get { return userAgent; }
            set { userAgent = value; }
        }

        /// <summary>
        /// Call to exit inner threads
        /// </summary>
        public void Exit()
        {
            // Null is the stop marker. Requests queued before it are still handled. Anything
            // queued after it is never dequeued.
            requestQueue.Enqueue(null);
        }

        /// <summary>
        /// Enqueue request - will fire event if error occured.
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="silentFail">Whether or not to fire error event on error</param>
        public void QueueRequest(Message message, RequestType requestType, bool silentFail)
        {
            // Returns at once. The outcome arrives through the events and the Response and
            // CommsError getters.
            requestQueue.Enqueue(new RequestItem(message, requestType, silentFail));
        }

        /// <summary>
        /// Worker loop: commenced event, send and read, then completed event. Any exception along
        /// the way stores eargs and raises RequestErrorEvent instead of the completed event.
        /// </summary>
        private void HandleRequestThread()
        {
            while (true)
            {
                bool sendError = false;
                RequestItem messageRequest = null;
                try
                {
                    messageRequest = requestQueue.WaitAndDequeue();

					// If passed a message of null, exit thread,
					// mechanism to kill when app exits.

					if (messageRequest == null)
					{
						break;
					}

                    // Set before the commenced event, so a handler that checks RequestInProgress
                    // sees the request as running.
                    requestInProgress = true;

                    // Always fire event on calling thread.
                    if (RequestCommencedEvent != null)
                    {
                        // Invoke blocks the worker until the handlers have run. An exception from
                        // a handler is caught below and reported as a request error.
                        caller.Invoke(RequestCommencedEvent);
                    }

                    // Call actual send/retrieve
                    this.InternalSendMessage(messageRequest);

                    // Allow further use
                    lock (messageLock)
                    {
                        requestInProgress = false;
                    }

                    // Fire off event on ui thread
                    if (RequestCompletedEvent != null)
                    {
                        caller.Invoke(RequestCompletedEvent);
                    }
                }
                catch(WebException ex)
                {
                    lock (messageLock)
                    {
                        requestInProgress = false;
                        // The stored error keeps the request's SilentFail flag for the UI to read.
                        eargs = new CommsErrorEventArgs(ex.Message, messageRequest.SilentFail);
                    }
                    sendError = true;
                }
                catch (Exception ex)
                {
                    lock (messageLock)
                    {
                        requestInProgress = false;
                        eargs = new CommsErrorEventArgs(ex.Message, messageRequest.SilentFail);
                    }
                    sendError = true;
                }

                // RequestErrorEvent is raised whatever SilentFail says. Failures while invoking it
                // are swallowed, so the loop keeps serving the queue.
                if (sendError)
                {
                    try
                    {
                        // Always fire event on calling thread.
                        caller.Invoke(RequestErrorEvent);
                    }
					catch(Exception)
					{
						// do nothing
					}

                } //

            } //end while

        } /*method*/

        /// <summary>
        /// callURL only to be called in a worker thread because could block for long
        /// periods of time, or indefinaitely.
        /// </summary>
        private void InternalSendMessage(RequestItem messageRequest)
        {
            // The body must be written before GetResponse, which completes the request.
            HttpWebRequest connection = getConnection(messageRequest.RequestType);

            // write out data bytes
            Write(connection, messageRequest.Message, messageRequest.RequestType);

            // need to read response now
            Read((HttpWebResponse)connection.GetResponse(), messageRequest.RequestType);
        } /*method*/

       
        /// <summary>
        /// Initialize a connection for the given request type
        /// </summary>
        /// <returns></returns>
        private HttpWebRequest getConnection(RequestType requestType)
        {
            // uri
            Uri uri = GetRequestUri(requestType);

            // Initialize connection				
            HttpWebRequest connection = (HttpWebRequest)HttpWebRequest.Create(uri);
            // Each request uses a fresh connection, and the body is buffered before sending.
            // Timeout is in milliseconds (30 s) and applies to GetRequestStream and GetResponse.
            connection.KeepAlive = false;
            connection.AllowWriteStreamBuffering = true;
            connection.Timeout = 30000;

            connection.Method = ResourceStrings.ResourceTextAt198();

            // header info
            connection.UserAgent = userAgent;

            // if using proxy?
            if (useProxy)
            {
                string proxyUri = ResourceStrings.ResourceTextAt764();
                System.Uri proxyUriObj = null;
                string proxyHTTPPortCopy;

                // Server and port are read together under the lock, so a concurrent ConfigureProxy
                // cannot pair an old server with a new port.
                lock (messageLock)
                {
                    proxyHTTPPortCopy = proxyHTTPPort;
                    proxyUriObj = new System.Uri(proxyUri + proxyServer +
                        ResourceStrings.ResourceTextAt404() + proxyHTTPPortCopy);
                }

                WebProxy webProxy = new WebProxy(proxyUriObj);
                connection.Proxy = webProxy;
            }
            return connection;
        }

        private Uri GetRequestUri(RequestType requestType)
        {
            // The endpoint is resolved against this base with standard relative-URI rules. An
            // absolute endpoint would replace the base entirely.
            String definedServer = SERVER_URL_BASE + ResourceStrings.ResourceTextAt404() + MAIN_SCRIPT;
            String endPoint = (requestType == RequestType.Refresh) ? SERVER_URL : RESPONSE_DEFAULT;
            Uri uri = new Uri(new Uri(definedServer), endPoint);
            return uri;
        }

        /// <summary>
        /// Handles posting the message to the server, will not handle reading the response
        /// </summary>
        /// <param name="connection">Connection object that we are writing to</param>
        /// <param name="message">Message containing the bytes to send</param>
        public void Write(HttpWebRequest connection, Message message, RequestType requestType)
        {
            // Only Response requests are encrypted, and only when secure comms is on. Read applies
            // the same test, so both directions stay in step.
            bool encrypt = (requestType == RequestType.Response && UsingSecureComms);

            byte[] data = null;

            if (encrypt)
            {
                XteaCipher converter = new XteaCipher();
                data = converter.Encrypt(message.toBytes(), encryptionTable);
            }
            else
            {
                data = message.toBytes();
            }

            connection.ContentType = ResourceStrings.ResourceTextAt352();

            // Set from the final bytes, after any encryption, so the header matches what is
            // written.
            connection.ContentLength = data.Length;

            Stream stream = null;
            try
            {
                stream = connection.GetRequestStream();
                stream.Write(data, 0, data.Length);
            }
            finally
            {
                if (stream != null)
                {
                    // The request stream is closed even when the write throws.
                    stream.Close();
                }
            }


        }





        /// <summary>
        /// Handles read response from the server
        /// </summary>
        /// <param name="response">Response that is read from</param>
        public void Read(HttpWebResponse response, RequestType requestType)
        {
            if (response != null)
            {
                // Same test as in Write, so a reply is decrypted exactly when its request was
                // encrypted.
                bool decrypt = (requestType == RequestType.Response && UsingSecureComms);

                BigEndianBinaryReader din = new BigEndianBinaryReader(response.GetResponseStream());

                try
                {
                    // Reads exactly ContentLength bytes. A response without a Content-Length
                    // reports -1, which ReadBytes rejects with an exception.
                    byte[] bytes = din.ReadBytes((int)response.ContentLength);
                    if (decrypt)
                    {
                        // unencrypt
                        XteaCipher converter = new XteaCipher();
                        bytes = converter.Decrypt(bytes, encryptionTable);
                    }
                    using (MemoryStream dais = new MemoryStream(bytes))
                    {
                        BigEndianBinaryReader din2 = new BigEndianBinaryReader(dais);
                        // The decoded body is a big-endian Int32 length followed by that many
                        // message bytes. Anything after them is ignored. Example: 00 00 00 03
                        // followed by three bytes gives a three-byte Message.
                        int num = din2.ReadInt32();
                        // The length is checked against the remaining bytes, so a bad value throws
                        // instead of building a Message from a short array.
                        if (num < 0 || num > dais.Length - dais.Position)
                        {
                            throw new InvalidDataException("Response message length is out of range.");
                        }
                        byte[] barray = din2.ReadBytes(num);
                        lock (messageLock)
                        {
                            // Stored under messageLock for the Response getter. It replaces any
                            // earlier response the UI has not collected yet.
                            message = new Message(barray);
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (din != null)
                    {
                        // Closing the reader closes the response stream through
                        // ConvertingStream.Close.
                        din.Close();
                    }
                }
            }
            else
            {
                throw new ApplicationException(ResourceStrings.ResourceTextAt312());
            }
        }


        public bool RequestInProgress
        {
            get
            {
                bool tmp = false;
                lock (messageLock)
                {
                    tmp = requestInProgress;
                }
                return tmp;
            }
        }

        /// <summary>
        /// All three settings change together under messageLock. They affect connections created
        /// after this call.
        /// </summary>
        public void ConfigureProxy(bool useProxy, string proxyServer, string proxyHTTPPort)
        {
            lock (messageLock)
            {
                this.useProxy = useProxy;
                this.proxyServer = proxyServer;
                this.proxyHTTPPort = proxyHTTPPort;
            }
        }

        bool requestInProgress = false;



    }
}
