// Stand-in for jni4net's .NET runtime, which no registry serves and whose bridge needs a JVM and
// native parts: only java.lang.Class, a Java class object known by its Java name.
namespace java.lang
{
	public class Class
	{
		private string name;

		public Class (string name)
		{
			this.name = name;
		}

		public override string ToString ()
		{
			return "class " + name;
		}
	}
}
