/*
 * Binds one native export of Microsoft.WindowsAppRuntime.dll for internal managed callers through
 * platform invoke.
 */
#pragma warning disable 1591, 8305 // Ignore "Missing XML Comment" and "WindowsRuntimeType is for evaluation purposes only and is subject to change or removal in future updates." warnings

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal static class NativeMethods
    {
    /// <summary>
    /// ExactSpelling makes the runtime look up this exact export name, without trying A- or
    /// W-suffixed variants.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
  }
}
