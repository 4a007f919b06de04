// Stand-in for Microsoft.Maui.Hosting, MAUI's BlazorWebView registration and CommunityToolkit.Maui's builder extension.
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace Microsoft.Maui.Hosting
{
    public class MauiApp
    {
        internal MauiApp(IServiceProvider services) => Services = services;

        public IServiceProvider Services { get; }

        public static MauiAppBuilder CreateBuilder() => new();
    }

    public class MauiAppBuilder
    {
        public IServiceCollection Services { get; } = new ServiceCollection();

        public MauiAppBuilder UseMauiApp<TApp>() where TApp : Application
        {
            Services.AddSingleton<Application, TApp>();
            return this;
        }

        // Fonts dress native controls, which the stand-in has none of.
        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configureDelegate)
        {
            configureDelegate(new FontCollection());
            return this;
        }

        public MauiApp Build() => new(Services.BuildServiceProvider());
    }

    public interface IFontCollection
    {
        IFontCollection AddFont(string filename, string? alias = null);
    }

    class FontCollection : IFontCollection
    {
        public IFontCollection AddFont(string filename, string? alias = null) => this;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }
}

namespace CommunityToolkit.Maui
{
    using Microsoft.Maui.Hosting;

    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged here, whereas CommunityToolkit.Maui's version registers
        /// the toolkit's services with the builder.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
