// Stand-in for the COM request objects Microsoft.XMLHTTP and MSXML2.ServerXMLHTTP (Microsoft XML Core
// Services), which don't exist off Windows. Under Mono, Microsoft.VisualBasic.Interaction.CreateObject
// makes these classes by their ProgId. Only the members that lorreBex.XmlHttpDownloader calls; the HTTP
// is real, through System.Net.Http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MSXML2
{
    [ProgId("Microsoft.XMLHTTP")]
    public class XMLHTTP
    {
        static readonly HttpClient s_client = new HttpClient();
        HttpRequestMessage m_request;
        List<KeyValuePair<string, string>> m_headers;
        bool m_async;
        CancellationTokenSource m_abort;
        HttpResponseMessage m_response;
        byte[] m_body;
        volatile int m_readyState;

        public int readyState => m_readyState;
        public int status { get; private set; }
        public string statusText { get; private set; }
        public byte[] responseBody => m_body;

        /// <summary>The body decoded by the response's charset, UTF-8 where it names none.</summary>
        public string responseText
        {
            get
            {
                string charset = m_response?.Content.Headers.ContentType?.CharSet;
                Encoding encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset.Trim('"'));
                return m_body == null ? null : encoding.GetString(m_body);
            }
        }

        public void open(string method, string url, bool async = true)
        {
            m_request = new HttpRequestMessage(new HttpMethod(method), new Uri(url));
            m_headers = new List<KeyValuePair<string, string>>();
            m_async = async;
            m_abort = new CancellationTokenSource();
            m_response = null;
            m_body = null;
            status = 0;
            statusText = null;
            m_readyState = 1;
        }

        public void setRequestHeader(string header, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(header, value));
        }

        public void send(string body = null)
        {
            HttpRequestMessage request = m_request;
            if (body != null)
                request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
            foreach (var header in m_headers)
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    (request.Content ??= new ByteArrayContent(new byte[0])).Headers.TryAddWithoutValidation(header.Key, header.Value);
            CancellationToken abort = m_abort.Token;
            Task fetch = Task.Run(() => Fetch(request, abort));
            if (!m_async)
                fetch.Wait();
        }

        /// <summary>Moves readyState 2 (headers), 3 (body), 4 (done); a failure ends at 4 with status 0.</summary>
        void Fetch(HttpRequestMessage request, CancellationToken abort)
        {
            try
            {
                m_response = s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, abort).Result;
                status = (int)m_response.StatusCode;
                statusText = m_response.ReasonPhrase;
                m_readyState = 2;
                m_readyState = 3;
                m_body = m_response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception e)
            {
                // A failure ends here with status 0, the exception's text as statusText, and send
                // returning normally; real MSXML raises an error from a synchronous send instead.
                status = 0;
                statusText = e.GetBaseException().Message;
            }
            if (!abort.IsCancellationRequested)
                m_readyState = 4;
        }

        public void abort()
        {
            m_abort?.Cancel();
            m_response?.Dispose();
            m_readyState = 0;
        }

        /// <summary>The header's values, or null where the response lacks it.</summary>
        public string getResponseHeader(string header)
        {
            IEnumerable<string> values = null;
            bool found = m_response != null && (m_response.Headers.TryGetValues(header, out values) || m_response.Content.Headers.TryGetValues(header, out values));
            return found ? string.Join(", ", values) : null;
        }

        public string getAllResponseHeaders()
        {
            return m_response == null ? null : string.Concat(m_response.Headers.Concat(m_response.Content.Headers).Select(h => $"{h.Key}: {string.Join(", ", h.Value)}\r\n"));
        }
    }

    /// <summary>
    /// Adds nothing to XMLHTTP here, whereas the real ServerXMLHTTP also has members such as
    /// setTimeouts and waitForResponse.
    /// </summary>
    [ProgId("MSXML2.ServerXMLHTTP")]
    public class ServerXMLHTTP : XMLHTTP
    {
    }
}
