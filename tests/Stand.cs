// What the job tests share: the backend stand-in on the port of src/Resources/config.json (one for the whole
// run), and a booted player (example/) with a fresh data folder, quit after each test.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using WeldadexExample;
using Xunit;

public abstract class JobTest : IDisposable
{
    static WeldadexServer.Backend s_Backend;
    protected StringWriter Output = new StringWriter();
    protected Settings Settings;

    public static readonly string Repo = RepoOf();
    static string RepoOf([CallerFilePath] string file = "") { return Path.GetDirectoryName(Path.GetDirectoryName(file)); }

    /// <summary>The backend's port: config.json's 8765, or WELDADEX_TEST_PORT (to run two test runs at once).</summary>
    public static readonly int Port = int.TryParse(Environment.GetEnvironmentVariable("WELDADEX_TEST_PORT"), out int p) ? p : 8765;

    /// <summary>The backend stand-in at 127.0.0.1, started once.</summary>
    public static void Backend()
    {
        if (s_Backend != null) return;
        try { s_Backend = new WeldadexServer.Backend(Port, Path.Combine(Repo, "stubs", "Server", "data")); }
        catch (System.Net.HttpListenerException ex) { throw new InvalidOperationException("port " + Port + " is taken (is a backend stand-in running?): " + ex.Message, ex); }
    }

    /// <summary>Boots the app with example/&lt;file&gt;, changed by edit, against the backend.</summary>
    protected void Boot(string settingsFile = "settings.json", Action<Settings> edit = null)
    {
        Backend();
        Settings = Settings.Load(Path.Combine(Repo, "example", settingsFile));
        Settings.DataFolder = Path.Combine(Path.GetTempPath(), "weldadex-test-" + Guid.NewGuid().ToString("N"));
        Settings.FileServer = Settings.FileServer.Replace(":8765/", ":" + Port + "/");
        if (edit != null) edit(Settings);
        Player.Out = TextWriter.Synchronized(Output);
        Player.Boot(Settings);
        Obnenix.Url.Connection.GetConnection().serveraddress = "http://127.0.0.1:" + Port + "/";
    }

    /// <summary>Runs frames until the condition holds; fails with the screen and the log otherwise.</summary>
    protected void Until(Func<bool> condition, string what, double seconds = 30)
    {
        Assert.True(Player.RunUntil(condition, seconds), what + "\n" + Player.Tree() + Output);
    }

    /// <summary>Runs one typed command of the start, as the user's hand.</summary>
    protected void Do(string command)
    {
        Player.Command(command);
    }

    public void Dispose()
    {
        Player.Quit();
        Player.Out = Console.Out;
        if (Settings != null)
            try { Directory.Delete(Settings.DataFolder, true); } catch (IOException) { }
    }
}
