/*
 * Runs APIHandling against the Stubs.Agent listener on a free loopback port. The listener echoes
 * each request's method, path and body as JSON, so each test reads the reply back to check the URL
 * that was built and the data that was sent. xUnit makes a new AgentTests for every test, so the
 * constructor runs before each one. It points AgentURL at the listener, sets run id 42, installs a
 * fresh log and clears every watch, so no state carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DataHandling;
using Xunit;

// APIHandling's state is process-wide, so no two tests may run at once.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace DataHandling.Tests
{
	[DefaultMember ("Write")]
	public class LogLines
	{
		public List<string> lines = new List<string> ();

		public void Write (string line)
		{
			lines.Add (line);
		}
	}

	public class AgentTests
	{
		/// <summary>
		/// Static initializers run in textual order, so port is chosen before the listener is
		/// started on it.
		/// </summary>
		static readonly int port = FreePort ();
		static readonly HttpListener agent = Stubs.Agent.Start (port);
		JsonDataHandling json = new JsonDataHandling ();
		LogLines log = new LogLines ();

		/// <summary>
		/// Binding port 0 lets the OS pick an unused port. The socket is then stopped so the port
		/// can be bound again.
		/// </summary>
		public static int FreePort ()
		{
			TcpListener socket = new TcpListener (IPAddress.Loopback, 0);
			socket.Start ();
			int free = ((IPEndPoint) socket.LocalEndpoint).Port;
			socket.Stop ();
			return free;
		}

		public AgentTests ()
		{
			// The URL is set without a trailing slash, and AgentUrlRules shows the getter
			// returning it with "/" appended.
			APIHandling.AgentURL = "http://127.0.0.1:" + port + "/agent";
			APIHandling.TestRunExecutionId = "42";
			APIHandling.InitUFTCallBack (log);
			APIHandling.resetWatches ();
		}

		Dictionary<string, object> Read (string reply)
		{
			return (Dictionary<string, object>) json.ReadJsonData (reply);
		}

		[Fact]
		public void AgentUrlRules ()
		{
			string agentUrl = "http://127.0.0.1:" + port + "/agent/";
			Assert.Equal (agentUrl, APIHandling.AgentURL);
			// With the test-run flag set, "/nextStep/uft" loses its leading slash and gets
			// "tre/42/" in front. Without the flag the path is simply appended, and a URL that is
			// already absolute is kept as it is.
			Assert.Equal (agentUrl + "tre/42/nextStep/uft", APIHandling.GetAgentURL ("/nextStep/uft", true));
			Assert.Equal (agentUrl + "framework/uft", APIHandling.GetAgentURL ("framework/uft", false));
			Assert.Equal (agentUrl + "remoteFiles", APIHandling.GetAgentURL (agentUrl + "remoteFiles", true));
		}

		[Fact]
		public void TestRunGetReachesItsPathAndLogs ()
		{
			Dictionary<string, object> reply = Read (APIHandling.GetTestData ());
			Assert.Equal ("GET", reply["method"]);
			Assert.Equal ("/agent/tre/42/nextStep/uft", reply["path"]);
			Assert.Contains (log.lines, line => line.StartsWith ("GetTestData"));
		}

		[Fact]
		public void RepliesAreReadIntoDictionaries ()
		{
			Dictionary<string, object> properties = APIHandling.getAgentProperties ("uft");
			Assert.Equal ("/agent/framework/uft/properties", properties["path"]);
			// The keys come in the order in which the listener wrote them.
			Assert.Equal (new List<object> { "method", "path", "body" }, properties["**KEYS**"]);

			Dictionary<string, object> translation = APIHandling.GetTranslation ("p", "t", "hello");
			Assert.Equal ("/agent/tre/42/project/p/transaction/t/translateValues", translation["path"]);
			// The single value to translate is posted as a one-element JSON list.
			Assert.Equal (new List<object> { "hello" }, translation["body"]);
		}

		[Fact]
		public void SendTestResultsAddsWatchTimes ()
		{
			APIHandling.watch ("step", "TRUE");
			// The added milliseconds accumulate, 100000 + 1000 = 101000, on top of the step's own
			// running time. The range allows up to one second of real time.
			APIHandling.addToWatch ("STEP", "100000");
			APIHandling.addToWatch ("STEP", "1000");
			Dictionary<string, object> body = (Dictionary<string, object>) Read (APIHandling.SendTestResults ("PASS", "s1", "t0", "t1", "", "", "OK", "42", "<data/>", "CONTINUE"))["body"];
			Assert.Equal ("PASS", body["status"]);
			Assert.Equal ("s1", body["testRunStepId"]);
			long step = (long) ((Dictionary<string, object>) body["watches"])["STEP"];
			Assert.InRange (step, 101000, 102000);
		}

		[Fact]
		public void WatchesStackAndTransition ()
		{
			// A blank action is refused. The first watch returns null because nothing ran before
			// it, and a later watch returns the previous action in upper case. restoreWatch goes
			// back one level and returns "" once nothing is left.
			Assert.Equal ("no-action-provided", APIHandling.watch (" ", "TRUE"));
			Assert.Null (APIHandling.watch ("login", "TRUE"));
			Assert.Equal ("LOGIN", APIHandling.watch ("search", "true"));
			Assert.Equal ("LOGIN", APIHandling.restoreWatch ());
			Assert.Equal ("LOGIN", APIHandling.getLastWatchAction ());
			Assert.Equal ("", APIHandling.restoreWatch ());
			Assert.Equal ("", APIHandling.getLastWatchAction ());

			// A transition watch with a null flag moves the network time into the NETWORK watch
			// and zeroes the counter, so NETWORK later reports exactly 70.
			Restutil.TotalNetworkCallsTime = 70;
			APIHandling.watch ("transition", null);
			Assert.Equal (0, Restutil.TotalNetworkCallsTime);
			Dictionary<string, object> body = (Dictionary<string, object>) Read (APIHandling.SendTestResults ("PASS", "s1", "", "", "", "", "", "42", "", ""))["body"];
			Dictionary<string, object> watches = (Dictionary<string, object>) body["watches"];
			Assert.Equal (70L, watches["NETWORK"]);
		}

		[Fact]
		public void FailedAgentCallGivesNullValidations ()
		{
			// Nothing listens on a fresh free port, so the call fails. Send logs the EXCEPTION
			// line, and the method returns null instead of throwing.
			APIHandling.AgentURL = "http://127.0.0.1:" + FreePort () + "/";
			Assert.Null (APIHandling.performStandardValidations ("7", new List<object> (), new List<object> (), true));
			Assert.Contains (log.lines, line => line.StartsWith ("performStandardValidations: EXCEPTION"));
		}

		[Fact]
		public void ManualInputProceedsWithFirstValue ()
		{
			// The listener proceeds with the first offered value and echoes the field back, which
			// is why its type comes back as DROPDOWN.
			string reply = APIHandling.blockUntilManualInput ("Pick", ManualInputField.ManualInputFieldType_DROPDOWN, json.NewList ("a", "b"));
			ManualInputDTO answer = (ManualInputDTO) json.ReadJsonData (reply, json.NewManualInputDTO ());
			Assert.Equal (ManualInputDTO.ManualInputAction_PROCEED, answer.action);
			Assert.Equal ("a", answer.data);
			Assert.Equal ("DROPDOWN", answer.field.type);
		}
	}
}
