// Stand-in for Unity's web requests (UnityEngine.Networking): UnityWebRequest with its upload and
// download handlers. No network is used and no address is called: a sent request is handed in
// process to the game-server stand-in (GameServerStandIn.GameServer.Handle) on the next frame, and
// its answer fills the download handler, responseCode and the error flags.
using System;
using System.Collections.Generic;
using System.Text;
using SdkStandIns;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity, the handlers' Dispose methods are empty, and the timeout, useHttpContinue and
    /// redirectLimit settings are only stored. The progress values jump from 0 to 1. Every answer
    /// gets a JSON content type, whatever the server answered. A request is answered through
    /// CompleteIfDue, either when isDone is first read on a frame after sending or at the end of
    /// the next frame. After that, result, responseCode and error are fixed.
    /// </summary>
    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        /// <summary>
        /// Empty here; Unity's handlers free their native buffers when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Sends the given bytes as the request body.</summary>
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }
        public byte[] data { get; protected set; }

        /// <summary>The received body as UTF-8 text; null before anything was received.</summary>
        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }

        internal virtual void Receive(byte[] body)
        {
            data = body;
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Keeps the received body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>What SendWebRequest returns; yielding it waits until the request has its answer.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        /// <summary>Done from the frame after sending: the request is answered when first asked then.</summary>
        public override bool isDone
        {
            get
            {
                webRequest.CompleteIfDue();
                return base.isDone;
            }
        }

        internal void Finish()
        {
            SetDone();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation operation;
        private int sentAtFrame;
        private bool aborted;

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method ?? kHttpVerbGET;
            result = Result.InProgress;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        /// <summary>Seconds before the request gives up (0: no limit). The in-process server answers within a frame.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// Only stored here; nothing reads useHttpContinue or redirectLimit.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;
        public int redirectLimit { get; set; } = 32;

        public bool isDone
        {
            get
            {
                CompleteIfDue();
                return operation != null && operation.isDone;
            }
        }

        public Result result { get; private set; }
        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }
        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong uploadedBytes { get; private set; }
        public ulong downloadedBytes { get; private set; }
        /// <summary>
        /// Only 0 or 1 here, never a partial value as Unity reports during a transfer.
        /// </summary>
        public float uploadProgress
        {
            get { return isDone ? 1f : 0f; }
        }
        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbDELETE);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        /// <summary>A form POST: the text is sent URL-encoded as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData)))
                {
                    contentType = "application/x-www-form-urlencoded"
                };
            }
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? string.Empty));
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Cannot set a request header with an empty name");
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return requestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return responseHeaders.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return operation != null && operation.isDone ? new Dictionary<string, string>(responseHeaders) : null;
        }

        /// <summary>Sends the request; it is answered on the next frame. A request is sent once.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be resent");
            operation = new UnityWebRequestAsyncOperation(this);
            sentAtFrame = Engine.FrameCount;
            // Answered when first asked on a later frame, or at the end of the next frame at the latest.
            Later.NextFrame(() => CompleteIfDue(true));
            return operation;
        }

        /// <summary>Obsolete Unity name of SendWebRequest.</summary>
        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Abort()
        {
            if (operation == null || operation.isDone)
                return;
            aborted = true;
            Complete(null, 0, Result.ConnectionError, "Request aborted");
        }

        public void Dispose()
        {
            if (disposeUploadHandlerOnDispose)
                uploadHandler?.Dispose();
            if (disposeDownloadHandlerOnDispose)
                downloadHandler?.Dispose();
        }

        internal void CompleteIfDue(bool atFrameEnd = false)
        {
            if (operation == null || aborted || result != Result.InProgress)
                return;
            if (!atFrameEnd && Engine.FrameCount == sentAtFrame)
                return;

            string body = uploadHandler != null && uploadHandler.data != null ? Encoding.UTF8.GetString(uploadHandler.data) : null;
            uploadedBytes = uploadHandler != null && uploadHandler.data != null ? (ulong)uploadHandler.data.Length : 0UL;
            string answer;
            long code;
            try
            {
                answer = GameServerStandIn.GameServer.Handle(method, url, body, out code);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Complete(null, 0, Result.ConnectionError, "Cannot connect to destination host");
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            // Set on every answer here; Content-Type is always application/json, whatever the
            // server's code or body.
            responseHeaders["Content-Type"] = "application/json";
            responseHeaders["Content-Length"] = bytes.Length.ToString();
            if (code >= 400)
                Complete(bytes, code, Result.ProtocolError, "HTTP/1.1 " + code + " " + ReasonOf(code));
            else
                Complete(bytes, code, Result.Success, null);
        }

        private void Complete(byte[] body, long code, Result outcome, string message)
        {
            responseCode = code;
            result = outcome;
            error = message;
            if (body != null)
            {
                downloadedBytes = (ulong)body.Length;
                downloadHandler?.Receive(body);
            }
            operation.Finish();
        }

        private static string ReasonOf(long code)
        {
            switch (code)
            {
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 500: return "Internal Server Error";
                // Codes not listed get "Error" here, where Unity gives the code's standard reason
                // phrase.
                default: return "Error";
            }
        }
    }
}
