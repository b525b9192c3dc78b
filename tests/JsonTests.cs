/*
 * Checks how JsonDataHandling maps JSON onto .NET types. Objects become Dictionaries with an
 * ordered "**KEYS**" list, arrays become Lists, integers become long and nulls are kept. The file
 * also covers NewList's argument handling, and checks that BrowserUtil.ReadChromePrefs rewrites a
 * Chrome prefs file to set the download folder while keeping other settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DataHandling;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataHandling.Tests
{
	public class JsonTests
	{
		JsonDataHandling json = new JsonDataHandling ();

		[Fact]
		public void NestedJsonBecomesListsAndDictionaries ()
		{
			Dictionary<string, object> data = (Dictionary<string, object>) json.ReadJsonData ("{\"steps\": [1, {\"name\": \"x\"}], \"id\": null}");
			Assert.Equal (new List<object> { "steps", "id" }, data["**KEYS**"]);
			Assert.Null (data["id"]);
			List<object> steps = (List<object>) data["steps"];
			// JSON integers come back as long, so the expected value must be 1L, not 1.
			Assert.Equal (1L, steps[0]);
			Assert.Equal ("x", ((Dictionary<string, object>) steps[1])["name"]);
			// convertToStringList turns each item into its string form but keeps nulls as null.
			Assert.Equal (new ArrayList { "1", null }, json.convertToStringList ((List<object>) json.ReadJsonData ("[1, null]")));
		}

		[Fact]
		public void NewListTakesOneListOneStringOrItems ()
		{
			Assert.Equal (new List<object> { "a", "b" }, json.NewList (new List<string> { "a", "b" }));
			// A single string is kept whole instead of being split into characters.
			Assert.Equal (new List<object> { "ab" }, json.NewList ("ab"));
			Assert.Equal (new List<object> { 1, "b" }, json.NewList (1, "b"));
		}

		[Fact]
		public void ChromePrefsGetTheDownloadFolder ()
		{
			string file = Path.GetTempFileName ();
			File.WriteAllText (file, "{\"download\": {\"prompt_for_download\": false}, \"profile\": {\"name\": \"me\"}}");
			BrowserUtil.ReadChromePrefs (file);
			JObject prefs = JObject.Parse (File.ReadAllText (file));
			Assert.Equal ("c:\\temp\\downloads", (string) prefs["download"]["default_directory"]);
			// The existing download setting and unrelated sections survive the rewrite.
			Assert.False ((bool) prefs["download"]["prompt_for_download"]);
			Assert.Equal ("me", (string) prefs["profile"]["name"]);
			File.Delete (file);
		}
	}
}
