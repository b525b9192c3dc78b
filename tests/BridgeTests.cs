/*
 * Checks that APIHandling_'s Java class object carries the APIHandling type name.
 */
using DataHandling;
using Xunit;

namespace DataHandling.Tests
{
	public class BridgeTests
	{
		[Fact]
		public void JavaClassNamesAPIHandling ()
		{
			Assert.Equal ("class DataHandling.APIHandling", APIHandling_._class.ToString ());
		}
	}
}
