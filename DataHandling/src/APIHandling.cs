/*
 * A static gateway between the test framework and an agent reached through Restutil, plus the
 * timing state reported alongside step results. Each request method builds a path relative to the
 * agent, and optionally a dictionary or object payload, then hands it to Restutil with a label for
 * logging. Replies come back as raw strings or are parsed by JsonDataHandling into dictionaries.
 * Separately, watch, restoreWatch and addToWatch build up named stopwatch times and extra
 * milliseconds, which SendTestResults merges and posts, and resetWatches clears. AgentURL must be
 * set before GetAgentURL is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using log4net.Config;
using System.IO;

using System.Diagnostics;

namespace DataHandling
{
    public class APIHandling
    {
		//Initialize logger
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Callback object set by InitUFTCallBack; while it is null, logMessage writes to the
        /// console instead.
        /// </summary>
        private static object _UFTCallBackFunction = null;

		/// <summary>
		/// Shared converter used to serialize validation values and to parse agent replies into
		/// dictionaries and lists.
		/// </summary>
		private static JsonDataHandling jsonUtil = new JsonDataHandling();

		/// <summary>
		/// Backing field for AgentURL; once the setter assigns a non-null value, it ends with "/".
		/// </summary>
		private static string AgentURLInternal ;

        //internal test run management variables
        private static string TestRunExecutionIdInternal;
        public static string TestRunExecutionId 
		{
			get
			{
			    return TestRunExecutionIdInternal;
			}
			set
			{
				TestRunExecutionIdInternal = value;

				// Every assignment is logged, so with a callback installed the new id reaches the
				// callback rather than the console.
				logMessage ("Setting TestRunExecutionId to " + TestRunExecutionIdInternal);
			}

		}
		

		public static string AgentURL 
		{
			get
			{
				return AgentURLInternal;
			}
			set
			{
				AgentURLInternal = value;
				// append the url with '/' if agent url does not ends with '/'
				if (AgentURLInternal != null && !AgentURLInternal.EndsWith("/")) {
					AgentURLInternal += "/";
				}
			}

		}

		/// <summary>
		/// Milliseconds an agent request may take; initially no limit.
		/// </summary>
		private static int WebTimeoutInternal = System.Threading.Timeout.Infinite;

		public static int WebTimeout 
		{ 
			get{
				return WebTimeoutInternal;
			}

			set{
				WebTimeoutInternal = value;
			}
		}

        public static void InitUFTCallBack(Object UFTCallBackFunction)
        {
			// From now on logMessage invokes this object instead of writing to the console;
			// passing null switches back to the console.
			_UFTCallBackFunction = UFTCallBackFunction;
        }

		public static void logMessage(string msg)
        {
            if (_UFTCallBackFunction == null)
            {
                System.Console.WriteLine(msg);
            }
            else
            {
            string[] arrMessage = { msg };
                try
                {
                    // An empty member name with InvokeMethod calls the object's default member,
                    // with the message as its only argument. Only TargetInvocationException is
                    // caught and printed, so other failures reach the caller.
                    _UFTCallBackFunction.GetType().InvokeMember("", BindingFlags.InvokeMethod, null, _UFTCallBackFunction, arrMessage, null);
                }
                catch (TargetInvocationException ex)
                {
                    System.Console.WriteLine(ex.ToString());
                }
            }
        }


        public static string GetAgentURL(string additionalURL, bool testRunExecutionRequest)
        {
			// check if additional url is starting with agent url , if yes then simply return it.
			if (additionalURL.StartsWith(AgentURL)) {
				return additionalURL;
			} else {

				if (additionalURL.StartsWith ("/")) {
					// we need to remove / from relative url
					additionalURL = additionalURL.Substring (1);
				}
				return AgentURL + ((testRunExecutionRequest) ? "tre/" + TestRunExecutionId + "/" : "") + additionalURL;
			}

        }

		/// <summary>
		/// Like the other request wrappers here, it passes a log label and a path relative to the
		/// agent to Restutil, and returns the response text without inspecting it.
		/// </summary>
		public static string endRun()
		{
			string reqUrl = "nextStep/uft-testRunComplete";
			string reqResult = Restutil.GetTestRunRequest("endRun" , reqUrl);
			return reqResult;
		}

        public static string continueDebugMode()
        {
			string reqUrl = @"framework/uft/waitOnDebug";
			string reqResult = Restutil.GetTestRunRequest("continueDebugMode" , reqUrl);

            return reqResult;
        }

        public static string GetTestData()
        {
			string reqUrl = @"nextStep/uft";
			string reqResult = Restutil.GetTestRunRequest("GetTestData", reqUrl);

            return reqResult;

        }

        ///<summary>
        ///Get the actions that should be performed on data validation failure
        ///</summary>

        public static string ActionAfterValidation()
        {
			string reqUrl = @"nextActionAfterValidation";
			string reqResult = Restutil.GetTestRunRequest("ActionAfterValidation", reqUrl);
            return reqResult;
        }


        ///<summary>
        ///Utility to get translated expression value from Agent 
        ///</summary>
        ///<param name="ExpressionInput">
        ///Expression in text format
        ///</param>
        public static string GetExpressionValue(string ExpressionInput)
        {
			string reqUrl = "expressionValue";

			Dictionary<string,object> expressionInputMap = new Dictionary<string, object> ();
			expressionInputMap.Add ("expression", ExpressionInput);

			string reqResult = Restutil.PostTestRunRequest("GetExpressionValue" , reqUrl, expressionInputMap);
            return reqResult;
        }


        ///<summary>
        ///Method to send the step execution results back to the Agent
        ///</summary>
        ///<param name="vTestStatus">
        ///Status of the execution of the step
        ///</param>
        ///<param name="vStepRunID">
        ///Unique ID that identifies the step that was just executed 
        ///</param>
        ///<param name="vStartTime">
        ///Execution start time
        ///</param>
        ///<param name="vEndTime">
        ///Execution end time
        ///</param>
        ///<param name="vFailureReason">
        ///Failure reason if the step failed
        ///</param>
        ///<param name="vScreenshotPath">
        ///Path to screenshot if present 
        ///</param>
        ///<param name="ResultTestdata">
        ///Runtime values set by the Framework if any, in XMl string format
        ///<param name="vRunExecutionID">
        ///Unformatted run execution id its will format internal
        ///</param>
        /// </param>

        public static string SendTestResults(string vTestStatus, string vStepRunID, string vStartTime, string vEndTime, string vFailureReason, string vScreenshotPath, string VerificationStatus , string vRunExecutionID, string ResultTestdata, string stractionOnFailure)
        {
			string vURLPath = "saveTestStepResult";
			// Collects per-action milliseconds for the "watches" entry: extra times come first,
			// then each stopwatch's elapsed time is added to them. For example, extra
			// {"NETWORK":120} and stopwatches NETWORK=30 and UI=500 give {"NETWORK":150,"UI":500}.
			Dictionary<string,long> watchMap = new Dictionary<string, long>();

			// copy additionalTimes
			foreach (KeyValuePair<String, long> pair in watchAdditionalTimes) {
				// The extra times are copied into a new map, so adding stopwatch time below leaves
				// watchAdditionalTimes unchanged.
				watchMap.Add(pair.Key, pair.Value);
			}

			// add all remaining running time.
			foreach (KeyValuePair<String, Stopwatch> pair in watches) {
				if (pair.Value.IsRunning) {
					// Stopping every stopwatch ends the timing at the moment of sending. Nothing
					// is cleared here, so a later send without resetWatches reports the same
					// totals again, plus any new time.
					pair.Value.Stop ();
				}
				if (!watchMap.ContainsKey (pair.Key)) {
					watchMap.Add (pair.Key, pair.Value.ElapsedMilliseconds);
				} else {
					watchMap[pair.Key] += pair.Value.ElapsedMilliseconds;
				}
			}

			Dictionary<string,object> extraInputs = new Dictionary<string, object>();
			extraInputs.Add("testRunStepId", vStepRunID);
			extraInputs.Add("status", vTestStatus);
			extraInputs.Add("startTime", vStartTime);
			extraInputs.Add("completedTime", vEndTime);
			extraInputs.Add("failureReason", vFailureReason);
			extraInputs.Add("screenshotPath", vScreenshotPath);
			extraInputs.Add("VerificationStatus", VerificationStatus);
			extraInputs.Add("testRunExecutionId", vRunExecutionID);
			extraInputs.Add("stepData", ResultTestdata);
			extraInputs.Add("actionOnFailure", stractionOnFailure);
			extraInputs.Add("watches", watchMap);

			string strResponse = Restutil.PostTestRunRequest("SendTestResults" , vURLPath, extraInputs);
            
            return strResponse;
        }


        ///<summary>
        ///Posts a validation's actual value on the server, so that final test run report would contain it.
        ///<param name="pActualValue">Actual value in the Object format</param>
        ///<param name="TransactionID">ID of web transaction where validation was done</param>
        ///<param name="ValidationPosition">Fron, Back or Frozen</param>
        ///<param name="ComparisonMethod">Type of operator used for comparison</param>
        ///<param name="ValidationLinkId">DB id which correctly identifies each validation step</param>
        ///</summary>       
        public static string ValidationActual(string ValidationID, Object pActualValue, String TransactionID, String ValidationPosition, string ComparisonMethod, string ValidationLinkId, string actionOnValidationFailure, string isAttributeFound , string status, string parentActionId)
        {
            string strActualValue;
			// Strings are posted as they are; any other value is sent as its JSON text. For
			// example, 5 becomes "5" and a list of 1 and 2 becomes "[1,2]".
			if (pActualValue is string) {
				strActualValue = (string)pActualValue;
			} else {
				strActualValue = jsonUtil.GetJsonString(pActualValue);
			}

			string URLPath = "agentValidation";

			Dictionary<string,object> validationArgs = new Dictionary<string, object>();
			validationArgs.Add("validationPosition", ValidationPosition);
			validationArgs.Add("transactionId", TransactionID);
			validationArgs.Add("validationStatusId", ValidationID);
			validationArgs.Add("value", strActualValue);
			validationArgs.Add("comparisonType", ComparisonMethod);
			validationArgs.Add("validationLinkId", ValidationLinkId);
			validationArgs.Add("actionOnValidationFailure", actionOnValidationFailure);
			validationArgs.Add("isAttributeFound", isAttributeFound);
			validationArgs.Add("status", status);
			validationArgs.Add ("parentActionId", parentActionId);
	
			string strStatus = Restutil.PostTestRunRequest("ValidationActual" ,URLPath, validationArgs);
            return strStatus;
        }


		///<summary>
		///Posts a Local Variable's Update on the server, so that final test run report would contain it.

		///<param name="variableMap">JSON Object Key-Value Pairs which correctly identifies each </param>
		///</summary>       
		public static string UpdateVariableValue(Dictionary<string, Object> variableMap)
		{
			string URLPath = "updateVariableValue";

			string strStatus = Restutil.PostTestRunRequest("UpdateVariableValue", URLPath, variableMap);
			return strStatus;
		}


        ///<summary>
        ///Method to get the translated value
        ///</summary>
        public static Dictionary<string , object> GetTranslation(string projectId, string transactionId, List<string> translationStrings)
        {
			string reqUrl = "project/" + projectId + "/transaction/" + transactionId  + "/translateValues";
			// The path embeds both ids, for example "project/7/transaction/3/translateValues", and
			// the body is the list of strings to translate.
			String reqResult = Restutil.PostTestRunRequest("GetTranslation", reqUrl, translationStrings);
			
			// The cast requires the reply to be a JSON object. The resulting dictionary also holds
			// the "**KEYS**" entry that GetDictionary adds.
			Dictionary<string,object> translationResult = (Dictionary<string,object>) jsonUtil.ReadJsonData(reqResult);

			return translationResult;
        }

		///<summary>
		///Method to get the translated value
		///</summary>
		public static Dictionary<string , object> GetTranslation(string projectId, string transactionId, String data)
		{
			List<string> strList = new List<string> ();
			strList.Add (data);
			// Wraps the single string in a one-element list, so both overloads send the same
			// request shape.
			return GetTranslation (projectId, transactionId, strList);
		}

		public static string monitorDownload(string downloadLocation, string downloadFileName, string status, string referenceId, string initiateTimeout, string downloadTimeout)
		{
			string reqUrl = "framework/uft/monitorDownload";
			Dictionary<string,object> downloadArgs = new Dictionary<string, object>();
			downloadArgs.Add("downloadLocation", downloadLocation);
			downloadArgs.Add("downloadFileName", downloadFileName);
			downloadArgs.Add("status", status);
			downloadArgs.Add("referenceId", referenceId);
			downloadArgs.Add("initiateTimeout", initiateTimeout);
			downloadArgs.Add("downloadTimeout", downloadTimeout);
			string reqResult = Restutil.PostTestRunRequest("monitorDownload", reqUrl, downloadArgs);
			return reqResult;
		}

		/// <summary>
		/// One Stopwatch per action name passed to watch (uppercased there). stopAllWatchesAndStart
		/// keeps at most one of them running.
		/// </summary>
		private static Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();

		/// <summary>
		/// Extra milliseconds per action name, added through addToWatch. watch adds network time
		/// here under "NETWORK".
		/// </summary>
		private static Dictionary<string, long> watchAdditionalTimes = new Dictionary<string, long>();

		/// <summary>
		/// Actions that were left by watch calls with pushToStack "TRUE", popped by restoreWatch.
		/// An entry is null if it was pushed before any action was set.
		/// </summary>
		private static Stack<string> watchActionStack = new Stack<string>();

		/// <summary>
		/// The action most recently passed to watch; null after resetWatches.
		/// </summary>
		private static string lastWatchAction = null;

		public static void resetWatches()
		{
			// Zeroing the network counter too keeps network time from before the reset out of the
			// next TRANSITION.
			Restutil.TotalNetworkCallsTime = 0;
			watchActionStack.Clear();
			watches.Clear();
			watchAdditionalTimes.Clear();
			lastWatchAction = null;
		}

		public static string getLastWatchAction()
		{
			return lastWatchAction;
		}

		//Supporting Function
		private static void stopAllWatchesAndStart(string watchToStart) {
			// Start resumes a stopwatch without resetting it, so time adds up across switches. For
			// example, A runs 100 ms, then B, then A again for 50 ms, giving A a total of 150.
			if (!watches.ContainsKey (watchToStart)) {
				watches.Add (watchToStart, new Stopwatch ());
			}
			foreach (KeyValuePair<string, Stopwatch> pair in watches) {
				if (pair.Key.Equals (watchToStart)) {
					pair.Value.Start();                        
				} else {
					if (pair.Value.IsRunning) {
						pair.Value.Stop ();
					}
				}
			}


		}

		public static string watch(string action, string pushToStack)
		{
			// Blank actions are rejected before any stopwatch or stack change, and the caller gets
			// this marker string instead of a previous action.
			if (action == null || action.Trim().Length == 0) {
				return "no-action-provided";
			}
			action = action.ToUpper();
			// A "transition" action in any case moves the network time gathered so far into the
			// NETWORK extra time and restarts the counter. For example, 230 ms adds 230 to
			// NETWORK.
			if (action.Equals ("TRANSITION")) {
				long tnct = Restutil.TotalNetworkCallsTime;
				logMessage ("Total Network Time is: " + tnct);
				if (tnct > 0) {
					addToWatch ("NETWORK", tnct.ToString ());
					Restutil.TotalNetworkCallsTime = 0;
				}
			}
			// The flag is case-insensitive, so "true" and "True" both push; null counts as
			// "FALSE".
			if (pushToStack == null) {
				pushToStack = "FALSE";
			} else {
				pushToStack = pushToStack.ToUpper ();
			}

			// return result
			var prevAction = lastWatchAction;

			// stack processing
			if ("TRUE".Equals (pushToStack)) {
				// Pushes the action being left, not the new one, so restoreWatch can switch back
				// to it.
				watchActionStack.Push (lastWatchAction);
			}
			lastWatchAction = action;
			stopAllWatchesAndStart (action);
			// Returns the action that was current before this call, which is null on the first
			// call after a reset.
			return prevAction;
		}

		/// <summary>
		/// Pops the most recently pushed action and switches the stopwatches back to it. For
		/// example, watch("A") then watch("B","true") pushes A, and restoreWatch() restarts A and
		/// returns "A". If the stack is empty, or the popped entry is null or empty, no stopwatch
		/// changes and "" is returned.
		/// </summary>
		public static string restoreWatch()
		{
			if (watchActionStack.Count > 0) {
				var lastAction = watchActionStack.Pop ();
				if (watchActionStack.Count > 0) {
					// This value only lasts when no switch happens below, because watch sets
					// lastWatchAction to the popped action.
					lastWatchAction = watchActionStack.Peek ();
				} else {
					lastWatchAction = "";
				}
				if (lastAction != null && lastAction.Length > 0) {
					watch (lastAction, "FALSE");
					// return result
					return lastAction;
				}
			}
			return "";
		}

		public static string addToWatch(string action, string timeInMillis) {
			if (action == null || action.Trim().Length == 0) {
				return "no-action-provided";
			}
			if (timeInMillis == null || timeInMillis.Trim().Length == 0) {
				return "no-timeInMillis-provided";
			}

			// long.Parse throws on non-numeric or out-of-range text, and nothing is recorded in
			// that case.
			long l_timeInMillis = long.Parse (timeInMillis);

			// Time adds up per name. Unlike watch, the name is not uppercased here, so it must
			// already be uppercase to merge with a stopwatch of the same action in
			// SendTestResults.
			if (!watchAdditionalTimes.ContainsKey (action)) {
				watchAdditionalTimes.Add (action, l_timeInMillis);
			} else {
				watchAdditionalTimes[action] += l_timeInMillis;
			}
			return "";
		}

		public static Dictionary<string, Object> getAgentProperties(string frameworkName){
			string reqUrl = "framework/" + frameworkName + "/properties";
			String reqResult = Restutil.GetRequest("getAgentProperties" , reqUrl);

			// The cast requires the reply to be a JSON object; the dictionary includes the
			// "**KEYS**" entry.
			Dictionary<string,object> agentProps = (Dictionary<string,object>) jsonUtil.ReadJsonData(reqResult);

			return agentProps;
		}

		public static string evaluateCondition(string transactionId, string validationLinkId, string validationStatusId, string validationPosition, string parentActionId){
			string reqUrl = "evaluateCondition";
			Dictionary<string,object> postObj = new Dictionary<string, object>();
			postObj.Add("transactionId", transactionId);
			postObj.Add("validationLinkId", validationLinkId);
			postObj.Add("validationStatusId", validationStatusId);
			postObj.Add("validationPosition", validationPosition);
			postObj.Add ("parentActionId", parentActionId);
			string reqResult = Restutil.PostTestRunRequest("evaluateCondition" , reqUrl, postObj);

			return reqResult;
		}

		public static string getUploadFiles(List<Object> fileIds){
			string reqUrl = "remoteFiles";
			string reqResult = Restutil.PostTestRunRequest("remoteFiles", reqUrl, fileIds);
			return reqResult;
		}

		public static Dictionary<string, Object> performStandardValidations(string attributeId, List<Object> applicationErrorList, List<Object> systemErrorList, bool isDialog){
			try {
				logMessage("performStandardValidations: attributeId: " + attributeId);
				logMessage ("performStandardValidations: applicationErrorList: " + jsonUtil.GetJsonString (applicationErrorList));
				logMessage ("performStandardValidations: systemErrorList: " + jsonUtil.GetJsonString (systemErrorList));

				// bool.ToString gives "True" or "False", so the path looks like
				// "standardValidations/12?dialog=False".
				string reqUrl = "standardValidations/" + attributeId + "?dialog=" + isDialog.ToString();

				var postObj = new Dictionary<string, Object>();
				postObj.Add("systemErrors", systemErrorList);
				postObj.Add("applicationErrors", applicationErrorList);

				string reqResult = Restutil.PostTestRunRequest ("standardValidations", reqUrl, postObj);
				logMessage ("performStandardValidations: response: " + reqResult);
				Dictionary<string,Object> dict = (Dictionary<string,Object>) jsonUtil.ReadJsonData(reqResult);
				return dict;
			}
			catch (Exception ex) {
				// Any failure, whether in the request, parsing or the cast, is only logged, and
				// the method then returns null instead of throwing.
				logMessage ("performStandardValidations: EXCEPTION: " + ex.Message + ":" + ex.StackTrace);
			}
			return null;
		}

		public static string takeScreenshot(string type, string reference)
		{
			string reqUrl = "screenshot/" + type + "/" + reference;
			string reqResult = Restutil.GetTestRunRequest("takeScreenshot" , reqUrl);
			return reqResult;
		}

		public static string blockUntilManualInput(string label, string type, List<Object> possibleValues)
		{
			string reqUrl = "blockUntilManualInput";
			ManualInputField inputRequest = new ManualInputField ();
			inputRequest.label = label;
			inputRequest.type = type;
			inputRequest.possibleValues = possibleValues;
			// The whole ManualInputField (label, type and allowed values) is the request body.
			string reqResult = Restutil.PostTestRunRequest("blockUntilManualInput", reqUrl, inputRequest);

			return reqResult;
		}

		public static Dictionary<string, Object> checkIfManualInputRequired(){
			string reqUrl = "checkIfManualInputRequired";
			String reqResult = Restutil.GetTestRunRequest("checkIfManualInputRequired" , reqUrl);
			// The reply must be a JSON object, which is parsed into a dictionary with the
			// "**KEYS**" entry.
			Dictionary<string,object> agentProps = (Dictionary<string,object>) jsonUtil.ReadJsonData(reqResult);

			return agentProps;
		}
	}
}
