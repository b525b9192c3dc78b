// Stand-in for the test agent, the server that hands test steps to the test tool and records their
// results; it can't be had here. It prints each request and answers it with JSON of what it
// received, and a manual input prompt as an operator who proceeds with the first offered value.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
	public class Agent
	{
		public static void Main (string[] args)
		{
			Start (int.Parse (args[0]));
			Thread.Sleep (Timeout.Infinite);
		}

		public static HttpListener Start (int port)
		{
			HttpListener listener = new HttpListener ();
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			listener.Start ();
			Console.WriteLine ("Agent stand-in listening on http://127.0.0.1:" + port + "/");
			Thread thread = new Thread (() => {
				while (listener.IsListening) {
					try {
						Answer (listener.GetContext ());
					} catch (Exception ex) {
						if (listener.IsListening) {
							Console.WriteLine (ex.Message);
						}
					}
				}
			});
			thread.IsBackground = true;
			thread.Start ();
			return listener;
		}

		private static void Answer (HttpListenerContext context)
		{
			string method = context.Request.HttpMethod;
			string path = context.Request.Url.PathAndQuery;
			string body = new StreamReader (context.Request.InputStream, Encoding.UTF8).ReadToEnd ();
			Console.WriteLine (method + " " + path + " " + body);
			JToken posted = body.Length > 0 ? JToken.Parse (body) : null;
			JObject reply;
			if (method == "POST" && path.EndsWith ("/blockUntilManualInput")) {
				JArray values = posted["possibleValues"] as JArray;
				JToken first = values != null && values.Count > 0 ? values[0] : "";
				reply = new JObject { { "action", "PROCEED" }, { "data", first }, { "field", posted } };
			} else {
				reply = new JObject { { "method", method }, { "path", path }, { "body", posted } };
			}
			byte[] bytes = Encoding.UTF8.GetBytes (reply.ToString (Formatting.None));
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write (bytes, 0, bytes.Length);
			context.Response.Close ();
		}
	}
}
