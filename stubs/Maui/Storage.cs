// Stand-in for Microsoft.Maui.Storage (Essentials): the file picker asks for a path on the console,
// the app's folders lie under the user's local app data, and preferences are kept in a file there.
using System.Text.Json;

namespace Microsoft.Maui.Storage;

public static class FilePicker
{
    // A blank answer, or one that names no existing file of the asked types, is a cancelled pick.
    public static async Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        Console.Write($"{options?.PickerTitle}: ");
        var path = (await Task.Run(Console.ReadLine))?.Trim().Trim('"');
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return null;
        if (options?.FileTypes != null && !options.FileTypes.Extensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
            return null;
        return new FileResult(Path.GetFullPath(path));
    }
}

public class PickOptions
{
    public string? PickerTitle { get; set; }

    public FilePickerFileType? FileTypes { get; set; }
}

public class FilePickerFileType
{
    public static readonly FilePickerFileType Videos = new(".mp4", ".m4v", ".mov", ".avi", ".wmv", ".mkv", ".webm", ".flv", ".mpg", ".mpeg", ".3gp", ".ts");

    FilePickerFileType(params string[] extensions) => Extensions = extensions;

    internal IReadOnlyCollection<string> Extensions { get; }
}

public class FileResult
{
    public FileResult(string fullPath) => FullPath = fullPath;

    public string FullPath { get; }
}

public static class FileSystem
{
    public static string CacheDirectory => AppFolder("Cache");

    public static string AppDataDirectory => AppFolder("Data");

    public static Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    static string AppFolder(string name) => Directory.CreateDirectory(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName, name)).FullName;
}

public static class Preferences
{
    static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

    public static string Get(string key, string defaultValue) => Load().GetValueOrDefault(key, defaultValue);

    public static void Set(string key, string value)
    {
        var preferences = Load();
        preferences[key] = value;
        File.WriteAllText(FilePath, JsonSerializer.Serialize(preferences));
    }

    static Dictionary<string, string> Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))! : new();
}
