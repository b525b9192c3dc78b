using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DataHandling
{
	public class BrowserUtil
	{
		public BrowserUtil ()
		{
		}
		public static void Main(string[] args) {


			string appDataFolder = Path.GetDirectoryName (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData));
			string chromePath = appDataFolder + "\\Local\\Google\\Chrome\\User Data\\Default";
			Console.WriteLine("Chrome Pref File = " + chromePath);

			ReadChromePrefs(chromePath + "\\Preferences");
		}

		public static void ReadChromePrefs(string jsonFile)
		{
			// Read failures occur before the try block, so a missing or locked file throws
			// straight to the caller.
			string json = File.ReadAllText(jsonFile);
			try
			{
				JObject jObj = JObject.Parse(json);
				if (jObj == null)
				{
					return ;
				}

				// A fresh profile has no download section yet.
				JObject downloadObj = (JObject) jObj["download"] ?? new JObject();
				Console.WriteLine(downloadObj.ToString());

				// The download directory is forced to a fixed folder, replacing any earlier value.
				downloadObj["default_directory"] = "c:\\temp\\downloads";
				jObj["download"] =downloadObj ;

				Console.WriteLine(downloadObj.ToString());

				string output = Newtonsoft.Json.JsonConvert.SerializeObject(jObj, Newtonsoft.Json.Formatting.Indented);
				// The whole preferences file is rewritten as indented JSON, keeping every other
				// setting that was parsed.
				File.WriteAllText (jsonFile, output);

			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
