// Stand-in for CommunityToolkit.Maui.Storage's file saver: it asks for the path on the console.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}

public sealed class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    // A blank answer cancels; otherwise the stream is written to the path given.
    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        Console.Write($"Save {fileName} as: ");
        var path = (await Task.Run(Console.ReadLine, cancellationToken))?.Trim().Trim('"');
        if (string.IsNullOrEmpty(path))
            return new FileSaverResult(null, new OperationCanceledException("Saving was cancelled."));
        try
        {
            await using var file = File.Create(path);
            await stream.CopyToAsync(file, cancellationToken);
            return new FileSaverResult(Path.GetFullPath(path), null);
        }
        catch (Exception ex)
        {
            return new FileSaverResult(null, ex);
        }
    }
}
