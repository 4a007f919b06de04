/*
 * Renders page Home1 under bUnit, with the app's own services as a fallback provider. It drives
 * the page through its buttons and size preset. It checks two things: a picked 320x240 video ends
 * up as a 608x1080 video in app data, and the 9:16 preset sizes the dashed frame.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using VideoBox.Views.Pages;

namespace VideoBox.Tests;

// Page /a, the earlier editor, rendered directly behind the licence check.
public sealed class Home1Tests : IDisposable
{
    readonly BunitContext _context = new();
    readonly IRenderedComponent<Home1> _page;

    public Home1Tests()
    {
        _context.Services.AddFallbackServiceProvider(MauiProgram.CreateMauiApp().Services);
        _page = _context.Render<Home1>();
    }

    public void Dispose() => _context.Dispose();

    [Fact]
    public async Task Import_then_Generate_writes_the_portrait_video_to_app_data()
    {
        var output = Path.Combine(FileSystem.AppDataDirectory, "output_video.mp4");
        // Deleting any earlier output means the size check can only pass on a file this run wrote.
        File.Delete(output);
        TestHost.Answer(TestHost.MakeVideo("320x240"));

        // The buttons are found by position, and the order matters: the first click imports the
        // answered path and the second generates from it.
        await _page.FindAll("button")[0].ClickAsync(new MouseEventArgs());
        await _page.FindAll("button")[1].ClickAsync(new MouseEventArgs());

        Assert.Equal("608,1080", TestHost.Size(output));
    }

    [Fact]
    public async Task A_preset_sets_the_frame_width()
    {
        await _page.Find("#sizePreset").ChangeAsync(new ChangeEventArgs { Value = "9:16" });

        // At a 600px height, a 9:16 frame is 600 * 9 / 16 = 337.5px wide, which the page shows as
        // 337px.
        Assert.Contains("width: 337px; height: 600px;", _page.Find("div[style*='dashed']").GetAttribute("style"));
    }
}
