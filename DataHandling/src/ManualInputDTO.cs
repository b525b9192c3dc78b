/*
 * Holds the answer to a manual-input request: an action string (the RETRY, PROCEED and ABORT
 * constants are provided), the entered data, and the ManualInputField it refers to. The properties
 * simply store and return their values.
 */
using log4net;
using log4net.Config;

namespace DataHandling
{
	public class ManualInputDTO
	{
		private string actionInternal;

		private string dataInternal;

		private ManualInputField fieldInternal;

		public static readonly string ManualInputAction_RETRY = "RETRY";

		public static readonly string ManualInputAction_PROCEED = "PROCEED";

		public static readonly string ManualInputAction_ABORT = "ABORT";

		public string action
		{
			get
			{
				return actionInternal;
			}
			set
			{
				actionInternal = value;
			}

		}

		public string data
		{
			get
			{
				return dataInternal;
			}
			set
			{
				dataInternal = value;
			}

		}

		public ManualInputField field
		{
			get
			{
				return fieldInternal;
			}
			set
			{
				fieldInternal = value;
			}

		}
	}

}
