// Stand-in for the Unity engine (UnityEngine): WWW, a real HTTP GET or POST with HttpClient, run in the
// background; a coroutine that yields it resumes when it is done. Only this machine is ever dialled.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		readonly object m_Lock = new object();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		string m_Text;

		public WWW(string url) : this(url, null) { }

		// With post data: a POST of those bytes as a form body, as Unity sends it.
		public WWW(string url, byte[] postData)
		{
			m_Url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				Finish(new byte[0], "<url> malformed");
				return;
			}
			if (!uri.IsLoopback)
			{
				Finish(new byte[0], "Cannot connect to destination host (only this machine, 127.0.0.1 / localhost, is dialled)");
				return;
			}
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (request)
				using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
					Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested)
			{
				Finish(new byte[0], "Request aborted");
			}
			catch (Exception ex)
			{
				Exception inner = ex.InnerException ?? ex;
				// Worded as the engine's HTTP backend words it, naming host and port.
				Finish(new byte[0], "Failed to connect to " + request.RequestUri.Host + " port " + request.RequestUri.Port + ": " + inner.Message);
			}
		}

		void Finish(byte[] body, string error)
		{
			lock (m_Lock)
			{
				if (m_Done)
					return;
				m_Bytes = body;
				m_Error = error;
				m_Done = true;
			}
		}

		public string url { get { return m_Url; } }

		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Done ? 1f : 0f; } }

		public string error
		{
			get { lock (m_Lock) return m_Done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { lock (m_Lock) return m_Done ? m_Bytes : new byte[0]; }
		}

		// The body as UTF-8; a leading byte-order mark stays in the text, as Unity's WWW.text leaves it.
		public string text
		{
			get
			{
				lock (m_Lock)
				{
					if (!m_Done)
						return "";
					if (m_Text == null)
						m_Text = Encoding.UTF8.GetString(m_Bytes);
					return m_Text;
				}
			}
		}

		public void Dispose()
		{
			if (!m_Done)
				m_Cancel.Cancel();
		}
	}
}
