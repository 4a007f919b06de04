/*
 * Holds app-wide constants, one shared HttpClient that keeps cookies, a persisted window-state
 * string, and the ffmpeg path under the user's roaming application data folder.
 */
namespace VideoBox.Classes;
public class Globals
{
    // Public field (mutable)
    public static HttpClientHandler _clientHandler = new();

    public static HttpClient Client;

    public static readonly string COMPANY_NAME;
       
    public static readonly string APP_NAME;

    public static readonly string APP_NAME_WITH_VERSION;

    public static readonly string ASSETS;

    public static readonly string FFMPEGEXE;

    public static string APP_TITLE;


    static Globals()
    {
        COMPANY_NAME = "Valtevia";
        APP_NAME = "VideoBox_2";
        APP_NAME_WITH_VERSION = "VideoBox_2";
        ASSETS = "Assets";
        FFMPEGEXE = "ffmpeg.exe";
        APP_TITLE = "Video Box";
        // Configure HttpClientHandler options
        _clientHandler.UseCookies = true;
        _clientHandler.CookieContainer = new System.Net.CookieContainer ();
        // Redirects are not followed, so a 3xx response reaches the caller as is. The handler is
        // configured before the HttpClient is built over it.
        _clientHandler.AllowAutoRedirect = false;

        // Initialize HttpClient with the configured handler
        Client = new HttpClient(_clientHandler);
    }




    public static string FormState
    {
        get
        {
            // Kept as one comma-separated string. Before anything is saved, the default "0, 0,
            // 1563, 864" is returned.
            return Preferences.Get("FormState", "0, 0, 1563, 864");
        }
        set {  Preferences.Set("FormState", value); }
    }

    public static string GetFfmpegPath()
    {
        string appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        return System.IO.Path.Combine(appDataPath, COMPANY_NAME, APP_NAME_WITH_VERSION, ASSETS, FFMPEGEXE);
    }
}
