/*
 * Groups a browser name, a URL and a list of Transactions.
 */
using System.Collections.Generic;

namespace DataHandling
{
	internal class ExecuteObj
	{

		public string browser {	get;set; }
		public string url {	get;set; }
		public List<Transactions> transactions { get; set; }
	}
}
