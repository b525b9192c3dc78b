/*
 * Describes one manual-input field: a label, a type string and an optional list of allowed values.
 * The type starts as NO_FIELD, and AddPossibleValue creates the list on its first use.
 */
using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;

namespace DataHandling
{
	public class ManualInputField
	{
		private string labelInternal;

		private List<Object> possibleValuesInternal;

		/// <summary>
		/// New instances report NO_FIELD until a type is assigned.
		/// </summary>
		private string typeInternal = ManualInputFieldType_NO_FIELD;

			public static readonly string ManualInputFieldType_DROPDOWN = "DROPDOWN";
			public static readonly string ManualInputFieldType_TEXTBOX = "TEXTBOX";
			public static readonly string ManualInputFieldType_NO_FIELD = "NO_FIELD";

			public static readonly string ManualInputFieldType_PASSWORD = "PASSWORD";

		public string label
		{
			get
			{
				return labelInternal;
			}
			set
			{
				labelInternal = value;
			}
		}

		public string type
		{
			get
			{
				return typeInternal;
			}
			set
			{
				typeInternal = value;
			}
		}

		public List<Object> possibleValues
		{
			get
			{
				return possibleValuesInternal;
			}
			set
			{
				possibleValuesInternal = value;
			}
		}

		public void AddPossibleValue(string input)
		{
			// Creates the list on first use, so a field with no values added keeps possibleValues
			// null.
			if (possibleValues == null) {
				possibleValues = new List<Object> ();
			}
			possibleValues.Add (input);
		}


	}
}
