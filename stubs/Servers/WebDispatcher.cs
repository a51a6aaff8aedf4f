// Stand-in for the game's web/asset server (a plain stand-in, not a rebuilt game server).
// Reads the body "Type=N&Data=<json>" (split at the first "&Data=", no form decoding), hands the
// JSON to the handler registered for that endpoint and type, and writes its answer as JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebServer;

namespace Servers
{
	internal delegate object WebHandler(string data);

	public sealed class WebDispatcher
	{
		readonly Dictionary<string, Dictionary<int, WebHandler>> m_Handlers = new Dictionary<string, Dictionary<int, WebHandler>>();
		readonly object m_Lock = new object();

		internal void Add(string endpoint, _WebProtocol type, WebHandler handler)
		{
			if (!m_Handlers.ContainsKey(endpoint))
				m_Handlers[endpoint] = new Dictionary<int, WebHandler>();
			m_Handlers[endpoint][(int)type] = handler;
		}

		public string Post(string endpoint, string body)
		{
			return JsonConvert.SerializeObject(Answer(endpoint, body));
		}

		object Answer(string endpoint, string body)
		{
			int split = body.IndexOf("&Data=", StringComparison.Ordinal);
			int type;
			if (split < 0 || !body.StartsWith("Type=", StringComparison.Ordinal) || !int.TryParse(body.Substring(5, split - 5), out type))
				return Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "body is not Type=N&Data=json");
			string data = body.Substring(split + "&Data=".Length);

			Dictionary<int, WebHandler> handlers;
			WebHandler handler;
			if (!m_Handlers.TryGetValue(endpoint, out handlers) || !handlers.TryGetValue(type, out handler))
				return Error(_Web_Error_Code._Web_Error_InvalidType, "no request " + type + " on /" + endpoint);

			try
			{
				JObject json = JObject.Parse(data);
				if (json["type"] == null || json["type"].Type != JTokenType.Integer || (int)json["type"] != type)
					return Error(_Web_Error_Code._Web_Error_Invalid_ParamData, "type in Data differs from Type");
				lock (m_Lock)
					return handler(data);
			}
			catch (JsonException e)
			{
				return Error(_Web_Error_Code._Web_Error_Invalid_ParamData, e.Message);
			}
			catch (Exception e)
			{
				// A table the answer needs is missing or broken: a server-side fault.
				Console.WriteLine("[Servers] " + e);
				return Error(_Web_Error_Code._Web_Error_ServerDB, e.Message);
			}
		}

		internal static Web_Error Error(_Web_Error_Code code, string text)
		{
			Web_Error error = new Web_Error();
			error.type = (int)_WebProtocol._Web_Error;
			error.Error = (int)code;
			error.strerr = text;
			return error;
		}
	}
}
