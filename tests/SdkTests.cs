// The SDK (src/Obnenix) used on its own, by code, on a fresh player (engine reset, own data folder)
// against the backend stand-in: commands, CK, encryption, resources, sync packs, local save, files and zip,
// threads, utils, log, and the JsonSerializer rules the app's replies rest on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Obnenix.Global;
using Obnenix.Lib;
using Obnenix.Sync;
using Obnenix.Url;
using Obnenix.Utils;
using UnityEngine;
using WeldadexExample;
using Xunit;

public class SdkTests : JobTest
{
    /// <summary>
    /// Managed id of the calling thread; the tests compare it inside callbacks to show which thread
    /// ran them.
    /// </summary>
    static int Tid { get { return Thread.CurrentThread.ManagedThreadId; } }

    /// <summary>A fresh player and app process (as Player.Boot's reset, without the app's scenes): own data folder,
    /// GlobalData (config, local save, main-thread poster); the persistent data path.</summary>
    string Fresh()
    {
        // The engine reset comes first and DataRoot is assigned after it.
        // Application.persistentDataPath is read only at the end, once every piece of this test's
        // setup is in place.
        EngineHost.Reset();
        string dir = Temp();
        EngineHost.DataRoot = dir;
        // Private statics are reset by reflection: the quit flag goes back to false and the
        // local-save singleton to null. The next ObnenixLocalSave.Instance() therefore builds a
        // new instance instead of reusing one from an earlier test in the process.
        typeof(GlobalData).GetField("isApplicationQuit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(ObnenixLocalSave).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Backend();
        Assert.NotNull(GlobalData.GetOne());
        // The shared connection is pointed at Port on loopback, with a trailing slash; the
        // connection test later compares serveraddress against this exact string.
        Connection.GetConnection().serveraddress = "http://127.0.0.1:" + Port + "/";
        return Application.persistentDataPath;
    }

    string Temp()
    {
        // Settings is created only once per test instance, so Fresh and later Temp calls share one
        // folder. The "N" format gives 32 hex digits with no dashes, and CreateDirectory does
        // nothing if the folder already exists.
        if (Settings == null) Settings = new Settings { DataFolder = Path.Combine(Path.GetTempPath(), "weldadex-sdk-" + Guid.NewGuid().ToString("N")) };
        Directory.CreateDirectory(Settings.DataFolder);
        return Settings.DataFolder;
    }

    static void Run(Func<bool> condition, string what)
    {
        // Pumps the engine through RunUntil with a limit of 4000 and fails with the message in
        // what if the condition is still false when it gives up.
        Assert.True(EngineHost.RunUntil(condition, 4000), what);
    }

    /// <summary>
    /// Builds a zip in memory, with each entry written from a byte[] or a UTF-8 string; an entry of
    /// any other type throws InvalidCastException at the cast.
    /// </summary>
    static byte[] Zip(params (string name, object data)[] entries)
    {
        MemoryStream m = new MemoryStream();
        // leaveOpen is true so the MemoryStream survives the archive's disposal. The archive must
        // be disposed before ToArray, because ZipArchive writes its central directory on dispose.
        using (ZipArchive z = new ZipArchive(m, ZipArchiveMode.Create, true))
            foreach ((string name, object data) in entries)
                using (Stream s = z.CreateEntry(name).Open())
                    s.Write(data as byte[] ?? Encoding.UTF8.GetBytes((string)data));
        return m.ToArray();
    }

    /// <summary>A small local HTTP server: the n-th request (path and body kept) gets answer(n).</summary>
    sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// A single listener serves requests one at a time on one background thread, so answers go
        /// out in the order the requests arrive.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// The port comes from the backend's FreePort helper, so each server gets its own address.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + WeldadexServer.Backend.FreePort() + "/";

        public LocalServer(Func<int, byte[]> answer)
        {
            // The prefix must be registered before Start; the thread below only begins after the
            // listener is already accepting.
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                HttpListenerContext ctx;
                while ((ctx = Next()) != null)
                {
                    int n;
                    // Each request is stored as "path body". n is taken under the same lock that
                    // adds the entry, so it counts from 1: the CK test answers 999 when n == 1 and
                    // 200 afterwards.
                    lock (Requests) { Requests.Add(ctx.Request.Url.AbsolutePath + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd()); n = Requests.Count; }
                    // The answer bytes are written with no content type set; Close sends them and
                    // ends the exchange.
                    ctx.Response.OutputStream.Write(answer(n));
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// GetContext throws once Dispose closes the listener; returning null then ends the loop
        /// and lets the background thread finish.
        /// </summary>
        HttpListenerContext Next() { try { return listener.GetContext(); } catch (Exception) { return null; } }
        public void Dispose() { listener.Close(); }
    }

    // ---------- commands ----------

    [Fact]
    public void Sync_commands_sent_from_a_worker_read_the_reply_and_the_backends_error_code()
    {
        Fresh();
        HttpInterface http = new HttpInterface();
        object[] got = null;
        int worker = 0, back = 0;
        // The first lambda runs on a worker thread and its return value is handed to the second
        // lambda on the main thread. The asserts on worker and back check both sides.
        ObnenixThread.Create(_ =>
        {
            worker = Tid;
            // PrepareParam reads the connection and the command table on the main thread
            http.PrepareParam("hickorycommon", "productcategory", new Hashtable { { "module", "C1" } });
            // ok keeps the code of the first send, before the second command replaces the reply
            // and ErrorCode.
            int ok = http.Send();
            Hashtable brands = (Hashtable)http.getValue("brandList");
            http.PrepareParam("hickorycommon", "getWebSkuInfo", new Hashtable { { "sku_id", "p999" } });
            http.Send();
            // The array order fixes got's indices: the first code, the brand table, ErrorCode
            // after the unknown sku (404), and a third Send made with nothing prepared.
            return new object[] { ok, brands, http.ErrorCode, http.Send() };
        }, null, r => { got = (object[])r; back = Tid; return 0; });
        Run(() => got != null, "no result from the worker");

        Assert.NotEqual(Tid, worker);
        Assert.Equal(Tid, back);
        Assert.Equal(200, got[0]);
        // brandList comes back as a Hashtable keyed by strings such as "1", each entry a Hashtable
        // of its own.
        Assert.Equal("b01", ((Hashtable)((Hashtable)got[1])["1"])["identify"]);
        Assert.Equal(404, got[2]);
        Assert.Equal(-1, got[3]); // each send clears the prepared message
    }

    [Fact]
    public void Async_command_calls_back_on_the_main_thread_with_the_error_code_and_keeps_the_reply()
    {
        Fresh();
        HttpInterface http = new HttpInterface();
        List<object> codes = new List<object>();
        int thread = 0;
        http.PrepareParam("hickorycommon", "productlist", new Hashtable { { "module", "C2" }, { "page", 1 }, { "limit", 4 } });
        // SendAsyn returns before any reply arrives. The callback only runs while Run pumps the
        // engine, which is why codes is still empty on the next line.
        http.SendAsyn(o => { codes.Add(o); thread = Tid; });
        Assert.Empty(codes);
        Run(() => codes.Count == 1, "no async reply");

        Assert.Equal(Tid, thread);
        Assert.Equal(200, codes[0]);
        // The async reply stays on the HttpInterface, so getValue reads it after the callback has
        // run.
        ArrayList list = (ArrayList)http.getValue("list");
        Assert.Equal(4, list.Count);
        Assert.All(list.Cast<Hashtable>(), p => Assert.Equal("C2", p["module"]));
        Assert.Equal(200, http.ErrorCode);
    }

    [Fact]
    public void Connection_hands_back_the_backends_error_code_and_a_minus_999_reply_when_the_transport_fails()
    {
        Fresh();
        Connection c = Connection.GetConnection();
        Msg r = c.Send(Msg.Create("nosuch", "command"));
        Assert.Equal(404, r.err);
        Assert.Equal("nosuch", r.cmd);

        // Nothing listens on this freshly chosen port, so the transport fails. The -999 reply
        // still echoes cmd and subcmd and carries a non-empty errmsg.
        string closed = "http://127.0.0.1:" + WeldadexServer.Backend.FreePort() + "/";
        r = c.Send(closed, Msg.Create("hickorycommon", "productlist"));
        Assert.Equal(-999, r.err);
        Assert.Equal("hickorycommon", r.cmd);
        Assert.Equal("productlist", r.subcmd);
        Assert.NotEmpty(r.errmsg);

        // async: the connection's receive callback gets the -999 reply, on the main thread
        Msg seen = null;
        int thread = 0;
        // m_receiveCallBack belongs to the shared connection. It is cleared in finally so later
        // tests using GetConnection do not run this handler; the per-call callback here is left
        // empty.
        c.m_receiveCallBack = m => { seen = m; thread = Tid; };
        try
        {
            c.SendAsync(closed, Msg.Create("hickorycommon", "getSection"), m => { });
            Run(() => seen != null, "no -999 reply");
        }
        finally { c.m_receiveCallBack = null; }
        Assert.Equal(-999, seen.err);
        Assert.Equal("getSection", seen.subcmd);
        Assert.Equal(Tid, thread);

        // a reply that is not a message (an error page): the caller's callback gets a -999 reply too
        using (LocalServer s = new LocalServer(n => Encoding.UTF8.GetBytes("<html>502 Bad Gateway</html>")))
        {
            Msg page = null;
            c.SendAsync(s.Url, Msg.Create("hickorycommon", "getSection"), m => page = m);
            Run(() => page != null, "no reply for an error page");
            Assert.Equal(-999, page.err);
        }

        // a configuration without a server address: ReConnect fails and the address is kept
        GlobalData.GetOne().m_config.IntranetServer = new string[0];
        Assert.False(c.ReConnect());
        Assert.Equal("http://127.0.0.1:" + Port + "/", c.serveraddress);
    }

    [Fact]
    public void Form_bodies_are_form_encoded_so_plus_ampersand_equals_and_percent_arrive_as_sent()
    {
        Fresh();
        Connection c = Connection.GetConnection();
        Msg m = Msg.Create("hickorycommon", "getSection");
        // The value mixes '+', '&', '=', '%' and a space, each of which would change a form body
        // if it were sent raw.
        m.val["id"] = "a+b&c=d%26 e";
        bool back = false;
        using (LocalServer s = new LocalServer(n => Encoding.UTF8.GetBytes("{\"err\":200}")))
        {
            c.Send(s.Url, m);
            c.SendAsync(s.Url, m, r => back = true);
            Run(() => back, "no async reply");
            c.Send(s.Url, m, true);
            // Entries are "path body" and the path is "/", so Substring(2) drops "/ " and leaves
            // the form body, whose "input" field is then decoded.
            Func<int, string> input = i => System.Web.HttpUtility.ParseQueryString(s.Requests[i].Substring(2))["input"];
            Assert.Equal(m.ToJsonString(), input(0));
            Assert.Equal(m.ToJsonString(), input(1));
            // The third send has the encryption flag set; its input must still decode to the XML
            // with msgcount that Encrypt produces.
            Assert.NotNull(XElement.Parse(input(2)).Element("msgcount")); // Encrypt's escaped output is sent as it is
        }
        Param p = new Param();
        p.AddPara("q", "x&y=z 1");
        Assert.Equal("x&y=z 1", System.Web.HttpUtility.ParseQueryString(p.GetPostData())["q"]);
    }

    [Fact]
    public void CK_sends_need_a_login_carry_userid_and_ck_and_are_sent_again_after_a_999()
    {
        Fresh();
        // A new Connection rather than the shared one, so no user info is set yet and SendCK
        // answers -1 without sending.
        Connection c = new Connection { serveraddress = "http://127.0.0.1:" + Port + "/" };
        Msg section = Msg.Create("hickorycommon", "getSection");
        section.val["id"] = "p101";
        Assert.Equal(-1, c.SendCK(section).err);
        Msg early = null;
        // Without a login the callback runs before SendCKAsync returns, so early is already set
        // with no pumping.
        c.SendCKAsync(section, m => early = m); // at once
        Assert.Equal(-1, early.err);

        // After setUserInfo, the userid and ck given here are expected back in the reply.
        c.setUserInfo("u7", "tom", "pw", "ck7");
        Msg r = c.SendCK(section);
        Assert.Equal(200, r.err);
        Assert.Equal("u7", r.userid);
        Assert.Equal("ck7", r.ck);

        // 999: the token is refreshed (RefreshCK) and the message sent once more
        using (LocalServer s = new LocalServer(n => Encoding.UTF8.GetBytes("{\"err\":" + (n == 1 ? 999 : 200) + "}")))
        {
            r = c.SendCK(s.Url, Msg.Create("hickorycommon", "getSection"));
            Assert.Equal(200, r.err);
            Assert.Equal(2, s.Requests.Count);
            // Bodies are form-encoded, so they are URL-decoded before the search. The request sent
            // after the 999 carries the same userid and ck as the first.
            Assert.All(s.Requests, q => Assert.Contains("\"userid\":\"u7\",\"ck\":\"ck7\"", WebUtility.UrlDecode(q)));
        }
    }

    [Fact]
    public void Encrypted_requests_go_as_escaped_RSA_pieces()
    {
        Fresh();
        string text = new string('x', 60) + "{\"名\":1}" + new string('y', 10); // 77 characters: pieces of 38, 38, 1
        string sent = Encrypt.encrypt(text);
        // Every byte of the output is a lowercase %xx escape; decoding it gives XML holding
        // msgcount and elements msg0, msg1 and so on.
        Assert.Matches("^(%[0-9a-f]{2})+$", sent);
        XElement para = XElement.Parse(WebUtility.UrlDecode(sent));
        Assert.Equal("3", para.Element("msgcount").Value);
        for (int i = 0; i < 3; i++)
            Assert.Equal(128, Convert.FromBase64String(para.Element("msg" + i).Value).Length);
    }

    // ---------- resources, sync, local save, files ----------

    [Fact]
    public void Resources_load_a_picture_and_a_text_from_the_data_folder_share_them_and_unload_when_unused()
    {
        string dir = Fresh();
        // the SDK keeps its files without their extension (as sync packs land them)
        File.WriteAllBytes(dir + "/pic", new Texture2D(3, 2).EncodeToPNG());
        File.WriteAllText(dir + "/note", "hello 你好");
        ObnenixResourceManager rm = new ObnenixResourceManager();
        Texture2D pic = null, again = null;
        StringObject note = null;
        bool missing = false;
        rm.GetLocalResource<Texture2D>(dir + "/pic.png", t => pic = t);
        rm.GetLocalResource<StringObject>(dir + "/note.txt", s => note = s);
        // A missing file still calls back, with null, so missing becomes true.
        rm.GetLocalResource<Texture2D>(dir + "/none.png", t => missing = t == null);
        Run(() => pic != null && note != null && missing, "resources not loaded");
        Assert.Equal(3, pic.width);
        // The texture is named after the file without its extension.
        Assert.Equal("pic", pic.name);
        Assert.Equal("hello 你好", note.Content);
        Assert.Equal("hello 你好", rm.GetLocalStringResource(dir + "/note.txt"));

        rm.GetLocalResource<Texture2D>(dir + "/pic.png", t => again = t);
        Run(() => again != null, "second load");
        // A second request for the same path returns the cached object instead of loading again.
        Assert.Same(pic, again);
        // Unloading by path returns false here, while unloading by the texture object returns
        // true. After that, pic compares equal to null through the engine's overloaded == once the
        // texture is destroyed.
        Assert.False(rm.UnloadResource(dir + "/pic.png"));
        Assert.True(rm.UnloadResource(pic));
        Run(() => pic == null, "texture not destroyed");
    }

    [Fact]
    public void A_sync_pack_lands_its_files_saves_its_version_and_is_not_fetched_again()
    {
        string data = Fresh();
        byte[] png = new Texture2D(2, 2).EncodeToPNG();
        // Entries sit under p1/; __info.txt maps a.png to a_src.bin, and b.txt sits in a
        // subfolder.
        byte[] zip = Zip(("p1/a_src.bin", png), ("p1/sub/b.txt", "text"), ("p1/__info.txt", "{\"1\":\"a.png,a_src.bin;\"}"));
        using (LocalServer server = new LocalServer(n => zip))
        {
            // files holds a name and a URL separated by a comma; the server returns the same zip
            // for any request.
            ObnenixSyncPackData[] packs = { new ObnenixSyncPackData { name = "pack", version = 2, files = "p1.zip," + server.Url + "p1.zip" } };
            // No version has been saved for "pack" yet, so an update is needed.
            Assert.True(ObnenixSyncSystem.ifNeedUpdate(packs));
            ObnenixSyncSystem sync = ObnenixSyncSystem.createInstance();
            bool over = false;
            sync.Sync(packs, () => over = true);
            Run(() => over, "sync not over");
            Assert.True(sync.isSyncOK);

            string dir = data + "/pack/";
            // renamed by __info.txt, stored without its extension, kept as it is without a cipher
            Assert.Equal(png, File.ReadAllBytes(dir + "sync/a"));
            Assert.Equal("text", File.ReadAllText(dir + "sync/sub/b.txt"));
            // Only "a" remains at the top of sync: neither a_src.bin nor __info.txt is left there.
            Assert.Equal(new[] { "a" }, Directory.GetFiles(dir + "sync").Select(Path.GetFileName).ToArray());
            Assert.False(Directory.Exists(dir + "tmp"));
            Assert.Equal(2, ObnenixSyncObject.GetVer(dir));
            Assert.False(ObnenixSyncSystem.ifNeedUpdate(packs));

            ObnenixSyncSystem same = ObnenixSyncSystem.createInstance();
            bool again = false;
            same.Sync(packs, () => again = true);
            Run(() => again, "second sync not over");
            // The second sync ends without fetching, so the server has seen one request in total.
            Assert.Single(server.Requests);
        }
    }

    [Fact]
    public void A_sync_pack_that_cannot_be_unzipped_ends_the_sync_as_failed()
    {
        Fresh();
        using (LocalServer server = new LocalServer(n => Encoding.UTF8.GetBytes("not a zip")))
        {
            ObnenixSyncSystem sync = ObnenixSyncSystem.createInstance();
            bool over = false;
            // "not a zip" cannot be unzipped; the single request checked below means the download
            // is not repeated.
            sync.Sync(new[] { new ObnenixSyncPackData { name = "bad", version = 1, files = "p1.zip," + server.Url + "p1.zip" } }, () => over = true);
            Run(() => over, "sync not over");
            Assert.False(sync.isSyncOK);
            Assert.Single(server.Requests);
        }
    }

    [Fact]
    public void Local_save_values_survive_a_new_instance_and_are_kept_as_they_are_without_a_cipher()
    {
        string dir = Fresh();
        ObnenixLocalSave save = ObnenixLocalSave.Instance();
        // The value holds ';' and ':', the separators of the "key:[value];" form checked in the
        // file below.
        save.setString("user", "tom; a:b");
        save.setInt("n", 42);
        save.setFloat("f", 3f);
        save.setBool("b", true);
        // A key set and then deleted must be absent after a reload.
        save.setInt("gone", 1);
        save.deleteKey("gone");

        // DESFileClass has no cipher: ObnenixFile's fallbacks keep the data (Base64 of the plain text)
        string plain = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(dir + "/PLS.bin")));
        Assert.Contains("user:[tom; a:b];", plain);

        // Clearing the singleton makes Instance() build a new object that reads PLS.bin again.
        Func<ObnenixLocalSave> restart = () =>
        {
            typeof(ObnenixLocalSave).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return ObnenixLocalSave.Instance();
        };
        ObnenixLocalSave next = restart();
        Assert.NotSame(save, next);
        Assert.Equal("tom; a:b", next.getString("user"));
        Assert.Equal(42, next.getInt("n"));
        Assert.Equal(3f, next.getFloat("f"));
        Assert.True(next.getBool("b"));
        Assert.False(next.hasKey("gone"));
        // deleteAll reaches the file: a fresh instance no longer has "user".
        next.deleteAll();
        Assert.False(restart().hasKey("user"));

        // a save file that doesn't parse: an empty save that takes values
        File.WriteAllText(dir + "/PLS.bin", Convert.ToBase64String(Encoding.UTF8.GetBytes("n:x;")));
        ObnenixLocalSave broken = restart();
        Assert.False(broken.hasKey("n"));
        broken.setInt("n", 1);
        Assert.Equal(1, broken.getInt("n"));
    }

    [Fact]
    public void StringData_round_trips_strings_numbers_arrays_and_nested_data()
    {
        ObnenixStringData x = new ObnenixStringData();
        x.setValue("x", 1);
        ObnenixStringData y = new ObnenixStringData();
        y.setValue("y", "b");
        ObnenixStringData d = new ObnenixStringData();
        // The string contains ':', ';', ',' and braces, the kinds of characters a data string
        // needs to separate entries.
        d.setValue("s", "a:b;c,{d}");
        d.setValue("i", -3);
        d.setValue("f", 3f);
        d.setArray("fa", new[] { 0.25f, 1E-05f });
        d.setArray("ia", new[] { 1, 2, 3 });
        // The empty middle element must survive and keep its place.
        d.setArray("sa", new[] { "p", "", "q" });
        d.setValue("dx", x);
        d.setValue("dy", y);
        // The nested array lists y before x, and the asserts check that order.
        d.setArray("da", new[] { y, x });

        // written and read in a culture with a decimal comma
        CultureInfo was = CultureInfo.CurrentCulture;
        // A clone of InvariantCulture is used because its NumberFormat can be changed, unlike the
        // shared read-only instance.
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
        ObnenixStringData back;
        // Both toDataString and the parse run under the comma culture, so 0.25 and 1E-05 must
        // still round-trip exactly.
        try { back = new ObnenixStringData(d.toDataString()); }
        finally { CultureInfo.CurrentCulture = was; }
        Assert.Equal("a:b;c,{d}", back.getStringValue("s"));
        Assert.Equal(-3, back.getIntValue("i"));
        Assert.Equal(3f, back.getFloatValue("f"));
        Assert.Equal(new[] { 0.25f, 1E-05f }, back.getFloatArray("fa"));
        Assert.Equal(new[] { 1, 2, 3 }, back.getIntArray("ia"));
        Assert.Equal(new[] { "p", "", "q" }, back.getStringArray("sa"));
        Assert.Equal(1, back.getDataValue("dx").getIntValue("x"));
        Assert.Equal("b", back.getDataValue("dy").getStringValue("y"));
        Assert.False(back.getDataValue("dy").hasKeyValue("x"));
        ObnenixStringData[] da = back.getDataArray("da");
        Assert.Equal("b", da[0].getStringValue("y"));
        Assert.Equal(1, da[1].getIntValue("x"));
        Assert.False(da[1].hasKeyValue("y"));

        // a nested data changed after the parent was written is in the parent's next string
        x.setValue("x", 2);
        back = new ObnenixStringData(d.toDataString());
        Assert.Equal(2, back.getDataValue("dx").getIntValue("x"));
        Assert.Equal(2, back.getDataArray("da")[1].getIntValue("x"));
    }

    [Fact]
    public void Files_are_written_merged_and_unzipped_and_a_zip_entry_outside_the_target_is_refused()
    {
        string root = Temp();
        // The missing src/sub folders are created, and 0 means success.
        Assert.Equal(0, ObnenixFile.WriteFileContent(root + "/src/sub/a.txt", Encoding.UTF8.GetBytes("new")));
        ObnenixFile.WriteFileContent(root + "/dst/sub/a.txt", Encoding.UTF8.GetBytes("old"));
        ObnenixFile.WriteFileContent(root + "/dst/keep.txt", Encoding.UTF8.GetBytes("keep"));
        // The merge overwrites sub/a.txt with the source copy and leaves keep.txt, which exists
        // only in dst, untouched.
        Assert.Equal(0, ObnenixFile.MergeFolder(root + "/src", root + "/dst"));
        Assert.Equal("new", File.ReadAllText(root + "/dst/sub/a.txt"));
        Assert.Equal("keep", File.ReadAllText(root + "/dst/keep.txt"));
        Assert.Null(ObnenixFile.ReadFileContent(root + "/none"));
        // A missing source folder gives -1.
        Assert.Equal(-1, ObnenixFile.MergeFolder(root + "/none", root + "/dst"));

        // The second entry's name climbs out of the target folder.
        File.WriteAllBytes(root + "/p.zip", Zip(("d/ok.txt", "ok"), ("../evil.txt", "evil")));
        // UnZip throws on "../evil.txt". The entry before it is already extracted, and nothing is
        // written outside out.
        Assert.Throws<IOException>(() => ZipManager.Instance().UnZip(root + "/p.zip", root + "/out"));
        Assert.Equal("ok", File.ReadAllText(root + "/out/d/ok.txt"));
        Assert.False(File.Exists(root + "/evil.txt"));
    }

    // ---------- threads ----------

    [Fact]
    public void Threads_run_work_off_the_main_thread_and_hand_results_back_to_it()
    {
        Fresh();
        int main = Tid, worker = 0, back = 0;
        // failed starts as "pending", so seeing null proves the callback ran and got no result.
        object result = null, failed = "pending";
        // 21 is passed to the work, which returns 42; the callback receives it on the main thread.
        ObnenixThread.Create(p => { worker = Tid; return (int)p * 2; }, 21, r => { result = r; back = Tid; return 0; });
        // a work that throws still calls back, with no result
        ObnenixThread.Create(p => throw new InvalidOperationException("work failed"), null, r => { failed = r; return 0; });
        Run(() => result != null && failed == null, "no thread callbacks");
        Assert.Equal(42, result);
        Assert.NotEqual(main, worker);
        Assert.Equal(main, back);
        // The helper objects named "_obnenixThread" must be gone once both works have called back.
        Run(() => GameObject.Find("_obnenixThread") == null, "thread objects left");

        // the pool runs queued work on its threads; each reaches the main thread by PostEventReturn
        ConcurrentQueue<int> workers = new ConcurrentQueue<int>(), posted = new ConcurrentQueue<int>();
        for (int i = 0; i < 3; i++)
            ObnenixThreadManager.sharedManager().QueueThreadWork(() =>
            {
                workers.Enqueue(Tid);
                // PostEventReturn returns the lambda's value as run on the main thread, so each
                // pool thread waits until the pump runs it.
                posted.Enqueue((int)MainThreadEventPoster.PostEventReturn(() => Tid));
            });
        Run(() => posted.Count == 3, "pool work not done");
        Assert.DoesNotContain(main, workers);
        Assert.All(posted, id => Assert.Equal(main, id));
    }

    // ---------- utils, log ----------

    [Fact]
    public void Utils_convert_times_matrices_and_digits_and_Rand_draws_Cs_sequence()
    {
        // milliseconds since 1970 in UTC+8 one way, seconds the other
        Assert.Equal(1000L, ObnenixUtils.ConvertDateTimeInt(new DateTime(1970, 1, 1, 8, 0, 1)));
        Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 1), ObnenixUtils.ConvertIntDateTime(1));
        // The angles include 180 and values outside the usual range (200, -120), to cover the
        // matrix's harder cases.
        foreach (Vector3 e in new[] { new Vector3(10, 20, 30), new Vector3(-80, 170, 5), new Vector3(0, 180, 0), new Vector3(45, -120, 200) })
        {
            Quaternion q = Quaternion.Euler(e);
            // The translation in TRS does not affect the result, and the scale is one.
            Quaternion got = ObnenixUtils.QuaternionFromMatrix(Matrix4x4.TRS(new Vector3(1, 2, 3), q, Vector3.one));
            // Compared by Quaternion.Angle, which treats q and -q as the same rotation, within 0.1
            // degree.
            Assert.True(Quaternion.Angle(q, got) < 0.1f, e + " gave " + got.eulerAngles);
        }
        // Counting from the right, position 2 of 4327 is the tens digit: 2.
        Assert.Equal(2, ObnenixUtils.GetNumberTen(4327, 2));

        ObnenixRand rand = new ObnenixRand(1);
        Assert.Equal(new[] { 16838, 5758, 10113 }, new[] { rand.Rand(32768), rand.Rand(32768), rand.Rand(32768) });
        // Getpoint saves the state after three draws; SetPoint restores it, so the draw that
        // follows repeats next.
        ulong point = rand.Getpoint();
        int next = rand.Rand(100);
        rand.SetPoint(point);
        Assert.Equal(next, rand.Rand(100));
    }

    [Fact]
    public void Log_goes_to_the_engine_log_by_type()
    {
        Fresh();
        List<string> seen = new List<string>();
        // Only lines starting with "[T]" are kept, so other engine output is ignored; a message is
        // written as "[tag]text".
        Application.LogCallback cb = (text, stack, type) => { if (text.StartsWith("[T]")) seen.Add(type + " " + text); };
        Application.logMessageReceived += cb;
        try
        {
            ObnenixLog.Log("T", 3, "a");
            ObnenixLog.LogWarning("T", 3, "w");
            ObnenixLog.LogError("T", 3, "e");
        }
        finally { Application.logMessageReceived -= cb; }
        Assert.Equal(new[] { "Log [T]a", "Warning [T]w", "Error [T]e" }, seen);
    }

    // ---------- JsonSerializer ----------

    [Fact]
    public void Json_maps_tables_lists_and_typed_fields_refuses_bad_input_orders_keys_and_writes_invariant_numbers()
    {
        // 1 decodes as int, 2.5 as double, and 3000000000, too large for int, as long.
        Hashtable t = Assert.IsType<Hashtable>(JsonSerializer.Decode<object>("{\"a\":[1,2.5,\"x\",true,null,{\"b\":3000000000}]}"));
        ArrayList a = Assert.IsType<ArrayList>(t["a"]);
        Assert.Equal(new object[] { 1, 2.5, "x", true, null }, a.GetRange(0, 5).ToArray());
        Assert.Equal(3000000000L, ((Hashtable)a[5])["b"]);

        // err given as the string "404" still comes back as 404, the missing subcmd becomes an
        // empty string, and the unknown "other" field is ignored.
        Msg m = Msg.CreateFromJsonString("{\"err\":\"404\",\"cmd\":\"c\",\"val\":[7],\"other\":1}");
        Assert.Equal(404, m.err);
        Assert.Equal("c", m.cmd);
        Assert.Equal(string.Empty, m.subcmd);
        Assert.Equal(7, m.val["0"]); // an array where a table is wanted: keyed "0", "1", ...
        // Empty, blank, truncated, a top-level array and a broken literal all give null instead of
        // throwing.
        foreach (string bad in new[] { "", "  ", "{\"err\":", "[1]", "nul" })
            Assert.Null(Msg.CreateFromJsonString(bad));

        // tables decode with keys walked "1", "2", "3", "4" in ascending order
        Hashtable k = JsonSerializer.Decode<Hashtable>("{\"3\":0,\"1\":0,\"4\":0,\"2\":0}");
        Assert.Equal(new object[] { "1", "2", "3", "4" }, k.Keys.Cast<object>().ToArray());

        // encoded: public fields in declaration order, numbers culture-invariant
        CultureInfo was = CultureInfo.CurrentCulture;
        // A clone is used because InvariantCulture itself is read-only.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Msg s = Msg.Create("c", "s");
            s.val["f"] = 1.5f;
            s.val["list"] = new List<double> { 0.25 };
            string json = s.ToJsonString();
            // The field order is err, cmd, subcmd, val, and err stays 0 as set by Create.
            Assert.StartsWith("{\"err\":0,\"cmd\":\"c\",\"subcmd\":\"s\",\"val\":{", json);
            Assert.Contains("\"f\":1.5", json);
            Msg back = Msg.CreateFromJsonString(json);
            // The float 1.5 comes back as the double 1.5, and the list as an ArrayList.
            Assert.Equal(1.5, back.val["f"]);
            Assert.Equal(0.25, ((ArrayList)back.val["list"])[0]);
        }
        finally { CultureInfo.CurrentCulture = was; }
    }
}
