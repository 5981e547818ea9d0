// One Loader for the process (Init works once) on the Unity stand-in, with a download host on
// 127.0.0.1 that counts requests per path. The tests share the frame loop: one class, one at a time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using ZalvaNo;

/// <summary>
/// xUnit makes a new instance for each test, so mGot starts empty every time, while the static
/// server, hit counts, loader and frame loop persist across all tests; each test uses its own
/// categories and url paths so that leftovers from another test do not merge with its requests.
/// </summary>
public class LoaderTests
{
	/// <summary>
	/// A fresh temp folder on every run, so saved files from an earlier run cannot answer loads in
	/// this one.
	/// </summary>
	private static readonly string sSavePath = Path.Combine(Path.GetTempPath(), "loader-tests-" + Guid.NewGuid().ToString("N"));
	private static readonly ConcurrentDictionary<string, byte[]> sFiles = new ConcurrentDictionary<string, byte[]>();
	/// <summary>
	/// Counts every request per absolute path, including those answered with 404; Hits reads it to
	/// prove that merged, cached or dropped loads made no extra request.
	/// </summary>
	private static readonly ConcurrentDictionary<string, int> sHits = new ConcurrentDictionary<string, int>();
	private static readonly string sHost = "http://127.0.0.1:" + FreePort();
	/// <summary>
	/// Static because StaticLoaded must be a static method: a callback with no target object is the
	/// case that test checks.
	/// </summary>
	private static int sStaticCalls;

	private List<(object obj, object param)> mGot = new List<(object obj, object param)>();

	/// <summary>
	/// Runs once, before the first test: it starts the listener on its own endless task and
	/// initialises the shared Loader, which is why Start expects a second Init to return false.
	/// </summary>
	static LoaderTests() {
		HttpListener server = new HttpListener();
		server.Prefixes.Add(sHost + "/");
		server.Start();
		Task.Run(() => {
			while (true) {
				Answer(server.GetContext());
			}
		});
		Loader.Instance.Init(sSavePath);
	}

	/// <summary>
	/// Binding to port 0 lets the system pick a free port, which is read back and released; the "no
	/// server" test reuses this to get a port that nothing listens on.
	/// </summary>
	private static int FreePort() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/* a POST is answered with its body, a GET from sFiles, else 404 */
	private static void Answer(HttpListenerContext context) {
		string path = context.Request.Url.AbsolutePath;
		// Counted before the method is examined, so a 404 or a POST is a hit as well.
		sHits.AddOrUpdate(path, 1, (key, count) => count + 1);
		byte[] body;
		// A form POST is echoed, so a form with one field, name=value, comes back as the text
		// "name=value".
		if (context.Request.HttpMethod == "POST") {
			body = Encoding.UTF8.GetBytes(new StreamReader(context.Request.InputStream).ReadToEnd());
		} else if (!sFiles.TryGetValue(path, out body)) {
			context.Response.StatusCode = 404;
			body = new byte[0];
		}
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	/// <summary>
	/// Registers or replaces the body for the path and returns the full url; replacing it is how
	/// the saved-file test changes what the server holds.
	/// </summary>
	private static string Serve(string path, byte[] body) {
		sFiles[path] = body;
		return sHost + path;
	}

	private static string Serve(string path, string text) {
		return Serve(path, Encoding.UTF8.GetBytes(text));
	}

	private static int Hits(string url) {
		return sHits.GetValueOrDefault(new Uri(url).AbsolutePath);
	}

	/* the inverse of Loader's DecryptDataNoAlloc */
	private static byte[] Encode(byte[] plain) {
		byte[] coded = new byte[plain.Length];
		for (int i = 0; i < plain.Length; i++) {
			// Each byte gains one more for every 512-byte block it lies in, wrapping at 256: index
			// 0 adds 1, index 600 adds 2 (600 >> 9 is 1), index 1100 adds 3, so 'z' (122) at index
			// 600 becomes 124.
			coded[i] = (byte)(plain[i] + (i >> 9) + 1);
		}
		return coded;
	}

	/* a bundle of the stand-in: its signature, then the text of its one asset */
	private static byte[] Bundle(string text) {
		// The stub's AssetBundle.LoadFromMemory keeps the bytes after "UnityFS" as one TextAsset,
		// so Bundle("inside") later reads back as "inside".
		return Encoding.ASCII.GetBytes("UnityFS" + text);
	}

	/* runs frames until done() holds, for a few seconds at most */
	private static bool RunUntil(Func<bool> done) {
		// At most 1000 frames of about 5 ms each, so a few seconds; the condition is checked again
		// on return so the caller's assert sees the final state.
		for (int frame = 0; frame < 1000 && !done(); frame++) {
			MonoBehaviour.RunFrame();
			Thread.Sleep(5);
		}
		return done();
	}

	/// <summary>
	/// Used where nothing, or only a step, is expected to happen, so there is no condition to wait
	/// for.
	/// </summary>
	private static void RunFrames(int count) {
		for (int frame = 0; frame < count; frame++) {
			MonoBehaviour.RunFrame();
			Thread.Sleep(5);
		}
	}

	private LoadInfo Info(string url, int category, object param, WWWEnum type = WWWEnum.TEXT) {
		// Every callback appends to mGot, in the order the loader calls them, which the order
		// checks depend on.
		return new LoadInfo { Url = url, Category = category, Param = param, Type = type, Callback = (obj, p) => mGot.Add((obj, p)) };
	}

	private object Got(object param) {
		// Single fails if a param was called back zero times or more than once; Equals compares
		// boxed ints by value, so params 0, 1 and 2 match.
		return mGot.Single(g => Equals(g.param, param)).obj;
	}

	[Fact]
	public void Start_GivesOneLoaderOnEngineInitialisedOnce() {
		Assert.Same(Loader.Instance, Loader.Instance);
		Assert.Same(Engine.Instance.GetGameObject(), Loader.Instance.gameObject);
		// The static constructor already called Init, so this call is refused and the save path
		// stays as it was, with a slash appended.
		Assert.False(Loader.Instance.Init("elsewhere"));
		Assert.Equal(sSavePath + "/", Loader.Instance.SavePath);
	}

	[Fact]
	public void Load_BeforeInitOrWithNegativeCategory_ReturnsNullWithNoCallback() {
		string url = Serve("/reject.txt", "no");
		// A Loader added directly to a new GameObject has never had Init called.
		Loader fresh = new GameObject("fresh").AddComponent<Loader>();
		Assert.Null(fresh.Load(Info(url, 0, "before init")));
		Assert.Null(Loader.Instance.Load(Info(url, -3, "negative")));
		// Frames run only to give a wrongly started download time to show up in mGot or the hit
		// count.
		RunFrames(40);
		Assert.Empty(mGot);
		Assert.Equal(0, Hits(url));
	}

	[Fact]
	public void Load_CallsBackWithTheResultOfItsType() {
		WWWForm form = new WWWForm();
		form.AddField("name", "value");
		// Nothing is served at this path; the POST handler echoes the posted body whatever the
		// path.
		LoadInfo post = Info(sHost + "/type/post", 2, "post");
		post.Form = form;
		Loader.Instance.Load(post);
		Loader.Instance.Load(Info(Serve("/type/text", "plain"), 2, "text"));
		Loader.Instance.Load(Info(Serve("/type/bytes", "raw"), 2, "bytes", WWWEnum.BYTES));
		// The stub's WWW gives a Texture2D for any bytes, so the test can only check the result's
		// type.
		Loader.Instance.Load(Info(Serve("/type/texture", "image"), 2, "texture", WWWEnum.TEXTURE));
		Loader.Instance.Load(Info(Serve("/type/bundle", Bundle("inside")), 2, "bundle", WWWEnum.ASSETBUNDLE));
		Loader.Instance.Load(Info(Serve("/type/main", Bundle("main")), 2, "main", WWWEnum.MAIN_ASSET));
		// All six share category 2, so this also shows one category's queue working through every
		// result type.
		Assert.True(RunUntil(() => mGot.Count == 6));
		Assert.Equal("name=value", Got("post"));
		Assert.Equal("plain", Got("text"));
		Assert.Equal("raw", Encoding.UTF8.GetString((byte[])Got("bytes")));
		Assert.IsType<Texture2D>(Got("texture"));
		Assert.Equal("inside", ((TextAsset)((AssetBundle)Got("bundle")).mainAsset).text);
		Assert.Equal("main", ((TextAsset)Got("main")).text);
	}

	[Fact]
	public void Load_SameUrlWaitingOrInFlight_DownloadsOnceAndCallsEveryCaller() {
		string url = Serve("/merge.txt", "once");
		// Two loads wait in the queue, a frame starts the download, and the third arrives while it
		// is in flight; the test expects one request and callbacks in call order.
		Loader.Instance.Load(Info(url, 3, 0));
		Loader.Instance.Load(Info(url, 3, 1));
		RunFrames(1);
		Loader.Instance.Load(Info(url, 3, 2));
		Assert.True(RunUntil(() => mGot.Count == 3));
		Assert.Equal(new object[] { 0, 1, 2 }, mGot.Select(g => g.param));
		Assert.All(mGot, g => Assert.Equal("once", g.obj));
		Assert.Equal(1, Hits(url));
	}

	[Fact]
	public void Load_WithManageTag_ReturnsTheKeptResultAtOnce() {
		string url = Serve("/managed.txt", "kept");
		LoadInfo first = Info(url, 4, "first");
		first.ManageTag = "tag";
		// The first load is asynchronous and returns null; once its result is kept under a tag, a
		// load of the same url, even in another category, returns it directly with no new request.
		Assert.Null(Loader.Instance.Load(first));
		Assert.True(RunUntil(() => mGot.Count == 1));
		Assert.Equal("kept", Loader.Instance.Load(Info(url, 5, "later")));
		Assert.Equal(1, Hits(url));

		string other = Serve("/managed-other.txt", "kept too");
		LoadInfo managed = Info(other, 22, "managed");
		managed.ManageTag = "tag";
		Loader.Instance.Load(managed);
		Loader.Instance.Load(Info(Serve("/managed-ahead.txt", "ahead"), 23, "ahead"));
		Loader.Instance.Load(Info(other, 23, "queued"));
		Loader.Instance.Load(Info(other, 23, "merged"));
		RunFrames(1);
		// both downloads end before the next frame, so "queued" is answered from the cache
		Thread.Sleep(300);
		Assert.True(RunUntil(() => mGot.Count == 5));
		// "merged" was loaded last for the same url in the same category, and it is still expected
		// to get the kept text.
		Assert.Equal("kept too", Got("merged"));
	}

	[Fact]
	public void ClearManaged_DropsDontDestroyEntriesOnlyWhenAsked() {
		string[] urls = new string[4];
		for (int i = 0; i < 4; i++) {
			urls[i] = Serve("/clear-managed/" + i, "m" + i);
			LoadInfo info = Info(urls[i], 6, i);
			info.ManageTag = i < 2 ? "A" : "B";
			// Tag A holds 0 (kept past clears) and 1; tag B holds 2 and 3 (kept past clears).
			info.DontDestroy = i == 0 || i == 3;
			Loader.Instance.Load(info);
		}
		Assert.True(RunUntil(() => mGot.Count == 4));
		// A load with no callback returns non-null only while a managed result is kept, so each
		// bool shows whether that url is still managed.
		Func<bool[]> kept = () => urls.Select(url => Loader.Instance.Load(new LoadInfo { Url = url, Category = 6 }) != null).ToArray();
		Loader.Instance.ClearManagedByTag("A", false);
		// Tracing: clearing A without force drops only 1; with force it drops 0 too; clearing all
		// without force drops 2; with force it drops 3.
		Assert.Equal(new[] { true, false, true, true }, kept());
		Loader.Instance.ClearManagedByTag("A", true);
		Assert.Equal(new[] { false, false, true, true }, kept());
		Loader.Instance.ClearAllManaged(false);
		Assert.Equal(new[] { false, false, false, true }, kept());
		Loader.Instance.ClearAllManaged(true);
		Assert.Equal(new[] { false, false, false, false }, kept());
	}

	[Fact]
	public void Load_WithIsSaveFile_SavesTheFileAndLaterLoadsReadIt() {
		string url = Serve("/saved/deep/file.txt", "first");
		// Nothing has been saved for this url yet, so the expected local path is the empty string.
		Assert.Equal("", Loader.Instance.GetLocalPathFromUrl(url));
		LoadInfo save = Info(url, 7, "save");
		save.IsSaveFile = true;
		Loader.Instance.Load(save);
		Assert.True(RunUntil(() => mGot.Count == 1));
		// The saved path keeps the url's whole path under the save folder, nested folders
		// included.
		string path = sSavePath + "/saved/deep/file.txt";
		Assert.Equal(path, Loader.Instance.GetLocalPathFromUrl(url));
		Assert.Equal("first", File.ReadAllText(path));

		// Changing the served body tells the saved copy apart from a fresh download.
		Serve("/saved/deep/file.txt", "second");
		Loader.Instance.Load(Info(url, 7, "cached"));
		LoadInfo origin = Info(url, 8, "origin");
		origin.ForceLoadOriginURL = true;
		Loader.Instance.Load(origin);
		Assert.True(RunUntil(() => mGot.Count == 3));
		Assert.Equal("first", Got("cached"));
		Assert.Equal("second", Got("origin"));
		// Two hits, the first save and the forced origin load, show that "cached" was read from
		// disk.
		Assert.Equal(2, Hits(url));
	}

	[Fact]
	public void Load_WithNeedDecode_DecryptsBytesAndBundlesButNotText() {
		// 1500 bytes span three 512-byte blocks, so Encode uses all three offsets 1, 2 and 3.
		byte[] plain = Encoding.ASCII.GetBytes(new string('z', 1500));
		// One encoded bundle url serves three result types, each in its own category so they do
		// not merge.
		string bundle = Serve("/decode/bundle", Encode(Bundle("packed")));
		LoadInfo[] infos = {
			Info(Serve("/decode/bytes", Encode(plain)), 9, "bytes", WWWEnum.BYTES),
			Info(bundle, 10, "bundle", WWWEnum.ASSETBUNDLE),
			Info(bundle, 11, "main", WWWEnum.MAIN_ASSET),
			Info(bundle, 12, "texture", WWWEnum.TEXTURE),
			Info(Serve("/decode/text", "as is"), 9, "text"),
			Info(Serve("/decode/not-encoded", Bundle("raw")), 9, "not encoded", WWWEnum.ASSETBUNDLE)
		};
		foreach (LoadInfo info in infos) {
			info.NeedDecode = true;
			Loader.Instance.Load(info);
		}
		Assert.True(RunUntil(() => mGot.Count == 6));
		Assert.Equal(plain, Got("bytes"));
		Assert.Equal("packed", ((TextAsset)((AssetBundle)Got("bundle")).mainAsset).text);
		Assert.Equal("packed", ((TextAsset)Got("main")).text);
		Assert.Equal("packed", ((TextAsset)Got("texture")).text);
		Assert.Equal("as is", Got("text"));
		// Decoding bytes that were never encoded lowers each signature byte, so "UnityFS" no
		// longer matches and the stub bundle loader gives null.
		Assert.Null(Got("not encoded"));
	}

	[Fact]
	public void DownloadNow_SkipsTheQueueAndIsAnsweredFromTheCacheAtOnce() {
		string url = Serve("/now.txt", "now");
		// Two DownloadNow loads of one url are expected to make two requests rather than merge.
		for (int i = 0; i < 2; i++) {
			LoadInfo info = Info(url, 13, i);
			info.DownloadNow = true;
			info.ManageTag = "now";
			Loader.Instance.Load(info);
		}
		LoadInfo missing = Info(sHost + "/now-missing", 13, "missing");
		missing.DownloadNow = true;
		Loader.Instance.Load(missing);
		Assert.True(RunUntil(() => mGot.Count == 3));
		Assert.Equal(2, Hits(url));
		Assert.Null(Got("missing"));

		LoadInfo cached = Info(url, 13, "cached");
		cached.DownloadNow = true;
		// A kept result is expected to reach the callback inside Load itself, before any frame
		// runs, with no new request.
		Loader.Instance.Load(cached);
		Assert.Equal("now", Got("cached"));
		Assert.Equal(2, Hits(url));
	}

	[Fact]
	public void ClearQueues_DropWaitingAndInFlight_KeepClearStillCallbackInOrder() {
		// With IsChangeCategory the request moves from category 14 to the partner queue, which the
		// IsChangeCategory test shows to be -15 here.
		LoadInfo partner = Info(Serve("/clear/partner", "p"), 14, "partner in flight");
		partner.IsChangeCategory = true;
		Loader.Instance.Load(partner);
		Loader.Instance.Load(Info(Serve("/clear/0", "c"), 14, "in flight"));
		// One frame starts both downloads, so the loads that follow either merge into an in-flight
		// one or wait.
		RunFrames(1);
		// Same url as "in flight", so it joins that download but asks to be called back even if it
		// is cleared.
		LoadInfo inFlightKeep = Info(sHost + "/clear/0", 14, "in flight keep");
		inFlightKeep.ClearStillCallback = true;
		Loader.Instance.Load(inFlightKeep);
		LoadInfo partnerKeep = Info(Serve("/clear/partner-keep", "p"), 14, "partner keep");
		partnerKeep.IsChangeCategory = true;
		partnerKeep.ClearStillCallback = true;
		Loader.Instance.Load(partnerKeep);
		Loader.Instance.Load(Info(Serve("/clear/1", "c"), 14, "waiting"));
		string keptUrl = Serve("/clear/2", "c");
		LoadInfo keep1 = Info(keptUrl, 14, "keep 1");
		keep1.ClearStillCallback = true;
		Loader.Instance.Load(keep1);
		// Merged onto "keep 1" without ClearStillCallback, so only "keep 1" is expected from that
		// url.
		Loader.Instance.Load(Info(keptUrl, 14, "merged"));
		LoadInfo keep2 = Info(Serve("/clear/3", "c"), 14, "keep 2");
		keep2.ClearStillCallback = true;
		Loader.Instance.Load(keep2);

		// Only the four ClearStillCallback requests are expected back; "partner in flight", "in
		// flight", "waiting" and "merged" get no callback.
		Loader.Instance.ClearQueue(14);
		Assert.True(RunUntil(() => mGot.Count == 4));
		// "partner keep" is left out because the test does not fix where it comes in among the
		// others.
		Assert.Equal(new object[] { "in flight keep", "keep 1", "keep 2" }, mGot.Select(g => g.param).Where(p => !Equals(p, "partner keep")));
		// The in-flight download still finishes for the kept request and delivers the served text.
		Assert.Equal("c", Got("in flight keep"));

		Loader.Instance.Load(Info(Serve("/clear/all-0", "c"), 15, "all drop"));
		LoadInfo allKeep = Info(Serve("/clear/all-1", "c"), 15, "all keep");
		allKeep.ClearStillCallback = true;
		Loader.Instance.Load(allKeep);
		Loader.Instance.ClearAllQueues();
		Assert.True(RunUntil(() => mGot.Count == 5));
		// "all drop" gets no callback, so the fifth and last entry has to be "all keep".
		Assert.Equal("all keep", mGot[4].param);
	}

	[Fact]
	public void Load_Failures_CallBackWithNull() {
		string missing = sHost + "/fail/missing";
		Loader.Instance.Load(Info(missing, 16, "404"));
		Loader.Instance.Load(Info(missing, 16, "404 merged"));
		// A fresh free port with no listener gives a connection failure rather than an HTTP
		// status.
		Loader.Instance.Load(Info("http://127.0.0.1:" + FreePort() + "/closed", 17, "no server"));
		string page = Serve("/fail/page", "<html>sorry</html>");
		Loader.Instance.Load(Info(page, 18, "html on lan"));
		Assert.True(RunUntil(() => mGot.Count == 4));
		// Reachability is static and shared with every other test, so it is restored in finally
		// even if an assert fails.
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		try {
			Loader.Instance.Load(Info(page, 18, "html on carrier"));
			Assert.True(RunUntil(() => mGot.Count == 5));
		} finally {
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
		Assert.Null(Got("404"));
		Assert.Null(Got("404 merged"));
		// The two 404 loads merge into one request and both get null.
		Assert.Equal(1, Hits(missing));
		Assert.Null(Got("no server"));
		Assert.Equal("<html>sorry</html>", Got("html on lan"));
		// The same HTML page is returned as text on the local network but is expected to give null
		// on the carrier network.
		Assert.Null(Got("html on carrier"));
	}

	[Fact]
	public void IsChangeCategory_MovesToThePartnerQueueAndLaterLoadsMerge() {
		string url = Serve("/partner.txt", "p");
		LoadInfo moved = Info(url, 19, "moved");
		moved.IsChangeCategory = true;
		Loader.Instance.Load(moved);
		LoadInfo later = Info(url, 19, "later");
		Loader.Instance.Load(later);
		// Category 19 becomes -20, written back onto the caller's LoadInfo; the later load of the
		// same url in 19 is rewritten too and merges.
		Assert.Equal(-20, moved.Category);
		Assert.Equal(-20, later.Category);
		Assert.True(RunUntil(() => mGot.Count == 2));
		Assert.All(mGot, g => Assert.Equal("p", g.obj));
		Assert.Equal(1, Hits(url));
	}

	/// <summary>
	/// A MonoBehaviour, so destroying it makes the delegate's target compare equal to null.
	/// </summary>
	private class Receiver : MonoBehaviour
	{
		public int Calls;

		public void OnLoaded(object obj, object param) {
			Calls++;
		}
	}

	private static void StaticLoaded(object obj, object param) {
		sStaticCalls++;
	}

	[Fact]
	public void Callbacks_WithDestroyedTargetOrParam_AreSkipped() {
		string url = Serve("/receivers.txt", "r");
		// Destroyed before loading, so the callbacks whose target or param is destroyed are
		// expected to be skipped while the static callback is still called.
		Receiver deadTarget = new GameObject("target").AddComponent<Receiver>();
		UnityEngine.Object.Destroy(deadTarget);
		GameObject deadParam = new GameObject("param");
		UnityEngine.Object.Destroy(deadParam);
		Loader.Instance.Load(new LoadInfo { Url = url, Category = 21, Callback = deadTarget.OnLoaded });
		Loader.Instance.Load(Info(url, 21, deadParam));
		Loader.Instance.Load(new LoadInfo { Url = url, Category = 21, Callback = StaticLoaded });
		Loader.Instance.Load(Info(url, 21, "alive"));
		Assert.True(RunUntil(() => mGot.Count > 0));
		// The dead-param load also calls back into mGot, so Single proves that only "alive" was
		// delivered.
		Assert.Equal("alive", mGot.Single().param);
		Assert.Equal(1, sStaticCalls);
		Assert.Equal(0, deadTarget.Calls);
	}

	[Fact]
	public void WebGL_ReadsLocalFilesAndFindsSavedFilesByPlainPath() {
		string root = Path.Combine(sSavePath, "webgl");
		string local = Path.Combine(root, "local.txt");
		Directory.CreateDirectory(root);
		File.WriteAllText(local, "on disk");
		Loader webgl = new GameObject("webgl").AddComponent<Loader>();
		// The second argument turns on the WebGL mode for this separate Loader, which is why
		// category 0 and this test's paths cannot collide with the shared instance.
		webgl.Init(root, true);
		string url = Serve("/webgl/saved.txt", "synced");
		LoadInfo save = Info(url, 0, "save");
		save.IsSaveFile = true;
		// The stub's ExternalCall writes to the console, so output is captured to check that
		// SyncFiles was called after the save, and restored in finally.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try {
			webgl.Load(Info(root + "/missing.txt", 0, "missing"));
			webgl.Load(Info(local, 0, "local"));
			webgl.Load(save);
			Assert.True(RunUntil(() => mGot.Count == 3));
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("ExternalCall SyncFiles", printed.ToString());

		LoadInfo again = Info(url, 0, "again");
		webgl.Load(again);
		// Once the file is saved, Load rewrites the caller's Url to the plain path under root, and
		// one hit shows that the file was read from disk.
		Assert.Equal(root + "/webgl/saved.txt", again.Url);
		Assert.True(RunUntil(() => mGot.Count == 4));
		Assert.Null(Got("missing"));
		Assert.Equal("on disk", Got("local"));
		Assert.Equal("synced", Got("again"));
		Assert.Equal(1, Hits(url));
	}
}
