// Stand-in for Microsoft.Maui.Controls: the application, its window and pages, with no native controls.
// InitializeComponent reads the class's embedded XAML and builds the BlazorWebView that it declares.
using System.Xml.Linq;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace Microsoft.Maui.Controls;

public class Application
{
    readonly TaskCompletionSource _quit = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Application() => Current = this;

    public static Application? Current { get; private set; }

    public Page? MainPage { get; set; }

    internal Task Quitting => _quit.Task;

    protected internal virtual void OnStart()
    {
    }

    protected internal virtual Window CreateWindow(IActivationState? activationState) => new(MainPage!);

    /// <summary>
    /// Quit here only completes the Quitting task, which ends RunAsync's serving, while MAUI's Quit
    /// closes the application through the platform.
    /// </summary>
    public void Quit() => _quit.TrySetResult();

    protected void InitializeComponent() => Xaml.Load(this);
}

public class Window
{
    public Window(Page page) => Page = page;

    public Page? Page { get; set; }

    public event EventHandler? Created;

#pragma warning disable CS0067 // raised by a native window, which the stand-in has none of
    public event EventHandler? SizeChanged;
#pragma warning restore CS0067

    /// <summary>
    /// X, Y, Width, Height and Title are only stored here and change no window, unlike MAUI, where
    /// setting them moves, resizes or retitles the native window.
    /// </summary>
    public double X { get; set; }

    public double Y { get; set; }

    public double Width { get; set; }

    public double Height { get; set; }

    public string? Title { get; set; }

    internal void OnCreated() => Created?.Invoke(this, EventArgs.Empty);
}

public class Page
{
}

public class ContentPage : Page
{
    public View? Content { get; set; }

    protected void InitializeComponent() => Content = Xaml.Load(this);
}

public class View
{
}

static class Xaml
{
    // The XAML is embedded under a name ending in the class name; only a BlazorWebView and its RootComponents are built.
    internal static BlazorWebView? Load(object owner)
    {
        var assembly = owner.GetType().Assembly;
        var name = assembly.GetManifestResourceNames().Single(n => n.EndsWith($".{owner.GetType().Name}.xaml"));
        using var stream = assembly.GetManifestResourceStream(name)!;
        var element = XDocument.Load(stream).Descendants().FirstOrDefault(e => e.Name.LocalName == nameof(BlazorWebView));
        if (element == null)
            return null;

        var webView = new BlazorWebView { HostPage = (string?)element.Attribute("HostPage") };
        foreach (var component in element.Descendants().Where(e => e.Name.LocalName == nameof(RootComponent)))
        {
            // ComponentType="{x:Type prefix:Name}", the prefix standing for "clr-namespace:Namespace"
            var type = ((string)component.Attribute("ComponentType")!).Trim('{', '}').Split(' ')[1].Split(':');
            var clrNamespace = component.GetNamespaceOfPrefix(type[0])!.NamespaceName.Split(';')[0]["clr-namespace:".Length..];
            webView.RootComponents.Add(new RootComponent
            {
                Selector = (string?)component.Attribute("Selector"),
                ComponentType = assembly.GetType($"{clrNamespace}.{type[1]}", true),
            });
        }
        return webView;
    }
}
