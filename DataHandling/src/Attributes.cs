/*
 * A plain data holder for one attribute: ids, sequence, wait time, name, type, column, parent and
 * frame ids, index, and its list of FieldDetails.
 */
using log4net;
using log4net.Config;
using System.Collections.Generic;

namespace DataHandling
{
	internal class Attributes
	{

		public int id {get;set;}
		public int seqNo {get;set;}
		public int waitTime {get;set;}
		public string name {get;set;}
		public string type {get; set;}
		public int actionField {get; set;}
		public string columnName {get; set;}
		public List<FieldDetails> fieldDetails {get; set;}

		public int parentAttrId {get;set;}

		public string index {get;set;}
		public int frameAttrId {get;set;}
		public string windowOrFrame{get;set;}
	}
}
