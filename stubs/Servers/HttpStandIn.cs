// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// HTTP on 127.0.0.1: GET /asset/<path> on the file port serves the data folder's files, POST /login and
// /game on the web port take "Type=N&Data=<json>" and answer one JSON object.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	internal sealed class HttpStandIn
	{
		readonly string m_DataFolder;
		readonly HttpListener m_Listener = new HttpListener();
		readonly WebState m_State;

		// A web port of 0 stays closed (maintenance); the files are still served.
		public HttpStandIn(string dataFolder, int webPort, int filePort, WebState state)
		{
			m_DataFolder = dataFolder;
			m_State = state;
			if (webPort != 0)
			{
				m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/login/", webPort));
				m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/game/", webPort));
			}
			m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/asset/", filePort));
		}

		public void Start()
		{
			m_Listener.Start();
			Task.Run(AcceptLoop);
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		async Task AcceptLoop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					continue;	// the loop ends once the listener is closed
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				string method = context.Request.HttpMethod;
				if (method == "GET" && path.StartsWith("/asset/", StringComparison.Ordinal))
				{
					byte[] file = ReadAsset(Uri.UnescapeDataString(path.Substring("/asset/".Length)));
					if (file == null)
						response.StatusCode = 404;
					else
						Write(response, file, "application/octet-stream");
				}
				else if (method == "POST" && (path == "/login" || path == "/game"))
				{
					string body;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
					string answer = m_State.Dispatcher.Post(path.Substring(1), body);
					Write(response, Encoding.UTF8.GetBytes(answer), "application/json; charset=utf-8");
				}
				else
				{
					response.StatusCode = 404;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[Servers] " + e);
				response.StatusCode = 500;
			}
			finally
			{
				response.Close();
			}
		}

		static void Write(HttpListenerResponse response, byte[] data, string contentType)
		{
			response.StatusCode = 200;
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
		}

		// The client asks for UPDATE_WEB + "/AssetList.csv", so empty path parts are skipped.
		// Nothing outside the data folder is served.
		byte[] ReadAsset(string relative)
		{
			string[] parts = relative.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || Array.IndexOf(parts, "..") >= 0)
				return null;
			string file = Path.GetFullPath(Path.Combine(m_DataFolder, Path.Combine(parts)));
			if (!file.StartsWith(m_DataFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
				return null;
			return File.ReadAllBytes(file);
		}
	}
}
