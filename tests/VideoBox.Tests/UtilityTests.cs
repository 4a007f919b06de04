/*
 * Calls Utility directly on edge inputs. A zoom outside 0 to 100 percent must throw
 * ArgumentOutOfRangeException, and a thumbnail of a non-video must return (false, 0). A failing
 * ffmpeg run must throw.
 */
using VideoBox.Classes;

namespace VideoBox.Tests;

public class UtilityTests
{
    [Fact]
    public void A_zoom_outside_0_to_100_percent_is_refused()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => Utility.GetWidthByPercentage(-1, 1920));
        Assert.Throws<ArgumentOutOfRangeException>(() => Utility.GetWidthByPercentage(101, 1920));
    }

    [Fact]
    public void A_thumbnail_of_a_file_that_is_no_video_fails_with_no_width()
    {
        var notAVideo = Path.Combine(TestHost.Home, "readme.mp4");
        File.WriteAllText(notAVideo, "not a video");

        Assert.Equal((false, 0), Utility.GetVideoThumbnail(notAVideo, Path.Combine(TestHost.Home, "readme.jpg")));
    }

    [Fact]
    public void A_failing_ffmpeg_run_throws()
    {
        // Assert.Throws matches the exact type, so a subclass of Exception would fail this test.
        Assert.Throws<Exception>(() => Utility.RunFFmpegProcess($"-y -i \"{Path.Combine(TestHost.Home, "missing.mp4")}\" out.mp4"));
    }
}
