/*
 * Declares an empty public class whose constructor does nothing.
 */
namespace GFramework
{
    public class Class1
    {
        public Class1()
        {
            
        }
    }
}
