// Stand-in for Microsoft.Maui's platform application: here a console program that builds the MAUI app,
// creates and starts its window, and hosts the window's page until the application quits.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public interface IActivationState
{
}

public abstract class MauiApplication
{
    protected abstract MauiApp CreateMauiApp();

    public void Run(string[] args)
    {
        var mauiApp = CreateMauiApp();
        var application = mauiApp.Services.GetRequiredService<Application>();
        var window = application.CreateWindow(null);
        window.OnCreated();
        application.OnStart();
        var webView = (BlazorWebView)((ContentPage)window.Page!).Content!;
        webView.RunAsync(mauiApp.Services, application.Quitting).GetAwaiter().GetResult();
    }
}
