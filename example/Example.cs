// Does what a UFT test script does with DataHandling, for one step: Example.exe AGENT_URL TEST_RUN_EXECUTION_ID
using System;
using System.Collections.Generic;
using System.Reflection;
using DataHandling;

namespace Example
{
	// A script hands InitUFTCallBack a function reference; its default member takes each log line.
	[DefaultMember ("Print")]
	public class LogFunction
	{
		public void Print (string line)
		{
			Console.WriteLine ("log: " + line);
		}
	}

	public class Example
	{
		public static void Main (string[] args)
		{
			// The callback is installed before any agent call, so every request line Restutil logs
			// is printed through LogFunction.
			APIHandling.InitUFTCallBack (new LogFunction ());
			APIHandling.AgentURL = args[0];
			APIHandling.TestRunExecutionId = args[1];
			JsonDataHandling json = new JsonDataHandling ();

			string step = APIHandling.GetTestData ();
			Console.WriteLine ("step: " + step);
			// An object reply becomes a Dictionary whose "**KEYS**" entry lists its keys in
			// document order, which the loop uses to print the fields in order.
			Dictionary<string, object> stepData = (Dictionary<string, object>) json.ReadJsonData (step);
			foreach (object key in (List<object>) stepData["**KEYS**"]) {
				Console.WriteLine ("  " + key + " = " + stepData[(string) key]);
			}
			// The "s" format gives a sortable yyyy-MM-ddTHH:mm:ss timestamp.
			string startTime = DateTime.Now.ToString ("s");
			APIHandling.watch ("step", "TRUE");

			Console.WriteLine ("validation: " + APIHandling.ValidationActual ("1", "Welcome", "T1", "Front", "EQUALS", "V1", "CONTINUE", "true", "PASS", "A1"));

			// The call blocks until the agent returns the operator's answer, which names the
			// action taken and the chosen value.
			string reply = APIHandling.blockUntilManualInput ("Account", ManualInputField.ManualInputFieldType_DROPDOWN, json.NewList ("savings", "checking"));
			Console.WriteLine ("manual input: " + reply);
			ManualInputDTO input = (ManualInputDTO) json.ReadJsonData (reply, json.NewManualInputDTO ());
			HtmlUtil.drawRectangle (100, 100, 200, 30);

			// The step watch is closed before the results are sent.
			APIHandling.restoreWatch ();
			// The step passes only if the operator chose PROCEED, and the chosen value is sent as
			// the result data.
			string status = ManualInputDTO.ManualInputAction_PROCEED.Equals (input.action) ? "PASS" : "FAIL";
			Console.WriteLine ("result: " + APIHandling.SendTestResults (status, "1", startTime, DateTime.Now.ToString ("s"), "", "", status, args[1], input.data, "CONTINUE"));
			Console.WriteLine ("end: " + APIHandling.endRun ());
			// Close removes the highlight drawn by drawRectangle.
			HtmlUtil.Close ();
		}
	}
}
