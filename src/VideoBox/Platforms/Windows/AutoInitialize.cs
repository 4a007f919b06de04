/*
 * Runs once when the module loads, before its other code: sets the runtime base-directory variable
 * to the app folder, then calls WindowsAppRuntime_EnsureIsLoaded and discards its result.
 */
using System.Runtime.CompilerServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal class AutoInitialize
    {
        [ModuleInitializer]
        internal static void AccessWindowsAppSDK()
        {
            Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", AppContext.BaseDirectory);
            _ = NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
