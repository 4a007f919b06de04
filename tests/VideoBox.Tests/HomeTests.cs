/*
 * Renders Home under bUnit, backed by the app's services, and walks the editor as a user would.
 * ImportAsync feeds the console file picker and steps into the editor, and GenerateAsync picks a
 * preset and feeds the console file saver. The written videos are then measured with ffprobe and
 * sampled with ffmpeg. Utility._ffmpegProcessPercentage is static and shared by the whole process.
 * Tests therefore reset it before the step they measure, so a later value reflects only that step.
 */
using System.Diagnostics;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using VideoBox.Classes;
using VideoBox.Views.Pages;

namespace VideoBox.Tests;

// The editor's jobs, behind the licence check: Home rendered directly, as the program joins it.
public sealed class HomeTests : IDisposable
{
    /// <summary>
    /// This is the image source the thumbnail keeps when no thumbnail was made.
    /// </summary>
    const string Placeholder = "assets/images/Video-Box-Logo.png";

    readonly BunitContext _context = new();
    readonly IRenderedComponent<Home> _home;

    public HomeTests()
    {
        _context.Services.AddFallbackServiceProvider(MauiProgram.CreateMauiApp().Services);
        // bUnit's JS interop throws on calls that were not planned, and opening the preset
        // dropdown calls openDropdown.
        _context.JSInterop.SetupVoid("openDropdown");
        _home = _context.Render<Home>();
    }

    public void Dispose() => _context.Dispose();

    /// <summary>
    /// An empty answer cancels the pick. The overlay assertion checks that the Browse handler has
    /// cleared the loading state before Next is pressed.
    /// </summary>
    async Task ImportAsync(string answer)
    {
        TestHost.Answer(answer);
        await _home.Click("Browse");
        Assert.Empty(_home.FindAll(".overlay-loading"));
        await _home.Click("Next");
    }

    string Thumbnail => _home.Find(".thumb-img img").GetAttribute("src")!;

    string Frame => _home.Find(".resize-frame").GetAttribute("style")!;

    /// <summary>
    /// The frame is pressed at x = 500, moved to 500 + deltaX and released. A delta of 60 is
    /// expected to leave the frame at left: 60px.
    /// </summary>
    async Task DragFrameAsync(int deltaX)
    {
        await _home.Find(".resize-frame").MouseDownAsync(new MouseEventArgs { ClientX = 500 });
        await _home.Find(".vid-sec").MouseMoveAsync(new MouseEventArgs { ClientX = 500 + deltaX });
        await _home.Find(".vid-sec").MouseUpAsync(new MouseEventArgs());
    }

    // The mean colour of the top left 8x8 pixels of the first frame.
    static byte[] Corner(string video)
    {
        // Cropping the top-left 8x8 block and scaling it to 1x1 averages it into a single rgb24
        // pixel. That pixel is written to stdout as exactly 3 bytes.
        using var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -i {video} -vf crop=8:8:0:0,scale=1:1 -frames:v 1 -f rawvideo -pix_fmt rgb24 -") { RedirectStandardOutput = true })!;
        var rgb = new byte[3];
        ffmpeg.StandardOutput.BaseStream.ReadExactly(rgb);
        ffmpeg.WaitForExit();
        return rgb;
    }

    /// <summary>
    /// The tolerance absorbs lossy encoding: the channel differences are summed. For example,
    /// (100,100,100) against (110,95,100) gives 10 + 5 + 0 = 15, which passes.
    /// </summary>
    static void AssertColour(byte[] expected, byte[] actual) =>
        Assert.True(expected.Zip(actual).Sum(c => Math.Abs(c.First - c.Second)) < 30, $"{Convert.ToHexString(expected)} is not {Convert.ToHexString(actual)}");

    /// <summary>
    /// The answer is returned so callers can use the saved path as the output to inspect.
    /// </summary>
    async Task<string> GenerateAsync(string preset, string answer)
    {
        await _home.FindAll("li.option").First(o => o.TextContent == preset).ClickAsync(new MouseEventArgs());
        TestHost.Answer(answer);
        await _home.Click("Generate");
        return answer;
    }

    [Fact]
    public async Task Import_makes_a_thumbnail_of_the_picked_video()
    {
        await ImportAsync(TestHost.MakeVideo("320x240"));

        Assert.StartsWith("data:image/jpeg;base64,", Thumbnail);
    }

    [Fact]
    public async Task Import_cancelled_or_of_a_file_that_is_no_video_leaves_no_thumbnail()
    {
        await ImportAsync("");
        Assert.Equal(Placeholder, Thumbnail);

        var notAVideo = Path.Combine(TestHost.Home, "notes.mp4");
        File.WriteAllText(notAVideo, "not a video");
        // Back returns to the import step, so the second import starts from the Browse button
        // again.
        await _home.Click("Back");
        await ImportAsync(notAVideo);
        Assert.Equal(Placeholder, Thumbnail);
    }

    [Fact]
    public async Task Editor_sets_preset_colour_zoom_and_frame_position()
    {
        await _home.Click("Next");
        Assert.Contains("aspect-ratio: 16/9;", Frame);

        await _home.Find(".select-btn").ClickAsync(new MouseEventArgs());
        _context.JSInterop.VerifyInvoke("openDropdown");
        await _home.FindAll("li.option").First(o => o.TextContent == "9:16").ClickAsync(new MouseEventArgs());
        Assert.Contains("aspect-ratio: 9/16;", Frame);
        Assert.Equal("9:16", _home.Find(".sBtn-text").TextContent);

        await _home.Find("input[type=color]").InputAsync(new ChangeEventArgs { Value = "#112233" });
        Assert.Contains("background-color: #112233;", _home.Find(".vid-sec").GetAttribute("style"));

        await _home.Find("input[type=range]").InputAsync(new ChangeEventArgs { Value = "50" });
        Assert.StartsWith("width: 50%;", _home.Find(".thumb-img img").GetAttribute("style"));
        Assert.Equal("50%", _home.Find(".zoom-pre").TextContent);

        await DragFrameAsync(60);
        // A move after release must not shift the frame, so the offset stays at the dragged 60px.
        await _home.Find(".vid-sec").MouseMoveAsync(new MouseEventArgs { ClientX = 900 });
        Assert.Contains("left: 60px;", Frame);

        await _home.Click("Back");
        Assert.NotEmpty(_home.FindAll("button").Where(b => b.TextContent.Trim() == "Browse"));
    }

    [Fact]
    public async Task Generate_writes_the_framed_part_of_the_video_with_progress_and_success()
    {
        // Resetting here means a positive value afterwards proves that this generation reported
        // progress.
        Utility._ffmpegProcessPercentage = 0;
        var input = TestHost.MakeVideo("1920x1080");
        await ImportAsync(input);
        await DragFrameAsync(-420); // from the centre to the video's left edge

        var output = await GenerateAsync("1:1", Path.Combine(TestHost.Home, "square.mp4"));

        Assert.Equal("1080,1080", TestHost.Size(output));
        // With the frame at the video's left edge, the output's top-left corner should match the
        // input's.
        AssertColour(Corner(input), Corner(output));
        Assert.True(Utility._ffmpegProcessPercentage > 0);
        // The progress bar's width is expected to equal the shared percentage.
        Assert.Contains($"width: {Utility._ffmpegProcessPercentage}%;", _home.Find(".pg-fill").GetAttribute("style"));
        Assert.Contains("show d-block", _home.Modal("Video Created Successfully"));
        await _home.Click("Okay");
        Assert.DoesNotContain("show", _home.Modal("Video Created Successfully"));
    }

    [Fact]
    public async Task Generate_pads_a_video_smaller_than_the_frame_in_the_background_colour()
    {
        await ImportAsync(TestHost.MakeVideo("320x240"));

        var output = await GenerateAsync("1:1", Path.Combine(TestHost.Home, "padded.mp4"));

        Assert.Equal("1080,1080", TestHost.Size(output));
        // A 320x240 video cannot fill a 1080x1080 frame, so the corner is padding. The padding is
        // compared with this fixed colour.
        AssertColour([0x4A, 0xB5, 0x51], Corner(output));
    }

    [Fact]
    public async Task Generate_cancelled_runs_nothing()
    {
        await ImportAsync(TestHost.MakeVideo("320x240"));
        // The reset comes after the import, so only the generate step is measured.
        Utility._ffmpegProcessPercentage = 0;

        await GenerateAsync("1:1", "");

        Assert.Equal(0, Utility._ffmpegProcessPercentage);
        Assert.DoesNotContain(_home.FindAll(".modal"), m => m.ClassName!.Contains("show"));
    }

    [Fact]
    public async Task Exit_asks_first_and_Yes_ends_the_program()
    {
        // The program reads ASPNETCORE_URLS when it starts serving. A free loopback port keeps it
        // from clashing with other listeners.
        Environment.SetEnvironmentVariable("ASPNETCORE_URLS", TestHost.LoopbackUrl());
        // Run blocks until the application quits, so it runs on the thread pool. The test then
        // waits for Application.Current before driving Exit.
        var run = Task.Run(() => new Program().Run([]));
        Assert.True(SpinWait.SpinUntil(() => Microsoft.Maui.Controls.Application.Current != null, TimeSpan.FromSeconds(30)));
        await _home.Click("Next");

        await _home.Click("Exit");
        Assert.Contains("show d-block", _home.Modal("Are you sure you want to exit?"));
        await _home.Click("No");
        Assert.DoesNotContain("show", _home.Modal("Are you sure you want to exit?"));
        // After No, the program must still be running. Only Yes is expected to finish the run
        // within 30 s.
        Assert.False(run.IsCompleted);

        await _home.Click("Exit");
        await _home.Click("Yes");
        await run.WaitAsync(TimeSpan.FromSeconds(30));
    }
}
