/*
 * Callback signature for progress reports, passing the sender and ProgressEventArgs.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
    using ICSharpCode.SharpZipLib.Core;

    public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
