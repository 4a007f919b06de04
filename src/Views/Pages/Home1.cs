using System;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Storage;
using VideoBox.Classes;

namespace VideoBox.Views.Pages
{
    /// <summary>
    /// Blazor page component that builds its markup in C# instead of Razor. It holds the editor
    /// state as private properties and re-renders after each event handler it registers.
    /// </summary>
    [Route("/a")]
    public class Home1 : ComponentBase
    {
        /// <summary>
        /// These strings are both the option values sent to OnPresetChanged and the labels its
        /// switch matches, so a preset added here without a matching case falls through to the 1:1
        /// ratio.
        /// </summary>
        private static readonly string[] SizePresets = { "1:1", "2:3", "4:5", "9:16", "16:9", "21:9" };

        [Inject]
        private IFileSaver FileSave { get; set; }

        private string VideoPath { get; set; } = string.Empty;
        private string ThumbnailPath { get; set; } = string.Empty;
        /// <summary>
        /// Percentage width of the thumbnail. The range input keeps it between 5 and 100.
        /// </summary>
        private int ZoomLevel { get; set; } = 100;
        private string BackgroundColor { get; set; } = "#ffffff";
        /// <summary>
        /// Pixel width and height of the dashed frame. A preset recomputes the width from the
        /// height, and the height itself is not changed here.
        /// </summary>
        private int FrameWidth { get; set; } = 1080;
        private int FrameHeight { get; set; } = 600;
        /// <summary>
        /// Pixel offset of the frame inside the editor container. Dragging changes only FrameLeft.
        /// </summary>
        private int FrameTop { get; set; } = 3;
        private int FrameLeft { get; set; } = 220;


        private bool IsDragging { get; set; }
        /// <summary>
        /// Snapshots taken on mouse down, so each move computes its offset from the press point
        /// rather than adding up per-event deltas.
        /// </summary>
        private int StartX { get; set; }
        private int StartY { get; set; }
        private int InitialTop { get; set; }
        private int InitialLeft { get; set; }

        /// <summary>
        /// Each section uses its own range of constant sequence numbers, so the numbers stay
        /// ascending and the renderer can match each frame to its source position across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildPresetSelector(builder);
            builder.AddMarkupContent(28, "\r\n\r\n");
            BuildColorPicker(builder);
            builder.AddMarkupContent(36, "\r\n\r\n");
            BuildZoomRange(builder);
            builder.AddMarkupContent(52, "\r\n\r\n");
            BuildButtons(builder);
            builder.AddMarkupContent(60, "\r\n\r\n");
            BuildEditor(builder);
        }

        private void BuildPresetSelector(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMarkupContent(1, "<label for=\"sizePreset\">Select Size Preset:</label>\r\n    ");
            builder.OpenElement(2, "select");
            builder.AddAttribute(3, "id", "sizePreset");
            builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPresetChanged));
            // Every option reuses sequence numbers 5 to 7, which the renderer allows because they
            // come from the same source position inside the loop.
            foreach (string preset in SizePresets)
            {
                builder.OpenElement(5, "option");
                builder.AddAttribute(6, "value", preset);
                builder.AddContent(7, $"({preset})");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildColorPicker(RenderTreeBuilder builder)
        {
            builder.OpenElement(29, "div");
            builder.AddMarkupContent(30, "<label for=\"bgColorPicker\">Select Background Color:</label>\r\n    ");
            builder.OpenElement(31, "input");
            builder.AddAttribute(32, "type", "color");
            builder.AddAttribute(33, "id", "bgColorPicker");
            // The value is bound one way, and OnColorChanged writes the picked color back so the
            // next render keeps it.
            builder.AddAttribute(34, "value", BackgroundColor);
            builder.AddAttribute(35, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnColorChanged));
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildZoomRange(RenderTreeBuilder builder)
        {
            builder.OpenElement(37, "div");
            builder.OpenElement(38, "label");
            builder.AddAttribute(39, "for", "zoomRange");
            builder.AddContent(40, "Zoom: ");
            // Renders the current ZoomLevel, so the label follows the slider after each render.
            builder.AddContent(41, ZoomLevel);
            builder.AddContent(42, "%");
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n    ");
            builder.OpenElement(44, "input");
            builder.AddAttribute(45, "type", "range");
            builder.AddAttribute(46, "id", "zoomRange");
            builder.AddAttribute(47, "min", "5");
            builder.AddAttribute(48, "max", "100");
            builder.AddAttribute(49, "step", "1");
            builder.AddAttribute(50, "value", ZoomLevel);
            // oninput fires continuously while the slider moves, not only on release.
            builder.AddAttribute(51, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnZoomChanged));
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(53, "div");
            builder.OpenElement(54, "button");
            // An EventCallback re-renders the component after the handler finishes, including
            // after the awaited picker task.
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportVideoAsync));
            builder.AddContent(56, "Import");
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n    ");
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateNewVideo));
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildEditor(RenderTreeBuilder builder)
        {
            builder.OpenElement(61, "div");
            // The container is the positioning context for the absolutely placed frame. overflow
            // hidden clips any part of the frame dragged past its edges.
            builder.AddAttribute(62, "style",
                $"position: relative; width: 100%; height: 705px; background-color: {BackgroundColor}; overflow: hidden;");
            // Move and release are handled on the container rather than the frame, so a fast drag
            // that leaves the frame still moves it.
            builder.AddAttribute(63, "onmousemove", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseMove));
            builder.AddAttribute(64, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, StopDragging));

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "style",
                "position: absolute; top: 50%; left: 0; right: 0; transform: translateY(-50%); width: 75%;");
            builder.OpenElement(67, "img");
            builder.AddAttribute(68, "src", ThumbnailPath);
            builder.AddAttribute(69, "alt", "Video Thumbnail");
            // The width is relative to the 75%-wide wrapper. For example, a ZoomLevel of 50 makes
            // the image half of that, about 37.5% of the container.
            builder.AddAttribute(70, "style", $"width: {ZoomLevel}%; height: auto; display: block; margin: 0 auto;");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n\r\n    ");

            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "style",
                $"border: 2px dashed #000; position: absolute; cursor: move; width: {FrameWidth}px; height: {FrameHeight}px; top: {FrameTop}px; left: {FrameLeft}px;");
            // Only mouse down is on the frame itself. It arms dragging, and the container's
            // handlers do the rest.
            builder.AddAttribute(74, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, StartDragging));
            builder.CloseElement();

            builder.CloseElement();
        }

        private async Task ImportVideoAsync()
        {
            try
            {
                var pickOptions = new PickOptions
                {
                    FileTypes = FilePickerFileType.Videos,
                    PickerTitle = "Select a Video"
                };

                // FilePicker.PickAsync returns null when the user cancels, so the ?. and ??
                // operators keep the previous VideoPath.
                VideoPath = (await FilePicker.PickAsync(pickOptions))?.FullPath ?? VideoPath;
            }
            catch (Exception ex)
            {
                // Picker errors are written to the console and swallowed, so the page stays usable
                // and VideoPath is unchanged.
                Console.WriteLine($"Error picking file: {ex.Message}");
            }
        }

        private void OnPresetChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                string presetValue = (string)e.Value;
                float aspectRatio = 1.0f; // Default to 1:1

                switch (presetValue)
                {
                    case "1:1":
                        aspectRatio = 1.0f;
                        break;
                    case "2:3":
                        aspectRatio = 2.0f / 3.0f;
                        break;
                    case "4:5":
                        aspectRatio = 4.0f / 5.0f;
                        break;
                    case "9:16":
                        aspectRatio = 9.0f / 16.0f;
                        break;
                    case "16:9":
                        aspectRatio = 16.0f / 9.0f;
                        break;
                    case "21:9":
                        aspectRatio = 21.0f / 9.0f;
                        break;
                    default:
                        break;
                }

                // The height stays fixed and the width follows the ratio. For example, 16:9 with a
                // height of 600 gives 1066.67, truncated to 1066; 9:16 gives 337.5, truncated to
                // 337; and an unknown value keeps the ratio at 1, giving 600.
                FrameWidth = (int)(FrameHeight * aspectRatio);
            }
        }
        private void OnColorChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                // A color input reports its value as a "#rrggbb" string, which goes straight into
                // the container's style.
                BackgroundColor = (string)e.Value;
            }
        }

        private void StartDragging(MouseEventArgs e)
        {
            IsDragging = true;
            // ClientX is a double viewport coordinate, and it is truncated to whole pixels.
            StartX = (int)e.ClientX;
            InitialTop = FrameTop;
            InitialLeft = FrameLeft;
        }

        private void OnMouseMove(MouseEventArgs e)
        {
            if (IsDragging)
            {
                // The offset is measured from the press point. For example, pressing at ClientX
                // 500 with FrameLeft 220 and moving to 560 gives a delta of 60, so FrameLeft
                // becomes 280.
                int deltaX = (int)e.ClientX - StartX;

                FrameLeft = InitialLeft + deltaX;
            }
        }

        private void StopDragging(MouseEventArgs e)
        {
            // Clearing the flag makes later mouse moves on the container leave the frame in place
            // until the next mouse down.
            IsDragging = false;
        }

        private void OnZoomChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                // The range input sends integer strings from 5 to 100, which int.Parse reads
                // directly.
                ZoomLevel = int.Parse((string)e.Value);
            }
        }

        private void GenerateNewVideo()
        {
            // The FFmpeg filter chain first scales the input to 608x1080. The pad filter then
            // places it on a 608x1080 canvas, with (ow-iw)/2 and (oh-ih)/2 centering it
            // horizontally and vertically.
            string test_Scale = "scale=608:1080";

            // The color is passed to the pad filter as hex digits without a leading '#'.
            string test_Color = "ffffff";
            string test_Pad = $"pad=608:1080:" +
             $"(ow-iw)/2:(oh-ih)/2:" +
             $"{test_Color}";
            // The output always goes to the same file in the app data directory, and -y lets
            // FFmpeg overwrite it on each run.
            string outputPath = Path.Combine(FileSystem.AppDataDirectory,
                                                 "output_video.mp4");

            try
            {
                // The input and output paths are wrapped in double quotes so that paths containing
                // spaces stay single arguments.
                Utility.RunFFmpegProcess($"-y -i \"{VideoPath}\" " +
                $"-vf \"{test_Scale},{test_Pad}\" \"{outputPath}\"");

                Console.WriteLine("Video generation completed!");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                // After logging, the exception is rethrown, so it propagates out of the click
                // handler.
                throw;
            }
        }
    }
}
