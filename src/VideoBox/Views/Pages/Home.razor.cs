/*
 * A page for a MAUI app that lets the user pick a video, preview its thumbnail under a movable
 * crop frame of a chosen aspect ratio, and export a reframed copy by building an FFmpeg filter
 * command. Import fills VideoPath, VideoWidth and ThumbnailPath. The preset, colour, zoom and drag
 * handlers adjust frame and zoom fields that both the preview markup and GenerateNewVideo read.
 * GenerateNewVideo gets a destination from the file saver, turns zoom and frame offset into scale,
 * crop and pad arguments, and runs the encoder on a background task while a progress dialog is
 * shown. BuildRenderTree picks the import or editor screen by a flag and always emits the three
 * dialogs, whose visibility comes from their own flags, while a static progress event from Utility
 * triggers re-renders so the progress bar follows Utility._ffmpegProcessPercentage.
 */
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using VideoBox.Classes;

namespace VideoBox.Views.Pages
{
    /// <summary>
    /// Component served at the root route. Its whole UI is written by hand in BuildRenderTree, so
    /// handlers that change a field rely either on Blazor's automatic re-render after an event
    /// callback or on an explicit StateHasChanged.
    /// </summary>
    [Route("/")]
    public class Home : ComponentBase
    {
        /// <summary>
        /// Used only to call the page script function that opens the preset dropdown.
        /// </summary>
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Provides the save dialog. GenerateNewVideo uses it only to obtain a destination path
        /// before encoding.
        /// </summary>
        [Inject]
        private IFileSaver FileSave { get; set; }

        /// <summary>
        /// True shows the import screen and false shows the editor. Only ToggleScreens flips it, so
        /// Next and Back share one handler.
        /// </summary>
        bool _isShowImportScreen = true;
        /// <summary>
        /// Text shown on the preset button. It starts as a placeholder, and the frame keeps its
        /// 16:9 defaults until a preset is picked.
        /// </summary>
        private string SelectedOption { get; set; } = "Select";
        /// <summary>
        /// Preset list rendered as dropdown items. Each Resolution string must match one of the
        /// cases in OnPresetChanged, or the frame width falls back to FrameHeight and AspectRatio
        /// stays as it was.
        /// </summary>
        private List<(string Resolution, string Description)> Options { get; set; } = new()
        {
            ("1:1", "Square: Good for instagram post caurosel ads"),
            ("2:3", "Vertical: Good for Pinterest and Facebook feeds"),
            ("4:5", "Square: Good for post across your social platforms"),
            ("9:16", "Portrait: Good for instagram stories, TikTok and mobile videos"),
            ("16:9", "Widescreens: Good for Youtube, Vimeo, and Facebook covers"),
            ("21:9", "Cinematic: Good for films and blogs banners")
        };
        /// <summary>
        /// Full path of the picked file, also editable through the text box. It is embedded in the
        /// encoder arguments with double quotes stripped.
        /// </summary>
        private string VideoPath { get; set; } = string.Empty;
        /// <summary>
        /// Holds a data URI, not a file path. It stays empty until a thumbnail is extracted, and
        /// while empty the preview shows the logo image instead.
        /// </summary>
        private string ThumbnailPath { get; set; } = string.Empty;
        /// <summary>
        /// Item2 of the thumbnail helper's result, kept only when extraction succeeds (otherwise 0
        /// or the previous value). It is the base that ZoomLevel scales into zoomedWidth for the
        /// output.
        /// </summary>
        private int VideoWidth { get; set; }
        /// <summary>
        /// Percentage from the range slider, 0 to 120. It drives both the preview image width and
        /// the scaled width passed to the encoder.
        /// </summary>
        private int ZoomLevel { get; set; } = 100;
        /// <summary>
        /// A "#rrggbb" string from the colour input. It is painted behind the preview and passed as
        /// the pad colour, so the preview and the output's filled area use the same colour.
        /// </summary>
        private string BackgroundColor { get; set; } = "#4AB551";
        /// <summary>
        /// Output frame size. The height is fixed here and OnPresetChanged derives the width from
        /// it, so the defaults of 1920 by 1080 match the initial 16/9 ratio.
        /// </summary>
        private int FrameWidth { get; set; } = 1920;
        private int FrameHeight { get; set; } = 1080;
        /// <summary>
        /// CSS aspect-ratio value for the on-screen frame. It is written with a slash because that
        /// is the CSS syntax, unlike the colon form used by the presets.
        /// </summary>
        private string AspectRatio { get; set; } = "16/9";
        private int FrameTop { get; set; } = 3;
        /// <summary>
        /// Horizontal offset of the preview frame in CSS pixels, positive to the right.
        /// GenerateNewVideo also adds it to the crop x offset.
        /// </summary>
        private int FrameLeft { get; set; }
        private int FrameRight { get; set; }
        /// <summary>
        /// Set on mousedown over the frame and cleared only by mouseup on the preview card, so
        /// moving the pointer anywhere over the card keeps dragging.
        /// </summary>
        private bool IsDragging { get; set; } = false;
        /// <summary>
        /// Pointer x captured at mousedown. Each move computes the offset from this and InitialLeft
        /// rather than accumulating per-event deltas, so repeated move events cannot drift.
        /// </summary>
        private int StartX { get; set; }
        private int StartY { get; set; }
        private int InitialTop { get; set; }
        private int InitialLeft { get; set; }

        /// <summary>
        /// Subscribes to the static progress event so that the progress bar re-renders while
        /// encoding runs.
        /// </summary>
        protected override void OnInitialized()
        {
            Utility._onProgressChange += Utility__onProgressChange;
        }

        /// <summary>
        /// Declared async void because it is an event handler. InvokeAsync hands the re-render to
        /// the component's dispatcher, so the event can be raised from whatever thread reports
        /// progress.
        /// </summary>
        private async void Utility__onProgressChange()
        {
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Lets the user pick a video, stores its path and tries to extract a thumbnail into the
        /// cache folder. The preview image and VideoWidth change only when extraction reports
        /// success.
        /// </summary>
        private async Task ImportVideoAsync()
        {
            try
            {
                // Returns null when the picker is cancelled, which skips everything except the
                // finally block.
                var result = await FilePicker.PickAsync(new PickOptions
                {
                    FileTypes = FilePickerFileType.Videos,
                    PickerTitle = "Select a Video"
                });
                if (result != null)
                {
                    // Shows the loading overlay before the thumbnail work starts. The finally
                    // block always clears it, whether the pick succeeded, was cancelled or threw.
                    _isShowingLoading = true;
                    StateHasChanged();
                    VideoPath = result.FullPath;
                    // The file name is fixed, so each import overwrites the previous thumbnail.
                    string outputThumbnailPath = Path.Combine(FileSystem.CacheDirectory, "thumbnail.jpg");
                    // Item1 is treated as the success flag and Item2 as the video width.
                    var thumbnailResult = Utility.GetVideoThumbnail(VideoPath, outputThumbnailPath);
                    if (thumbnailResult.Item1)
                    {
                        VideoWidth = thumbnailResult.Item2;
                        // Inlining the image as base64 lets the web view display it without
                        // serving the cache file. The prefix declares JPEG to match the .jpg file
                        // written above.
                        var base64Thumbnail = Convert.ToBase64String(File.ReadAllBytes(outputThumbnailPath));
                        ThumbnailPath = "data:image/jpeg;base64," + base64Thumbnail;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Fields already set before the error, such as VideoPath,
                // keep their new values.
                Console.WriteLine($"Error picking file: {ex.Message}");
            }
            finally
            {
                _isShowingLoading = false;
                StateHasChanged();
            }
        }


        /// <summary>
        /// Called by each dropdown item. It updates the button text and then recomputes the frame
        /// for the chosen preset.
        /// </summary>
        private void SelectOption(string option)
        {
            SelectedOption = option;
            OnPresetChanged(option); // Handle the selection change
        }

        /// <summary>
        /// Maps a "W:H" preset to a float ratio and a CSS "W/H" string, then derives FrameWidth
        /// from the fixed FrameHeight by truncation. For "9:16", 1080 * 0.5625 = 607.5 becomes 607.
        /// Any other value leaves AspectRatio unchanged and sets FrameWidth equal to FrameHeight.
        /// </summary>
        private void OnPresetChanged(string selectedValue)
        {
            float aspectRatio = 1.0f;

            if (selectedValue == "1:1")
            {
                aspectRatio = 1.0f;
                AspectRatio = "1/1";
            }
            else if (selectedValue == "2:3")
            {
                aspectRatio = 2.0f / 3.0f;
                AspectRatio = "2/3";
            }
            else if (selectedValue == "4:5")
            {
                aspectRatio = 4.0f / 5.0f;
                AspectRatio = "4/5";
            }
            else if (selectedValue == "9:16")
            {
                aspectRatio = 9.0f / 16.0f;
                AspectRatio = "9/16";
            }
            else if (selectedValue == "16:9")
            {
                aspectRatio = 16.0f / 9.0f;
                AspectRatio = "16/9";
            }
            else if (selectedValue == "21:9")
            {
                aspectRatio = 21.0f / 9.0f;
                AspectRatio = "21/9";
            }

            // Update frame width based on the selected aspect ratio
            FrameWidth = (int)(FrameHeight * aspectRatio);
        }

        /// <summary>
        /// The colour input fires this on every input event. The preview background updates live
        /// because this runs as an event callback, which re-renders afterwards.
        /// </summary>
        private void OnColorChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                BackgroundColor = (string)e.Value;
            }
        }

        /// <summary>
        /// Records where the drag began. Only the horizontal axis is tracked, so the frame can move
        /// left or right but never up or down.
        /// </summary>
        private void StartDragging(MouseEventArgs e)
        {
            IsDragging = true;
            StartX = (int)e.ClientX;
            InitialLeft = FrameLeft;
        }

        /// <summary>
        /// New offset = starting offset + pointer travel. For example, starting at FrameLeft 20
        /// with the press at x 300, a move to x 250 gives 20 + (250 - 300) = -30. ClientX is a
        /// double and is truncated to int.
        /// </summary>
        private void OnMouseMove(MouseEventArgs e)
        {
            if (IsDragging)
            {
                int deltaX = (int)e.ClientX - StartX;
                FrameLeft = InitialLeft + deltaX;
            }
        }

        /// <summary>
        /// Fired only by mouseup on the preview card. A release outside the card leaves IsDragging
        /// set until the next mouseup there.
        /// </summary>
        private void StopDragging(MouseEventArgs e)
        {
            IsDragging = false;
        }

        /// <summary>
        /// The range input sends its value as a string. int.Parse relies on the slider's integer
        /// step, and the slider bounds keep the value within 0 to 120.
        /// </summary>
        private void OnZoomChanged(ChangeEventArgs e)
        {
            if (e.Value != null)
            {
                ZoomLevel = int.Parse((string)e.Value);
            }
        }

        /// <summary>
        /// Export flow: ask for a destination, build the FFmpeg arguments from the current zoom,
        /// frame and colour, run the encoder off the dispatcher while the processing dialog is
        /// shown, then switch to the success dialog when it returns.
        /// </summary>
        private async Task GenerateNewVideo()
        {
            // The saver writes this empty stream, so the chosen file exists with no content until
            // the encoder replaces it. The -y flag in the arguments permits that overwrite.
            using var stream = new MemoryStream();
            var result = await FileSave.SaveAsync("video.mp4", stream);
            // A cancelled or failed save returns here without starting any encoding.
            if (result.IsSuccessful)
            {
                
                if (result?.FilePath != null)
                {
                    // Width the source is scaled to before cropping, derived from the zoom
                    // percentage and VideoWidth.
                    var zoomedWidth = Utility.GetWidthByPercentage(ZoomLevel, VideoWidth);
                    double cropLeft = 0;
                    var ffmpegArguments = string.Empty;
                    // Quotes are removed because each path is wrapped in double quotes inside the
                    // argument string, and a stray quote would break the argument apart.
                    var inputPath = VideoPath?.Replace("\"", string.Empty);
                    var outputPath = result.FilePath.Replace("\"", string.Empty);
                    // Both branches come to zoomedWidth/2 - FrameWidth/2 + FrameLeft, which is the
                    // centred offset plus the drag offset. For example, with zoomedWidth 2400,
                    // FrameWidth 1080 and FrameLeft -100, cropLeft = 1200 - 540 - 100 = 560; with
                    // FrameLeft 100 it is 760.
                    if (FrameLeft <= 0)
                    {
                        cropLeft = (zoomedWidth / 2) - (FrameWidth / 2) - Math.Abs(FrameLeft);
                    }
                    else
                    {
                        cropLeft = (zoomedWidth / 2) - (FrameWidth / 2) + Math.Abs(FrameLeft);
                    }

                    // A non-negative offset keeps the frame's left edge inside the scaled picture.
                    // The filter scales to zoomedWidth while keeping the aspect ratio with an even
                    // height (-2), crops FrameWidth wide at cropLeft from the top with the height
                    // capped at the scaled height, pads to the full frame with the content at the
                    // top-left, and copies audio unchanged. "\\," becomes "\," so that FFmpeg does
                    // not read the comma inside min() as a filter separator.
                    if (cropLeft >= 0)
                    {
                        ffmpegArguments = $"-y -i \"{inputPath}\" -vf \"scale={zoomedWidth}:-2," +
                                $"crop={FrameWidth}:min(ih\\,{FrameHeight}):{cropLeft}:0," +
                                $"pad={FrameWidth}:{FrameHeight}:{0}:0:color={BackgroundColor}\" " +
                                $"-c:a copy \"{outputPath}\"";
                    }
                    else
                    {
                        // A negative offset means the frame would start left of the picture, so
                        // the drag offset plays no part here. The filter crops to at most the
                        // frame size, centred because no position is given, then pads back to the
                        // frame size with the picture centred. For example, a 1200-wide scaled
                        // source in a 1920 frame gets (1920 - 1200) / 2 = 360 pixels of colour on
                        // each side.
                        ffmpegArguments = $"-y -i \"{inputPath}\" -vf \"scale={zoomedWidth}:-2," +
                                $"crop=min(iw\\,{FrameWidth}):min(ih\\,{FrameHeight})," +
                                $"pad={FrameWidth}:{FrameHeight}:({FrameWidth}-iw)/2:({FrameHeight}-ih)/2:color={BackgroundColor}\" " +
                                $"-c:a copy \"{outputPath}\"";
                    }


                    // The flag is set and a render is requested before the long-running work, so
                    // the dialog appears first.
                    OpenProcessingModel();
                    await InvokeAsync(StateHasChanged);

                    // Task.Run keeps the encoder call off the dispatcher, so the page can keep
                    // rendering progress updates in the meantime.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // Errors are logged and rethrown. The dialog switch below therefore
                            // runs only when the encoder call returns normally, and the exception
                            // surfaces from the awaited task in this handler.
                            Utility.RunFFmpegProcess(ffmpegArguments);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Error: {ex.Message}");
                            throw;
                        }
                        // Back on the dispatcher, this replaces the processing dialog with the
                        // success dialog in one render.
                        await InvokeAsync(() =>
                        {
                            CloseProcessingModel();
                            OpenProcessesSuccessModel();
                            StateHasChanged();
                        });
                    });


                }
            }
          
        }

        /// <summary>
        /// Visibility flags for two dialogs and the loading overlay. The Render methods read them
        /// on every render, and the dialogs stay in the markup whether shown or not.
        /// </summary>
        private bool _isShowVideoProcessingModel = false;
        private bool _isShowProcessSuccessModel = false;
        private bool _isShowingLoading = false;
        /// <summary>
        /// These methods only flip flags. Callers outside an event callback must request a render
        /// themselves, as GenerateNewVideo does.
        /// </summary>
        private void OpenProcessingModel()
        {
            _isShowVideoProcessingModel = true;
        }
        private void OpenProcessesSuccessModel()
        {
            _isShowProcessSuccessModel = true;
        }
        private void CloseProcessingModel()
        {
            _isShowVideoProcessingModel = false;
        }
        private void CloseProcessesSuccessModel()
        {
            _isShowProcessSuccessModel = false;
        }

        /// <summary>
        /// Shared by Next and Back. It switches regardless of whether a video has been imported, in
        /// which case the editor shows the logo as its preview.
        /// </summary>
        private void ToggleScreens()
        {
            _isShowImportScreen = !_isShowImportScreen;
        }

        /// <summary>
        /// Set by the Exit footer button and cleared by the dialog's close and No buttons. Only the
        /// Yes button calls Exit.
        /// </summary>
        private bool _isShowExitAppModel = false;
        /// <summary>
        /// Quits the MAUI application through the current Application instance.
        /// </summary>
        public async Task Exit()
        {
            Application.Current.Quit();
        }

        /// <summary>
        /// Sequence numbers here are constants per call site. Each helper runs inside its own
        /// region, so it can number from 0 without colliding with these numbers or with the other
        /// helpers, which keeps Blazor's diffing stable when the screen flag flips.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The overlay is emitted first, ahead of both screens, and only while an import is
            // running.
            if (_isShowingLoading)
            {
                builder.AddMarkupContent(0, "<div class=\"overlay-loading\"><div class=\"spinner\"></div></div>");
            }

            if (_isShowImportScreen)
            {
                builder.OpenRegion(1);
                RenderImportScreen(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.OpenRegion(2);
                RenderEditorScreen(builder);
                builder.CloseRegion();
            }

            // The dialogs are rendered unconditionally, and whether they show depends only on
            // their flags.
            builder.OpenRegion(3);
            RenderProcessingModel(builder);
            builder.CloseRegion();

            builder.AddMarkupContent(4, "\r\n\r\n");

            builder.OpenRegion(5);
            RenderSuccessModel(builder);
            builder.CloseRegion();

            builder.AddMarkupContent(6, "\r\n\r\n");

            builder.OpenRegion(7);
            RenderExitAppModel(builder);
            builder.CloseRegion();
        }

        /// <summary>
        /// Import screen: a path text box bound to VideoPath, a Browse button that runs
        /// ImportVideoAsync, and a Next button that switches to the editor.
        /// </summary>
        private void RenderImportScreen(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"comlogo-con\"><img src=\"assets/images/logoaboutus.png\" class=\"comlogo\"></div>");

            builder.OpenElement(1, "section");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container-fluid");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-10");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-2 position-relative justify-content-center align-items-center flex-column home-con");
            builder.AddMarkupContent(10, "<img src=\"assets/images/Video-Box-Logo.png\" class=\"home-logo\" alt=\"image\">\r\n                        ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row w-100 justify-content-center");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-10");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex w-100 gap-2 file-con flex-sm-row flex-column ");

            // Path box bound to the selected video
            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "type", "text");
            builder.AddAttribute(19, "class", "form-control flex-grow-1 home-int");
            builder.AddAttribute(20, "placeholder", "Select Video File");
            // Two-way binding: the value comes from VideoPath, and the onchange binder writes
            // typed text back. A typed path replaces VideoPath without refreshing the thumbnail or
            // VideoWidth.
            builder.AddAttribute(21, "value", BindConverter.FormatValue(VideoPath));
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, value => VideoPath = value, VideoPath));
            // Marks "value" as updated by the element itself, so the renderer keeps its stored
            // value in step with what the user types.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            builder.AddMarkupContent(23, "\r\n                                    ");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-cust");
            // Passing the Task-returning method lets Blazor await it and re-render after it
            // completes.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ImportVideoAsync));
            builder.AddMarkupContent(27, "<img src=\"assets/images/search.png\" width=\"20\" class=\"me-2\" alt=\"image\">Browse");
            builder.CloseElement();

            builder.CloseElement(); // file-con
            builder.CloseElement(); // col-md-10
            builder.CloseElement(); // row w-100
            builder.CloseElement(); // home-con
            builder.CloseElement(); // col-md-10
            builder.CloseElement(); // row
            builder.CloseElement(); // container-fluid
            builder.CloseElement(); // section

            builder.AddMarkupContent(28, "\r\n    ");
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "class", "btn btn-cust btn-next");
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleScreens));
            builder.AddMarkupContent(32, "<img src=\"assets/images/arrow-right.png\" width=\"20\" class=\"me-2\" alt=\"image\">Next");
            builder.CloseElement();
        }

        /// <summary>
        /// Editor screen has three parts: a header with the preset dropdown, colour picker and Back
        /// button; a preview with the thumbnail, draggable frame and zoom slider; and a footer with
        /// Exit and Generate.
        /// </summary>
        private void RenderEditorScreen(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"comlogo-con\"><img src=\"assets/images/logoaboutus.png\" class=\"comlogo\"></div>");

            // Header with preset, colour and back button
            builder.OpenElement(1, "section");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container-fluid");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card position-relative header-sec");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card-body");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex flex-wrap gap-lg-2 gap-3 align-items-center justify-content-between");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex gap-3 align-items-baseline flex-column");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex flex-row gap-4 flex-wrap");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(18, "<label class=\"flex-shrink-0 text-white\">Select Preset Size</label>\r\n                                        ");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "select-menu");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "select-btn");
            // Opening the list is left to a page script. The returned task is discarded, so the
            // click does not wait for it.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _ = JSRuntime.InvokeVoidAsync("openDropdown");
            }));
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "sBtn-text");
            builder.AddContent(26, SelectedOption);
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n                                                ");
            builder.AddMarkupContent(28, "<svg width=\"14\" class=\"dropdown-arrow\" height=\"15\" viewBox=\"0 0 14 15\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M3.5 5.75L7 9.25L10.5 5.75\" stroke=\"#131316\" stroke-linecap=\"round\" stroke-linejoin=\"round\"></path></svg>");
            builder.CloseElement(); // select-btn
            builder.AddMarkupContent(29, "\r\n\r\n                                            ");
            builder.OpenElement(30, "ul");
            builder.AddAttribute(31, "class", "options");
            // The same sequence numbers repeat for each item, which Blazor expects inside a loop.
            // Each lambda captures its own loop variable, so every item selects its own preset.
            foreach (var option in Options)
            {
                builder.OpenElement(32, "li");
                builder.AddAttribute(33, "class", "option");
                builder.AddAttribute(34, "tooltip", option.Description);
                builder.AddAttribute(35, "flow", "left");
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOption(option.Resolution)));
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "option-text");
                builder.AddContent(39, option.Resolution);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement(); // ul
            builder.CloseElement(); // select-menu
            builder.CloseElement(); // preset group

            builder.AddMarkupContent(40, "\r\n\r\n                                    ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "d-flex gap-2 align-items-center");
            builder.AddMarkupContent(43, "<label class=\"flex-shrink-0 text-white\">Select Background Color</label>\r\n                                        ");
            builder.OpenElement(44, "input");
            builder.AddAttribute(45, "type", "color");
            builder.AddAttribute(46, "class", "form-cntrol cust-clr-picker");
            builder.AddAttribute(47, "value", BackgroundColor);
            // Uses oninput rather than onchange so the preview colour follows the picker as it
            // moves.
            builder.AddAttribute(48, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnColorChanged));
            builder.CloseElement();
            builder.CloseElement(); // colour group

            builder.CloseElement(); // flex-row gap-4
            builder.CloseElement(); // align-items-baseline
            builder.AddMarkupContent(49, "\r\n                            ");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "btn btn-cust btn-lg");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleScreens));
            builder.AddMarkupContent(53, "<img src=\"assets/images/arrow-left.png\" width=\"22\" class=\"me-1\" alt=\"image\"> Back\r\n                            ");
            builder.CloseElement();
            builder.CloseElement(); // flex-wrap
            builder.CloseElement(); // card-body
            builder.CloseElement(); // card
            builder.CloseElement(); // row
            builder.CloseElement(); // container-fluid
            builder.CloseElement(); // section

            // Preview area with the draggable frame and zoom slider
            builder.OpenElement(54, "section");
            builder.AddAttribute(55, "class", "main-area");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "container-fluid");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "row ");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "d-flex gap-2 position-relative");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "card rounded-4 vid-sec flex-grow-1");
            // The card background shows the chosen colour, previewing the colour the encoder pads
            // with.
            builder.AddAttribute(64, "style", $"background-color: {BackgroundColor};");
            // Move and release events are caught on the whole card, not on the frame, so a fast
            // pointer that slips off the frame still drags it.
            builder.AddAttribute(65, "onmousemove", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseMove));
            builder.AddAttribute(66, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, StopDragging));
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "card-body d-flex align-items-center justify-content-center h-100 overflow-hidden");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "thumb-img position-relative");
            builder.OpenElement(71, "img");
            // Falls back to the logo until a thumbnail data URI exists.
            builder.AddAttribute(72, "src", string.IsNullOrEmpty(ThumbnailPath) ? "assets/images/Video-Box-Logo.png" : ThumbnailPath);
            builder.AddAttribute(73, "alt", "image");
            // Preview zoom is a CSS width percentage, the same number GenerateNewVideo applies to
            // VideoWidth.
            builder.AddAttribute(74, "style", $"width: {ZoomLevel}%; height: auto; display: block; margin: 0 auto;");
            builder.CloseElement();
            builder.CloseElement(); // thumb-img
            builder.AddMarkupContent(75, "\r\n                            ");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "resize-frame");
            // The frame's size comes from CSS: its height is 80% of the preview and its width
            // follows aspect-ratio, so it shows the output's shape but not its pixel size. The
            // left property carries the drag offset.
            builder.AddAttribute(78, "style", $"background:#ffffff5c;margin:0px auto; border: 2px dashed #000; position: absolute; cursor: move; aspect-ratio: {AspectRatio}; height: 80%; left: {FrameLeft}px; right: {FrameRight}px;");
            builder.AddAttribute(79, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, StartDragging));
            builder.CloseElement();
            builder.CloseElement(); // card-body

            builder.AddMarkupContent(80, "\r\n                        ");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "d-flex gap-2 zoom-sec flex-column align-items-center ");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "zoom-pre text-white");
            // Shows the zoom as a number followed by a percent sign.
            builder.AddContent(85, ZoomLevel);
            builder.AddContent(86, "%");
            builder.CloseElement();
            builder.AddMarkupContent(87, "\r\n                            ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "flex-grow-1 d-flex gap-2");
            builder.OpenElement(90, "input");
            builder.AddAttribute(91, "type", "range");
            builder.AddAttribute(92, "style", "accent-color: #00b7b7");
            builder.AddAttribute(93, "orient", "vertical");
            // The min and max here are the bounds that give ZoomLevel its 0 to 120 range.
            builder.AddAttribute(94, "value", ZoomLevel);
            builder.AddAttribute(95, "min", "0");
            builder.AddAttribute(96, "max", "120");
            builder.AddAttribute(97, "step", "1");
            builder.AddAttribute(98, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnZoomChanged));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(99, "\r\n                            ");
            builder.AddMarkupContent(100, "<label class=\"flex-shrink-0 text-white\">Zoom</label>");
            builder.CloseElement(); // zoom-sec

            builder.CloseElement(); // vid-sec
            builder.CloseElement(); // d-flex
            builder.CloseElement(); // row
            builder.CloseElement(); // container-fluid
            builder.CloseElement(); // section

            // Footer with exit and generate buttons
            builder.OpenElement(101, "section");
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "container-fluid mb-2");
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "row");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "d-flex justify-content-between bottom-sec");
            builder.OpenElement(108, "button");
            builder.AddAttribute(109, "class", "btn btn-cust btn-lg");
            // Opens the confirmation dialog instead of quitting directly.
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _isShowExitAppModel = true));
            builder.AddMarkupContent(111, "<img src=\"assets/images/exit.png\" width=\"22\" class=\"me-1\" alt=\"image\"> Exit\r\n                    ");
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n                    ");
            builder.OpenElement(113, "button");
            builder.AddAttribute(114, "class", "btn btn-cust btn-lg");
            // Blazor awaits GenerateNewVideo, and the handler's own InvokeAsync calls update the
            // dialogs while it runs.
            builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateNewVideo));
            builder.AddMarkupContent(116, "<img src=\"assets/images/gen.png\" width=\"22\" class=\"me-1\" alt=\"image\"> Generate\r\n                    ");
            builder.CloseElement();
            builder.CloseElement(); // bottom-sec
            builder.CloseElement(); // row
            builder.CloseElement(); // container-fluid
            builder.CloseElement(); // section
        }

        /// <summary>
        /// Processing dialog: shown while _isShowVideoProcessingModel is true, with a progress bar
        /// whose width is the static percentage read on each render. The progress event keeps
        /// triggering those renders.
        /// </summary>
        private void RenderProcessingModel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Visibility comes from adding "show d-block" to the Bootstrap modal classes rather
            // than from Bootstrap's script, so the flag alone decides it.
            builder.AddAttribute(1, "class", "modal fade " + (_isShowVideoProcessingModel ? "show d-block" : ""));
            builder.AddAttribute(2, "id", "exampleModal-2");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "exampleModal-2Label");
            // Passed as a bool, so Blazor writes aria-hidden only while the dialog is hidden.
            builder.AddAttribute(5, "aria-hidden", !_isShowVideoProcessingModel);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal-dialog  modal-dialog-centered modal-lg");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-content");
            // The header's close button has no Blazor handler, so it does not change the flag.
            builder.AddMarkupContent(10, "<div class=\"modal-header\"><h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-2Label\"><img src=\"assets/images/Video-Box-Logo-white.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Creating Video</h1>\r\n                <button type=\"button\" class=\"btn btn-transparent\" data-bs-dismiss=\"modal\" aria-label=\"Close\"><img src=\"assets/images/close.png\" width=\"15\" alt=\"image\"></button></div>\r\n            ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "modal-body");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "modal-form-sec text-center");
            builder.AddMarkupContent(15, "<img src=\"assets/images/buffering.gif\" width=\"80\" alt=\"image\">\r\n                    ");

            // Progress bar driven by the encoder's progress
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "pg-con px-md-3 px-2");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "pg-bar");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "pg-fill");
            // The fill width is read from Utility's static percentage on each render.
            builder.AddAttribute(22, "style", $"width: {Utility._ffmpegProcessPercentage}%;");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "\r\n                    ");
            builder.AddMarkupContent(24, "<div class=\"mt-3 text-center h5\">\r\n                        Please Wait! While we create the video.\r\n                    </div>");
            builder.CloseElement(); // modal-form-sec
            builder.CloseElement(); // modal-body
            builder.CloseElement(); // modal-content
            builder.CloseElement(); // modal-dialog
            builder.CloseElement(); // modal
        }

        /// <summary>
        /// Success dialog: its close icon and Okay button both call CloseProcessesSuccessModel,
        /// which are the only places that clear its flag.
        /// </summary>
        private void RenderSuccessModel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade " + (_isShowProcessSuccessModel ? "show d-block" : ""));
            builder.AddAttribute(2, "id", "exampleModal-2");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "exampleModal-2Label");
            builder.AddAttribute(5, "aria-hidden", !_isShowProcessSuccessModel);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal-dialog  modal-dialog-centered modal-lg");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-content");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-header");
            builder.AddMarkupContent(12, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-2Label\"><img src=\"assets/images/Video-Box-Logo-white.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Video Created Successfully</h1>\r\n                ");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "btn btn-transparent");
            builder.AddAttribute(16, "data-bs-dismiss", "modal");
            builder.AddAttribute(17, "aria-label", "Close");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseProcessesSuccessModel));
            builder.AddMarkupContent(19, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement(); // modal-header

            builder.AddMarkupContent(20, "\r\n            ");
            builder.AddMarkupContent(21, "<div class=\"modal-body\"><div class=\"modal-form-sec text-center\"><img src=\"assets/images/check.png\" width=\"80\" alt=\"image\">\r\n                    <div class=\"mt-3 text-center h5\">\r\n                        Success! Your video has been resized and is ready for use.\r\n                    </div></div></div>\r\n            ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "modal-footer");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "type", "button");
            builder.AddAttribute(26, "class", "btn btn-cust btn-common");
            builder.AddAttribute(27, "data-bs-dismiss", "modal");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseProcessesSuccessModel));
            builder.AddContent(29, "Okay");
            builder.CloseElement();
            builder.CloseElement(); // modal-footer

            builder.CloseElement(); // modal-content
            builder.CloseElement(); // modal-dialog
            builder.CloseElement(); // modal
        }

        /// <summary>
        /// Exit confirmation dialog: the close and No buttons clear the flag, and Yes calls Exit.
        /// </summary>
        private void RenderExitAppModel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade " + (_isShowExitAppModel ? "show d-block" : ""));
            builder.AddAttribute(2, "id", "exampleModal-2");
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "aria-labelledby", "exampleModal-2Label");
            builder.AddAttribute(5, "aria-hidden", !_isShowExitAppModel);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal-dialog modal-dialog-centered");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "modal-content");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-header");
            builder.AddMarkupContent(12, "<h1 class=\"modal-title fs-3 mb-0\" id=\"exampleModal-2Label\"><img src=\"assets/images/Video-Box-Logo-white.png\" width=\"35\" class=\"me-2 img-pos\" alt=\"image\">Video Box</h1>\r\n                ");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "btn btn-transparent");
            builder.AddAttribute(16, "data-bs-dismiss", "modal");
            builder.AddAttribute(17, "aria-label", "Close");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _isShowExitAppModel = false));
            builder.AddMarkupContent(19, "<img src=\"assets/images/close.png\" width=\"15\" alt=\"image\">");
            builder.CloseElement();
            builder.CloseElement(); // modal-header

            builder.AddMarkupContent(20, "\r\n            ");
            builder.AddMarkupContent(21, "<div class=\"modal-body\"><div class=\"modal-form-sec text-center\"><img src=\"assets/images/circle.png\" width=\"80\" alt=\"image\">\r\n                    <div class=\"mt-3 text-center h5\">\r\n                        Are you sure you want to exit?\r\n                    </div></div></div>\r\n            ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "modal-footer");
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "type", "button");
            builder.AddAttribute(26, "class", "btn btn-cust btn-common");
            builder.AddAttribute(27, "data-bs-dismiss", "modal");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _isShowExitAppModel = false));
            builder.AddContent(29, "No");
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n                ");
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "type", "button");
            builder.AddAttribute(33, "class", "btn btn-cust btn-common");
            builder.AddAttribute(34, "data-bs-dismiss", "modal");
            // Exit is passed as a Task-returning callback, so Blazor awaits it.
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Exit));
            builder.AddContent(36, "Yes");
            builder.CloseElement();
            builder.CloseElement(); // modal-footer

            builder.CloseElement(); // modal-content
            builder.CloseElement(); // modal-dialog
            builder.CloseElement(); // modal
        }
    }
}
