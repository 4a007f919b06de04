using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

// The console answers, the app-data folders and the encoder's progress are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoBox.Tests;

static class TestHost
{
    // Fresh home and app-data folders, as on a new machine; programs started by the tests inherit them.
    internal static readonly string Home = Directory.CreateTempSubdirectory("videobox-").FullName;

    /// <summary>
    /// This runs before any test code, so the environment is set before anything reads a home or
    /// config folder.
    /// </summary>
    [ModuleInitializer]
    internal static void UseFreshHome()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Home, ".config")).FullName);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Home, ".local", "share")).FullName);
        // As the program's start does, before any page renders.
        App.CopyFfmpegToAppDataFolder().GetAwaiter().GetResult();
    }

    // What the console's file picker and file saver read next.
    internal static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join('\n', lines) + "\n"));

    internal static string MakeVideo(string size)
    {
        var path = Path.Combine(Home, $"testsrc-{size}.mp4");
        // Videos are cached per size in the shared home, so later tests reuse them.
        if (!File.Exists(path))
            Run("ffmpeg", $"-v error -y -f lavfi -i testsrc=size={size}:rate=25 -t 3 -pix_fmt yuv420p {path}");
        return path;
    }

    // Clicks the button of that text and waits for its handler to finish.
    internal static Task Click<T>(this IRenderedComponent<T> page, string text) where T : IComponent =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text).ClickAsync(new MouseEventArgs());

    // The classes of the modal of that title, "show d-block" while it shows.
    internal static string Modal<T>(this IRenderedComponent<T> page, string title) where T : IComponent =>
        page.FindAll(".modal").First(m => m.TextContent.Contains(title)).ClassName!;

    /// <summary>
    /// csv with p=0 drops the section name, giving "width,height", such as "1080,1080".
    /// </summary>
    internal static string Size(string video) => Run("ffprobe", $"-v error -show_entries stream=width,height -of csv=p=0 {video}");

    internal static string Run(string program, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true })!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // A nonzero exit code fails the calling test.
        Assert.Equal(0, process.ExitCode);
        return output.Trim();
    }

    internal static string LoopbackUrl()
    {
        // Port 0 lets the system pick a free port; the listener is stopped so the started program
        // can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}";
    }

    // Starts a built program of the test's output folder on a loopback address, once it says it listens.
    internal static async Task<Process> StartAsync(string assembly, string url, string listening)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, assembly)) { RedirectStandardOutput = true, RedirectStandardInput = true };
        start.Environment["ASPNETCORE_URLS"] = url;
        var process = Process.Start(start)!;
        string? line;
        do
            line = await process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(60));
        while (line != null && !line.Contains(listening));
        Assert.NotNull(line);
        return process;
    }
}
