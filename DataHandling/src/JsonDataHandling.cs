/*
 * Converts between JSON text and plain .NET objects. Untyped parsing turns arrays into
 * List<object>, objects into Dictionary<string,object> and scalars into their raw values,
 * recursively through GetObject. Typed parsing deserializes directly to the given type. The New
 * methods return empty containers or DTOs, and the last helpers convert lists to strings and test
 * list membership.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataHandling
{
	public class JsonDataHandling
	{

		public Dictionary<string,Object> NewDictionary(){
			Dictionary<string,Object> dict = new Dictionary<string,Object>();
			return dict;
		}



		public List<object> NewList(){
			List<object> list = new List<object>();
			return list;
		}

		public ManualInputField NewManualInputField(){
			return new ManualInputField ();
		}

		public ManualInputDTO NewManualInputDTO ()
		{
			return new ManualInputDTO ();
		}

		public List<Object> NewList(params Object[] args){
			List<Object> list = new List<object>();
			if (args != null && args.Length > 0) {
				// A single non-string enumerable is flattened, so NewList(new[]{1,2}) gives [1,2].
				// NewList("ab") gives ["ab"], and NewList(1,2) gives [1,2].
				if (args.Length == 1 && args[0] is IEnumerable && !(args[0] is string)) {
					list.AddRange (((IEnumerable) args[0]).Cast<Object> ());
				} else if (args.Length ==1 && args[0] is ICollection) {
					var collection = (ICollection) args[0];
					list.AddRange ((IEnumerable<Object>) collection.GetEnumerator ());
				} else {
					list.AddRange (args);
				}
			}
			return list;
		}

		public Object ReadJsonData(string strJson)
		{
			return ReadGenericJsonData (strJson, null);
		}

		// just in case it is required
		public Object ReadJsonData(string strJson, Object returnType)
		{
			return ReadJsonDataWithType(strJson, returnType.GetType());
		}

		// just in case it is required
		public object ReadJsonDataWithType (string strJson, System.Type returnType)
		{
			return ReadGenericJsonData(strJson , returnType);
		}

		public Object ReadGenericJsonData(String strJson, System.Type t) {
			Object retVal = null;
			if (t == null) {
				// Without a target type, Json.NET returns JToken trees, which GetObject then
				// converts to plain lists, dictionaries and values.
				retVal = JsonConvert.DeserializeObject (strJson);

				retVal = GetObject (retVal);
			} else {
				// With a type, the text is bound directly to that type, and no "**KEYS**" entries
				// are added.
				retVal = JsonConvert.DeserializeObject (strJson, t);
			}
			return retVal;
		}

		public string GetJsonString(Object input) {
			return JsonConvert.SerializeObject (input);
		}

		private object GetObject(Object inputData) {
			Object valueToReturn = inputData;
			if (inputData is JArray) {
				valueToReturn = GetList((JArray) inputData);
			} else if (inputData is JObject) {
				valueToReturn = GetDictionary((JObject) inputData);
			} else if (inputData is JValue) {
				valueToReturn = GetValue ((JValue) inputData);
				// The raw value (for example a long, double, bool, string or null) is not a
				// JToken, so this second pass returns it unchanged.
				valueToReturn = GetObject (valueToReturn);
			}
			return valueToReturn;
		}

		private Object GetValue(JValue keyValue) {
			return keyValue.Value;
		}

		private List<object> GetList(JArray jsonArray) {
			List<object> list = new List<object> ();
			for (int i = 0; i < jsonArray.Count; i++) {
				Object item = jsonArray [i];
				item = GetObject (item);
				list.Add (item);
			}
			return list;
		}

		public Dictionary<string,Object> GetDictionary(JObject obj) {
			Dictionary<string,Object> retVal = new Dictionary<string,Object>();
			foreach (JProperty keyValuePair in obj.Properties()) {
				var value = GetObject (keyValuePair.Value);
				retVal.Add (keyValuePair.Name, value);
			}

			// this can be used to iterate the entire map while keeping the sequence of keys
			retVal.Add("**KEYS**", new List<Object>(retVal.Keys));
			return retVal;
		}

		public ArrayList convertToStringList(List<Object> inputList)
		{
			ArrayList retVal = new ArrayList();
			foreach (var inputValue in inputList) {
				// JSON nulls stay null.
				retVal.Add(inputValue?.ToString());
			}
			return retVal;
		}

		public bool contains (List<Object> inputList, Object check) {
			if (inputList == null || check == null) {
				return false;
			}
			// Membership uses Equals on boxed values, so a long 1 read from JSON does not match an
			// int 1 passed as check.
			return inputList.Contains (check);
		}

	}
}
