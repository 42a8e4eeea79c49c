/*
 * Contract for a filter that decides whether a given name matches.
 */
namespace ICSharpCode.SharpZipLib.Core
{
    public interface IScanFilter
    {
        bool IsMatch(string name);
    }
}
