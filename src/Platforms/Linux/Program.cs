/*
 * Entry point that runs the shared MAUI app with the command-line arguments.
 */
namespace VideoBox;

public class Program : MauiApplication
{
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();

	static void Main(string[] args) => new Program().Run(args);
}
