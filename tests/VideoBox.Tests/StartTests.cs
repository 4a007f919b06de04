/*
 * Starts the built VideoBox.dll as its own process on a free loopback port and talks to it as a
 * browser would. It fetches the host page and blazor.webview.js over HTTP, then attaches over the
 * /_webview WebSocket and reads frames until the manager attaches a component to #app. A second
 * test deletes the installed ffmpeg, installs it again, and checks the copy's bytes, its execute
 * bit and that it runs.
 */
using System.Net.WebSockets;
using System.Text;

namespace VideoBox.Tests;

public class StartTests
{
    [Fact]
    public async Task Program_serves_the_host_page_and_renders_it_over_the_bridge()
    {
        var url = TestHost.LoopbackUrl();
        // StartAsync waits for the address line that the BlazorWebView stub prints once Kestrel
        // has started.
        using var program = await TestHost.StartAsync("VideoBox.dll", url, $"Video Box is running at {url}");
        try
        {
            using var http = new HttpClient();
            var page = await http.GetStringAsync(url + "/");
            Assert.Contains("<div id=\"app\">", page);
            Assert.Contains("_framework/blazor.webview.js", page);
            // The framework script talks through window.external, which the bridge script injected
            // into the host page defines.
            Assert.Contains("window.external.sendMessage", await http.GetStringAsync(url + "/_framework/blazor.webview.js"));

            // The page's first message attaches it; the manager answers by attaching Routes to #app.
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(url.Replace("http", "ws") + "/_webview"), default);
            // AttachPage carries the base URI and the page URI, which are both url/ here.
            await socket.SendAsync(Encoding.UTF8.GetBytes($"__bwv:[\"AttachPage\",\"{url}/\",\"{url}/\"]"), WebSocketMessageType.Text, true, default);
            var buffer = new byte[64 * 1024];
            string message;
            do
                message = Encoding.UTF8.GetString(buffer, 0, (await socket.ReceiveAsync(buffer, default).WaitAsync(TimeSpan.FromSeconds(30))).Count);
            while (!message.StartsWith("__bwv:[\"AttachToDocument\""));
            Assert.StartsWith("__bwv:[\"AttachToDocument\",0,\"#app\"", message);
        }
        finally
        {
            // The program is killed in finally, so it ends even when an assertion fails.
            program.Kill(true);
        }
    }

    [Fact]
    public async Task First_start_installs_the_bundled_ffmpeg_into_app_data()
    {
        var installed = Path.Combine(TestHost.Home, ".config", "Valtevia", "VideoBox_2", "Assets", "ffmpeg.exe");
        // TestHost's module initializer has already installed ffmpeg. Deleting it makes this call
        // perform the copy again.
        if (File.Exists(installed))
            File.Delete(installed);

        Assert.Equal(installed, await App.CopyFfmpegToAppDataFolder());

        Assert.Equal(await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "ffmpeg.exe")), await File.ReadAllBytesAsync(installed));
        Assert.True(File.GetUnixFileMode(installed).HasFlag(UnixFileMode.UserExecute));
        Assert.StartsWith("ffmpeg version", TestHost.Run(installed, "-version"));
    }
}
