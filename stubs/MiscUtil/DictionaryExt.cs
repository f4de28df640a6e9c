// Stand-in for MiscUtil's MiscUtil.Collections.Extensions namespace, which two track files import; they call none of its members.
namespace MiscUtil.Collections.Extensions
{
    public static class DictionaryExt
    {
    }
}
