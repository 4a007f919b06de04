/*
 * Runs ffmpeg as a child process, either to grab one thumbnail frame or to run caller-supplied
 * arguments, and turns its console text into a progress percentage. GetVideoThumbnail reads the
 * video width and total duration from ffmpeg's stderr and stores the duration in static state.
 * RunFFmpegProcess then passes every output line through ParseFFmpegOutput, which divides the
 * current time= position by that stored duration, updates the shared percentage and raises the
 * change event. Progress therefore moves only after some thumbnail call has succeeded, and all
 * callers share this state.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace VideoBox.Classes
{
    public class Utility
    {
        /// <summary>
        /// Length of the last video whose thumbnail succeeded. It stays zero until then, and
        /// ParseFFmpegOutput skips updates while it is zero.
        /// </summary>
        static TimeSpan _totalDuration = TimeSpan.Zero;
        /// <summary>
        /// Not reset between runs by this class. It can pass 100 because the stored duration drops
        /// fractional seconds while time= keeps them.
        /// </summary>
        public static double _ffmpegProcessPercentage = 0;
        /// <summary>
        /// Raised with no arguments after each percentage update, on whichever thread delivered the
        /// ffmpeg line.
        /// </summary>
        public static event Action _onProgressChange;

        /// <summary>
        /// Returns (true, width) on success. It returns (false, 0) on a nonzero exit or on any
        /// exception, including a width or duration that cannot be parsed.
        /// </summary>
        public static (bool, int) GetVideoThumbnail(string inputVideoPath, string outputImagePath)
        {
            try
            {
                using (Process ffmpegProcess = new Process())
                {
                    // Define the path to the ffmpeg executable and its arguments

                    string ffmpegPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, Globals.ASSETS, Globals.FFMPEGEXE);

                    // -y			Overwrite the output file if it exists
                    // -ss 00:00:01	Seek to the 1st second of the video
                    // -vframes 1 Output only 1 video frame                   

                    string[] arguments = { "-y", "-i", inputVideoPath, "-ss", "00:00:01", "-vframes", "1", outputImagePath };

                    // Configure the ffmpeg process
                    ffmpegProcess.StartInfo.FileName = ffmpegPath;
                    // ArgumentList passes each element as a separate argument, so paths containing
                    // spaces need no quoting.
                    foreach (string argument in arguments)
                        ffmpegProcess.StartInfo.ArgumentList.Add(argument);
                    ffmpegProcess.StartInfo.UseShellExecute = false;

                    ffmpegProcess.StartInfo.RedirectStandardOutput = true;
                    ffmpegProcess.StartInfo.RedirectStandardError = true;
                    ffmpegProcess.StartInfo.RedirectStandardInput = true;
                    ffmpegProcess.StartInfo.CreateNoWindow = true;

                    // Capture ffmpeg output and error streams
                    StringBuilder outputBuilder = new StringBuilder();
                    StringBuilder errorBuilder = new StringBuilder();

                    ffmpegProcess.OutputDataReceived += (sender, args) =>
                    {
                        if (!String.IsNullOrEmpty(args.Data))
                        {
                            outputBuilder.AppendLine(args.Data);
                            Console.WriteLine(args.Data);
                        }
                    };

                    ffmpegProcess.ErrorDataReceived += (sender, args) =>
                    {
                        if (!String.IsNullOrEmpty(args.Data))
                        {
                            errorBuilder.AppendLine(args.Data);
                            Console.WriteLine(args.Data);
                        }
                    };

                    ffmpegProcess.Start();
                    // Closing stdin right after start gives ffmpeg end-of-input instead of leaving
                    // it waiting on the console.
                    ffmpegProcess.StandardInput.Close();
                    // Both pipes are drained asynchronously. Reading them one after another could
                    // stall once the unread pipe's buffer fills.
                    ffmpegProcess.BeginOutputReadLine();
                    ffmpegProcess.BeginErrorReadLine();

                    // The parameterless overload also waits for the asynchronous readers to reach
                    // end of stream, so both builders are complete afterward.
                    ffmpegProcess.WaitForExit();

                    string output = outputBuilder.ToString();
                    string error = errorBuilder.ToString();

                    if (ffmpegProcess.ExitCode != 0)
                    {
                        Console.WriteLine("FFmpeg failed:");
                        Console.WriteLine(error);
                        return (false, 0);
                    }

                    // ffmpeg prints stream details and Duration on stderr, which is why the error
                    // text is parsed here.
                    var (width, duration) = GetVideoWidthAndDuration(error);
                    _totalDuration = duration;

                    Console.WriteLine("FFmpeg output:");
                    Console.WriteLine(output);
                    return (true, width);
                }
            }
            catch (Exception ex) 
            {
                Console.WriteLine($"Error generating thumbnail: " + ex.Message);
                return (false, 0);
            }
        }

        /// <summary>
        /// Example: "Stream #0:0: Video: h264, 1920x1080" gives width 1920, and "Duration:
        /// 00:02:05.43" gives 2 min 5 s with the hundredths dropped. Either match failing throws.
        /// </summary>
        private static (int, TimeSpan) GetVideoWidthAndDuration(string ffmpegOutput)
        {
            // Regex to extract video width from the output
            Regex widthRegex = new Regex(@"Stream.*Video.* (\d{2,})x\d{2,}");

            // Regex to extract duration from the output
            Regex durationRegex = new Regex(@"Duration: (\d{2}):(\d{2}):(\d{2})");

            // Extract width
            var widthMatch = widthRegex.Match(ffmpegOutput);
            int width = 0;
            if (widthMatch.Success)
                width = Int32.Parse(widthMatch.Groups[1].Value);
            else
                throw new Exception("Could not extract video width from ffmpeg output.");

            // Extract duration
            var durationMatch = durationRegex.Match(ffmpegOutput);

            TimeSpan duration = TimeSpan.Zero;

            if (durationMatch.Success)
            {
                int hours = int.Parse(durationMatch.Groups[1].Value);
                int minutes = int.Parse(durationMatch.Groups[2].Value);
                int seconds = int.Parse(durationMatch.Groups[3].Value);
                duration = new TimeSpan(hours, minutes, seconds);
            }
            else
                throw new Exception("Could not extract video duration from ffmpeg output.");

            return (width, duration);
        }      

        /// <summary>
        /// The arguments go as one raw string, so the caller must quote paths itself. A nonzero
        /// exit throws, and failures from Start propagate because there is no catch.
        /// </summary>
        public static void RunFFmpegProcess(string arguments)
        {    
            using (Process ffmpegProcess = new Process())
            {
                // Define the path to the ffmpeg executable and its arguments

                string ffmpegPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME_WITH_VERSION, Globals.ASSETS, Globals.FFMPEGEXE);

                // Configure the ffmpeg process
                ffmpegProcess.StartInfo.FileName = ffmpegPath;
                // Example: "-i in.mp4 out.avi" splits on spaces, while a path with spaces must be
                // wrapped in double quotes.
                ffmpegProcess.StartInfo.Arguments = arguments;
                ffmpegProcess.StartInfo.UseShellExecute = false;
                ffmpegProcess.StartInfo.RedirectStandardOutput = true;
                ffmpegProcess.StartInfo.RedirectStandardError = true;
                ffmpegProcess.StartInfo.RedirectStandardInput = true;
                ffmpegProcess.StartInfo.CreateNoWindow = true;

                // Capture ffmpeg output and error streams
                StringBuilder outputBuilder = new StringBuilder();
                StringBuilder errorBuilder = new StringBuilder();

                ffmpegProcess.OutputDataReceived += (sender, args) =>
                {
                    if (!String.IsNullOrEmpty(args.Data))
                    {
                        outputBuilder.AppendLine(args.Data);
                        // Every line from both streams is checked for progress; ffmpeg's time=
                        // lines normally arrive on stderr.
                        ParseFFmpegOutput(args.Data);
                        Console.WriteLine(args.Data);                        
                    }
                };

                ffmpegProcess.ErrorDataReceived += (sender, args) =>
                {
                    if (!String.IsNullOrEmpty(args.Data))
                    {
                        errorBuilder.AppendLine(args.Data);
                        ParseFFmpegOutput(args.Data);
                        Console.WriteLine(args.Data);                        
                    }
                };

                ffmpegProcess.Start();
                ffmpegProcess.StandardInput.Close();
                ffmpegProcess.BeginOutputReadLine();
                ffmpegProcess.BeginErrorReadLine();

                ffmpegProcess.WaitForExit();

                string output = outputBuilder.ToString();
                string error = errorBuilder.ToString();

                if (ffmpegProcess.ExitCode != 0)
                {
                    Console.WriteLine("FFmpeg failed:");
                    Console.WriteLine(error);
                    throw new Exception("FFmpeg processing failed. See error log for details.");
                }

                Console.WriteLine("FFmpeg output:");
                Console.WriteLine(output);
            }
        }

        /// <summary>
        /// Example: 25 percent of 1920 gives 480. Both 0 and 100 are accepted, and anything outside
        /// that range throws.
        /// </summary>
        public static double GetWidthByPercentage(double percentage, double totalWidth)
        {
            if (percentage < 0 || percentage > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(percentage), "Percentage must be between 0 and 100.");
            }

            return (percentage / 100.0) * totalWidth;   
        }

        private static void ParseFFmpegOutput(string data)
        {
            // Regex to extract the time from the output
            Regex timeRegex = new Regex(@"time=(\d+:\d+:\d+\.\d+)");
            // This pattern accepts any digit counts, but ParseProgress needs two-digit fields. A
            // line like "time=0:00:05.5" passes here, then yields null and changes nothing.
            var timeMatch = timeRegex.Match(data);

            if (timeMatch.Success)
            {
                TimeSpan? processedDuration = ParseProgress(data);

                if (processedDuration != null && _totalDuration.TotalSeconds > 0)
                {
                    // Example: time=00:01:30.50 against a stored 00:03:00 gives 90.5 / 180 * 100 ≈
                    // 50.28.
                    _ffmpegProcessPercentage = processedDuration.Value.TotalSeconds / _totalDuration.TotalSeconds * 100;

                    // The null check lets progress be computed with no subscribers attached.
                    if (_onProgressChange != null)
                        _onProgressChange();
                }
            }           
        }

        static TimeSpan? ParseProgress(string ffmpegErrorOutput)
        {
            // Regex to match the time output in FFmpeg
            var timeMatch = Regex.Match(ffmpegErrorOutput, @"time=(\d{2}):(\d{2}):(\d{2})\.(\d{2})");

            if (timeMatch.Success)
            {
                int hours = int.Parse(timeMatch.Groups[1].Value);
                int minutes = int.Parse(timeMatch.Groups[2].Value);
                int seconds = int.Parse(timeMatch.Groups[3].Value);
                int milliseconds = int.Parse(timeMatch.Groups[4].Value) * 10; // Convert hundredths to milliseconds

                // Example: "time=00:01:30.50" becomes 1 min 30 s 500 ms. Only the first two
                // fraction digits are read.
                return new TimeSpan(0, hours, minutes, seconds, milliseconds);
            }

            return null; // Return null if no match is found
        }
    }
}
