/*
 * Runs as the WinUI app's entry point. It verifies the XAML runtime requirements and initializes
 * COM wrappers for WinRT interop. It then starts the XAML application, whose callback installs a
 * dispatcher-queue synchronization context before constructing App, so awaits inside App resume on
 * the UI thread.
 */
using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using WinRT;

namespace VideoBox.WinUI;
public static class Program
{
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1401:P/Invokes should not be visible", Justification = "XAML Islands Compatibility")]
    [global::System.Runtime.InteropServices.DllImport("Microsoft.ui.xaml.dll")]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.SafeDirectories)]
    private static extern void XamlCheckProcessRequirements();

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2406")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.STAThread]
    private static void Main(string[] args)
    {
        XamlCheckProcessRequirements();

        ComWrappersSupport.InitializeComWrappers();
        global::Microsoft.UI.Xaml.Application.Start((p) =>
        {
            // The context wraps the dispatcher queue of the thread running this callback, which is
            // the XAML UI thread.
            var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
            global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            new App();
        });
    }
}
