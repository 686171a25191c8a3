/*
 * Sends HTTP and HTTPS requests over raw sockets on thread-pool threads and hands the results back
 * on Unity's main thread. A single RESTClient component, created on demand by Init and kept across
 * scene loads, owns the cookie jar, extra root certificates read from a PEM text resource, and a
 * synchronized queue. Request.Send fills standard headers and queues FetchResponse, which writes
 * the request, builds a Response from the stream and enqueues the request whether it succeeded or
 * failed. RESTClient.Update drains that queue each frame and runs each request's callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Net;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using Ionic.Zlib;
using RESTClient;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace RESTClient
{	
	public class RESTClient : MonoBehaviour {
		public CookieContainer CookieJar = new CookieContainer();
        /// <summary>
        /// Synchronized because worker threads enqueue finished requests while Update dequeues them
        /// on the main thread.
        /// </summary>
        public System.Collections.Queue PendingRequests = System.Collections.Queue.Synchronized(new System.Collections.Queue());
        /// <summary>
        /// Extra root certificates loaded by Init and consulted when the platform rejects a server
        /// chain.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate2Collection trustedRoots = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();


		public RESTClient ()
		{
		}

        private static RESTClient instance = null;
        private static object lockobj = new object();
        private static GameObject restClientObj = null;

        /// <summary>
        /// RestClientの初期化
        /// 
        /// 証明書の登録も行う
        /// </summary>
        public static void Init()
        {
            // Double-checked locking ensures only one component is created when several threads
            // call Init at once.
            if (instance == null)
            {
                lock (lockobj)
                {
                    if (instance == null)
                    {
                        restClientObj = new GameObject();
                        // Keeps the client object, and so its queue and cookies, alive across
                        // scene loads.
                        DontDestroyOnLoad(restClientObj);
                        instance = restClientObj.AddComponent<RESTClient>();
                        restClientObj.name = "TwRESTClient";
                    }
                }

                // 証明書をtextから読み込んで追加する
                TextAsset textAsset = Resources.Load("rapidssl_bundle", typeof(TextAsset)) as TextAsset;

                // Reads the bundle line by line and collects each PEM block from its BEGIN line to
                // its END line.
                Stream bundleStream = new MemoryStream(textAsset.bytes);
                StreamReader bundleReader = new StreamReader(bundleStream);
                string certBlock = string.Empty;
                bool reading = false;

                while (!bundleReader.EndOfStream)
                {
                    string line = bundleReader.ReadLine();

                    // The BEGIN line itself is kept because the reading check below appends it in
                    // the same pass.
                    if (line.Contains("BEGIN CERTIFICATE"))
                        reading = true;
                    else if (line.Contains("END CERTIFICATE"))
                    {
                        // Close it off before we process, so we have correct format
                        certBlock += line;
                        // Decode
                        byte[] decodedBytes = Encoding.UTF8.GetBytes(certBlock);
                        // Convert to an X509Certificate2 object and trust it.
                        X509Certificate2 cert = new X509Certificate2(decodedBytes);
                        // Each complete block becomes one entry in trustedRoots, in file order.
                        Instance.trustedRoots.Add(cert);

                        reading = false;
                        certBlock = string.Empty;
                    }

                    // The END line was already appended above and reading is false again, so it is
                    // not added twice.
                    if (reading)
                        certBlock += line + "\n";
                }
                bundleReader.Close();
            }
        }
        public static RESTClient Instance
        {
            get { return instance; }
        }

        //リクエストキューをチェック
        //完了していたらコールバックを呼ぶ
        private void Update()
        {
            // Runs on the main thread, so callbacks may touch Unity objects even though the
            // request itself ran on a worker thread.
            while (PendingRequests.Count > 0)
            {
                Request r = (Request)PendingRequests.Dequeue();
                r.callback(r);
            }
        }
    }
	
	
	public class Request : Entity
	{
		public Uri uri;
		public Response response;
		/// <summary>
		/// Moves from Sending to Receiving to Done as FetchResponse progresses; Done is set on
		/// failure as well.
		/// </summary>
		public State state;
        /// <summary>
        /// Called from RESTClient.Update on the main thread, so it must be set before the request
        /// finishes, which Send does.
        /// </summary>
        public Action<Request> callback; //リクエスト完了時に呼ばれる

        public string method = "GET";
		public bool acceptGzip = true;



		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);

            callback = null;
		}
		public  Request(string method, string uri, byte[] body)
		{
			this.method = method;
			this.uri = new Uri(uri);
			Bytes = body;
            callback = null;
        }
		public Request(string method, string uri, string body)
		{
			this.method = method;
			this.uri = new Uri(uri);
			Text = body;
            callback = null;
        }
		public Request(string method, string uri, object body)
		{
			this.method = method;
			this.uri = new Uri(uri);
			// Serializes the object with MiniJSON and marks the body as JSON.
			Text = MiniJSON.Json.Serialize(body);
			AddHeader("Content-Type", "application/json");
            callback = null;
        }

        /// <summary>
        /// Prepares headers on the calling thread and then returns immediately; the network work
        /// happens on a thread-pool thread.
        /// </summary>
        public virtual void Send(Action<Request> callback)
        {
            state = State.Sending;

            this.callback = callback;

            //リクエストクライアントがなければ初期化
            if (RESTClient.Instance == null)
            {
                RESTClient.Init();
            }

            // A User-Agent set by the caller is kept; only a missing one gets the default built
            // from the Unity and OS versions.
            if (this.GetHeader("User-Agent") == string.Empty)
            {
                SetHeader("User-Agent", "TwRESTClient/1.0 (Unity " + Entity.unityVersion + "; " + Entity.osVersion + ")");
            }
            SetHeader("Host", uri.Host);

            if (acceptGzip)
            {
                SetHeader("Accept-Encoding", "gzip");
            }

            // Content-Length is sent only for a non-empty body.
            if (body != null && body.Length > 0)
            {
                SetHeader("Content-Length", body.Length.ToString());
            }
            // Credentials embedded in the URI, such as user:pass@host, become a Basic
            // Authorization header.
            if (uri.UserInfo != null && uri.UserInfo.Length > 0)
            {
                SetHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(uri.UserInfo)));
            }

            // Cookies stored for this URI in the shared jar are attached as a single Cookie
            // header.
            if (RESTClient.Instance.CookieJar.GetCookies(uri).Count > 0)
            {
                SetHeader("Cookie", RESTClient.Instance.CookieJar.GetCookieHeader(uri));
            }

            // The lambda parameter is the unused thread-pool state object, not the request's state
            // field.
            ThreadPool.QueueUserWorkItem(state => { FetchResponse(); });
        }

        protected virtual void FetchResponse()
        {
            try
            {
                TcpClient client = new TcpClient(uri.Host, uri.Port);
                Stream stream = client.GetStream();

                // Open SSL/TLS stream when necessary
                if (uri.Scheme.ToLower() == "https")
                {
                    // Wraps the socket in TLS, checking the server certificate with
                    // ValidateRemoteCertificate below.
                    stream = new SslStream(stream, false, new RemoteCertificateValidationCallback(ValidateRemoteCertificate));
                    (stream as SslStream).AuthenticateAsClient(uri.Host);
                }

                BinaryWriter bw = new BinaryWriter(stream);
                // Request line such as "GET /path?q=1 HTTP/1.1", followed by one line per header
                // and a blank line ending the header block.
                bw.Write(Encoding.ASCII.GetBytes(method.ToUpper() + " " + uri.PathAndQuery + " " + protocol));
                bw.Write(CRLF);
                foreach (string key in headers.Keys)
                {
                    bw.Write(Encoding.ASCII.GetBytes(GetHeader(key)));
                    bw.Write(CRLF);
                }
                bw.Write(CRLF);

                // Copies the body in bufferSize chunks from the stream's current position; the
                // Text and Bytes setters create streams positioned at the start.
                if (body != null && body.Length > 0)
                {
                    byte[] buffer = new byte[bufferSize];
                    int read = 0;
                    while ((read = body.Read(buffer, 0, bufferSize)) > 0)
                    {
                        bw.Write(buffer, 0, read);
                    }
                }
                this.state = State.Receiving;
                // The Response constructor reads the reply from the open stream, so Done is set
                // only after the whole response has been parsed.
                response = new Response(this, stream);
                this.state = State.Done;
                bw.Close();

                // Queued for Update, which runs the callback on the main thread.
                RESTClient.Instance.PendingRequests.Enqueue(this);

            }
            catch (Exception ex)
            {
                // Failures are stored in error and the request is still queued, so the callback
                // always runs and must check error before using response.
                UnityEngine.Debug.Log("error encountered: " + ex.ToString());
                this.state = State.Done;
                this.error = ex;
                RESTClient.Instance.PendingRequests.Enqueue(this);
            }
		}
        /// <summary>
        /// RESTClient内で保持している証明書を使って認証を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="policyErrors"></param>
        /// <returns></returns>
        private bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Any chain the platform accepts is allowed without further checks.
            if (System.Net.Security.SslPolicyErrors.None != policyErrors)
            {
                // A host name mismatch is always rejected, whatever roots are known.
                if ((policyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                {
                    return false;
                }
                // Rebuilds the chain with unknown authorities allowed, revocation checks off, and
                // the loaded roots added as extra certificates.
                System.Security.Cryptography.X509Certificates.X509Chain chain2 = new System.Security.Cryptography.X509Certificates.X509Chain();
                chain2.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain2.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                for (int i = 0; i < RESTClient.Instance.trustedRoots.Count; i++)
                {
                    chain2.ChainPolicy.ExtraStore.Add(RESTClient.Instance.trustedRoots[i]);
                }

                if (!chain2.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate)))
                {
                    return false;
                }
                if (chain2.ChainElements.Count > 0)
                {
                    // The loop leaves root set to the last chain element, the root end of the
                    // chain.
                    X509Certificate2 root = chain2.ChainElements[chain2.ChainElements.Count - 1].Certificate;
                    for (int i = 0; i < chain2.ChainElements.Count; i++)
                    {
                        root = chain2.ChainElements[i].Certificate;
                    }

                    bool isValid = true;
                    // Each status other than NoError rejects the chain, except UntrustedRoot,
                    // which is accepted only when the chain's root is one of the loaded
                    // certificates.
                    for (int i = 0; i < chain2.ChainStatus.Length; i++)
                    {
                        X509ChainStatus s = chain2.ChainStatus[i];
                        if (s.Status == X509ChainStatusFlags.NoError)
                        {
                            continue;
                        }
                        if (s.Status == X509ChainStatusFlags.UntrustedRoot)
                        {
                            isValid = isValid && RESTClient.Instance.trustedRoots.Contains(root);
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                    return isValid;
                }
                // An empty chain is rejected.
                return false;
            }
            return true;
        }


    }
}
