namespace DataHandling
{
	/// <summary>
	/// The generated half of the bridge: the Java class object of APIHandling's proxy.
	/// </summary>
	internal class __APIHandling
	{
		internal static global::java.lang.Class staticClass = new global::java.lang.Class (typeof (APIHandling).FullName);
	}
}
