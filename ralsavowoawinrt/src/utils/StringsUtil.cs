/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace ralsavo.woa.winrt.utils
{
    class StringsUtil
    {
        

        public StringsUtil()
        {
        }
    }
}
