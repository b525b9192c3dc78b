/*
 * Exposes, through a static getter, the java.lang.Class object stored in
 * __APIHandling.staticClass.
 */
namespace DataHandling
{
    public class APIHandling_
    {
        public static global::java.lang.Class _class
        {
            get
            {
                return global::DataHandling.__APIHandling.staticClass;
            }
        }
    }
}
