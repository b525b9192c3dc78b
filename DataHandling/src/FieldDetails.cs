/*
 * Pairs a type string with a value string.
 */
namespace DataHandling
{
	internal class FieldDetails
	{
		public string type {get; set;}

		public string value {get; set;}
	}
}
