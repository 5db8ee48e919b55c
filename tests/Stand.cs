// What the job tests share: the backend stand-in on the port of src/Resources/config.json (one for the whole
// run), and a booted player (example/) with a fresh data folder, quit after each test.
using System;
using System.IO;
using WeldadexExample;
using Xunit;

public abstract class JobTest : IDisposable
{
    static WeldadexServer.Backend s_Backend;
    protected StringWriter Output = new StringWriter();
    protected Settings Settings;

    public static string Repo
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Weldadex.sln"))) return d.FullName;
            throw new DirectoryNotFoundException("Weldadex.sln above " + AppContext.BaseDirectory);
        }
    }

    /// <summary>The backend stand-in at 127.0.0.1:8765, started once.</summary>
    public static void Backend()
    {
        if (s_Backend != null) return;
        try { s_Backend = new WeldadexServer.Backend(8765, Path.Combine(Repo, "stubs", "Server", "data")); }
        catch (System.Net.HttpListenerException ex) { throw new InvalidOperationException("port 8765 is taken (is a backend stand-in running?): " + ex.Message, ex); }
    }

    /// <summary>Boots the app with example/&lt;file&gt;, changed by edit, against the backend.</summary>
    protected void Boot(string settingsFile = "settings.json", Action<Settings> edit = null)
    {
        Backend();
        Settings = Settings.Load(Path.Combine(Repo, "example", settingsFile));
        Settings.DataFolder = Path.Combine(Path.GetTempPath(), "weldadex-test-" + Guid.NewGuid().ToString("N"));
        if (edit != null) edit(Settings);
        Player.Out = TextWriter.Synchronized(Output);
        Player.Boot(Settings);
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
