/*
 * Sends the agent's HTTP requests and returns each response body as text. The three public methods
 * differ only in verb, body and URL form: each builds the full URL with APIHandling.GetAgentURL,
 * where true selects the test-run form, and passes it to Send. Send logs the call, applies
 * APIHandling.WebTimeout, writes any body as UTF-8 JSON and reads the reply as UTF-8. On any
 * failure it logs the message and rethrows it to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace DataHandling
{
	/// <summary>
	/// HTTP client for the agent; every APIHandling call goes through it.
	/// </summary>
	public class Restutil
	{
		private static JsonDataHandling jsonUtil = new JsonDataHandling ();

		/// <summary>
		/// Milliseconds spent in agent calls, failed ones too, since APIHandling last zeroed it.
		/// </summary>
		public static long TotalNetworkCallsTime = 0;

		public static string GetRequest (string callerName, string url)
		{
			return Send (callerName, "GET", APIHandling.GetAgentURL (url, false), null);
		}

		public static string GetTestRunRequest (string callerName, string url)
		{
			return Send (callerName, "GET", APIHandling.GetAgentURL (url, true), null);
		}

		public static string PostTestRunRequest (string callerName, string url, Object data)
		{
			// The payload object is serialized to JSON by the shared jsonUtil before sending.
			return Send (callerName, "POST", APIHandling.GetAgentURL (url, true), jsonUtil.GetJsonString (data));
		}

		private static string Send (string callerName, string method, string url, string body)
		{
			Stopwatch time = Stopwatch.StartNew ();
			try {
				APIHandling.logMessage (callerName + ": " + method + " " + url);
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create (url);
				request.Method = method;
				request.Timeout = APIHandling.WebTimeout;
				// GET calls pass a null body, so no request stream is opened and no content type
				// is set.
				if (body != null) {
					byte[] bytes = Encoding.UTF8.GetBytes (body);
					request.ContentType = "application/json";
					using (Stream stream = request.GetRequestStream ()) {
						stream.Write (bytes, 0, bytes.Length);
					}
				}
				using (WebResponse response = request.GetResponse ())
				using (StreamReader reader = new StreamReader (response.GetResponseStream (), Encoding.UTF8)) {
					return reader.ReadToEnd ();
				}
			} catch (Exception ex) {
				APIHandling.logMessage (callerName + ": EXCEPTION: " + ex.Message);
				throw;
			} finally {
				// Adding the time in finally counts a call even when it throws.
				TotalNetworkCallsTime += time.ElapsedMilliseconds;
			}
		}
	}
}
