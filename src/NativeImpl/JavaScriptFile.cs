/*
 * Declares JavaScriptFile, an empty class with no members or behavior.
 */
namespace NativeImpl
{
    public class JavaScriptFile
    {
    }
}
