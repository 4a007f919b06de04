/*
 * Starts the app on MainPage and, in the background, copies this platform's embedded FFmpeg binary
 * to the path Globals supplies. On Windows, the window's position and size are read from the "X,
 * Y, Width, Height" string in Globals.FormState, checked against fixed ranges and applied. That
 * string is rewritten after each size change.
 */
using System.Reflection;
using Microsoft.Win32;
using VideoBox.Classes;
using static System.Environment;

namespace VideoBox;

public partial class App : Application
{
	public App()
	{
		InitializeComponent();
		MainPage = new MainPage();
	}

	protected override void OnStart()
	{
		base.OnStart();
		// The copy runs off the UI thread, so startup does not wait on file I/O; nothing awaits
		// this task, so errors are caught and written to the console here.
		Task.Run(async () =>
		{
			try
			{
				await CopyFfmpegToAppDataFolder();
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Error initializing FFmpeg binaries: {ex.Message}");
			}
		});
	}

	protected override Window CreateWindow(IActivationState? activationState)
	{
		var window = base.CreateWindow(activationState);
		window.Created += Window_Created;
		return window;
	}

	private async void Window_Created(object? sender, EventArgs e)
	{
		if (OperatingSystem.IsWindows()) ResizeWindows((Window)sender);
	}


	public static async Task<string> CopyFfmpegToAppDataFolder()
    {
        string destinationPath = Globals.GetFfmpegPath();

        // The binary is extracted only when the file is missing, so an existing file is kept as it
        // is.
        if (!File.Exists(destinationPath))
        {
	        string directoryPath = Path.GetDirectoryName(destinationPath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            var assembly = typeof(App).GetTypeInfo().Assembly;
            string resourcePath = GetFfmpegResourcePath();

			using (var ffmpegStream = assembly.GetManifestResourceStream(resourcePath))
			{
				if (ffmpegStream != null)
				{
					using (var destinationFileStream = File.Create(destinationPath))
					{
						await ffmpegStream.CopyToAsync(destinationFileStream);
					}
					// A newly created file is not executable on Unix-like systems, so the owner
					// gets read, write and execute permission.
					if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(destinationPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
				}
				else
				{
					throw new FileNotFoundException($"FFmpeg binary not found in resources: {resourcePath}");
				}
			}
		}

		return destinationPath;
	}

	private static string GetFfmpegResourcePath()
	{
		return OperatingSystem.IsWindows() ? "VideoBox.Platforms.Windows.ffmpeg.exe" : "VideoBox.Platforms.Linux.ffmpeg";
	}

	private async void ResizeWindows(Window window)
        {
            window.SizeChanged += Window_SizeChanged;

            var formState = Globals.FormState.Split(',').Select(str => str.Trim()).ToArray();
            // Any string without exactly four non-blank parts falls back to defaults; for example,
            // "10, 20, 800" becomes 0, 0, 1563, 864.
            if (formState.Length != 4 || formState.Any(string.IsNullOrWhiteSpace)) formState = ["0", "0", "1563", "864"];

            // Parts that fail to parse become 0.
            var properties = formState.Select(p => int.TryParse(p, out int result) ? result : 0).ToArray();
            if (properties[0] < 0 || properties[0] > 1920 || properties[1] < 0 || properties[1] > 1920)
            {
                properties[0] = 0;
                properties[1] = 0;
            }
            // A width outside 120–1920 or a height outside 120–1280 resets both to 1563 x 864.
            if (properties[2] > 1920 || properties[2] < 120 || properties[3] > 1280 || properties[3] < 120)
            {
                properties[2] = 1563;
                properties[3] = 864;
            }
            window.Width = properties[2];
            window.Height = properties[3];
            window.X = properties[0];
            window.Y = properties[1];
            window.Title = Globals.APP_TITLE;
        }

        private void Window_SizeChanged(object sender, EventArgs e)
        {
            var window = (Window)sender;
            // The string is saved in the same comma format that ResizeWindows parses.
            Globals.FormState = $"{(int)window.X}, {(int)window.Y}, {(int)window.Width}, {(int)window.Height}";
        }
}
