// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui: in place of WebView2 a real browser shows the page
// over loopback. Kestrel serves the host page and the app's static files through the served WebViewManager,
// and a WebSocket carries window.external's messages between the page and the manager.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Unlike MAUI's RootComponent, this one has no Parameters property, so every root component is
/// added with ParameterView.Empty and starts without parameters.
/// </summary>
public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}

public class BlazorWebView : View
{
    const string BridgePath = "/_webview";

    public string? HostPage { get; set; }

    public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

    // Serves the page on ASPNETCORE_URLS (default http://localhost:5000) until the application quits or Ctrl+C.
    internal async Task RunAsync(IServiceProvider services, Task quitting)
    {
        var app = WebApplication.Create();
        var ready = new TaskCompletionSource<BrowserWebViewManager>(TaskCreationOptions.RunContinuationsAsynchronously);
        app.UseWebSockets();
        app.Map(new PathString(BridgePath), bridge => bridge.Run(async context =>
            await (await ready.Task).ConnectAsync(await context.WebSockets.AcceptWebSocketAsync())));
        app.Run(async context => await (await ready.Task).ServeAsync(context));
        await app.StartAsync();

        var address = app.Urls.First();
        Console.WriteLine($"Video Box is running at {address}");
        var contentRoot = Path.GetDirectoryName(HostPage) ?? string.Empty;
        var files = Path.Combine(AppContext.BaseDirectory, contentRoot);
        var manager = new BrowserWebViewManager(services, new Uri(address.TrimEnd('/') + "/"),
            Directory.Exists(files) ? new PhysicalFileProvider(files) : new NullFileProvider(), Path.GetRelativePath(contentRoot, HostPage!));
        foreach (var component in RootComponents)
            await manager.Dispatcher.InvokeAsync(() => manager.AddRootComponentAsync(component.ComponentType!, component.Selector!, ParameterView.Empty));
        manager.Navigate("/");
        ready.SetResult(manager);

        await Task.WhenAny(quitting, app.WaitForShutdownAsync());
        await app.StopAsync();
        await manager.DisposeAsync();
    }

    sealed class BrowserWebViewManager(IServiceProvider services, Uri appBaseUri, IFileProvider files, string hostPage)
        : WebViewManager(services, Dispatcher.CreateDefault(), appBaseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        // Defines window.external, which blazor.webview.js talks through, over the bridge's WebSocket.
        const string BridgeScript = "<script>(() => { const socket = new WebSocket(`ws://${location.host}" + BridgePath + "`), pending = [], listeners = [];"
            + " socket.onopen = () => pending.splice(0).forEach(m => socket.send(m)); socket.onmessage = e => listeners.forEach(l => l(e.data));"
            + " window.external = { sendMessage: m => socket.readyState === 1 ? socket.send(m) : pending.push(m), receiveMessage: l => listeners.push(l) }; })();</script>";

        Channel<string>? _outbox;

        internal async Task ServeAsync(HttpContext context)
        {
            var uri = new Uri(appBaseUri, context.Request.Path.Value!.TrimStart('/')).ToString();
            if (!TryGetResponseContent(uri, !Path.HasExtension(context.Request.Path.Value), out var status, out _, out var content, out var headers))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            context.Response.StatusCode = status;
            foreach (var (name, value) in headers)
                context.Response.Headers[name] = value;
            using (content)
            {
                if (!context.Response.ContentType!.StartsWith("text/html"))
                {
                    await content.CopyToAsync(context.Response.Body);
                    return;
                }
                var page = await new StreamReader(content).ReadToEndAsync();
                await context.Response.WriteAsync(page.Replace("</head>", BridgeScript + "</head>"));
            }
        }

        // The newest page's socket gets what the manager sends from now on, through one sender.
        internal async Task ConnectAsync(WebSocket socket)
        {
            var outbox = Channel.CreateUnbounded<string>();
            _outbox = outbox;
            var sending = Task.Run(async () =>
            {
                await foreach (var message in outbox.Reader.ReadAllAsync())
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, default);
            });

            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(buffer, default);
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                MessageReceived(appBaseUri, Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
            }
            outbox.Writer.TryComplete();
            await sending;
        }

        protected override void SendMessage(string message) => _outbox?.Writer.TryWrite(message);

        // The browser loads the page itself.
        protected override void NavigateCore(Uri absoluteUri)
        {
        }
    }
}
