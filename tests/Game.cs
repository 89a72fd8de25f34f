// Runs the game as the host joins it: a fresh data folder, the game server stand-in on a loopback port with the
// replies a test writes, the host's scenes and commands; collects what the screen shows.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game {
	static Process server;
	static string replies, proxy;
	static readonly System.Collections.Concurrent.ConcurrentQueue<string> requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
	readonly StringWriter screen = new StringWriter();
	public readonly string data;

	// online: false points the requests at a closed port, as if the server couldn't be reached
	public Game(bool online = true, string data = null) {
		StartServer();
		requests.Clear();
		Environment.SetEnvironmentVariable("WWW_PROXY", online ? proxy : "http://127.0.0.1:" + FreePort());
		Environment.SetEnvironmentVariable("FYBER_REWARD", null);
		// The device's culture, as the engine stand-in sets it; a test may change it after this.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		this.data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Data");
		Engine.Reset(this.data);
		Engine.output = screen;
		Host.Start();
	}

	// The server stand-in's reply to NAME.php (or NAME.OP), for this test and the next ones.
	public static void Reply(string name, string text) {
		StartServer();
		File.WriteAllText(Path.Combine(replies, name + ".txt"), text);
	}

	// Runs the commands; returns what they printed.
	public string Do(params string[] commands) {
		int from = screen.ToString().Length;
		foreach (string c in commands) Host.Do(c);
		Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));
		return screen.ToString().Substring(from);
	}

	public string Screen => screen.ToString();

	public static string[] Requests => requests.ToArray();

	// The request that the server stand-in logged with this path and query start, waiting a moment for it.
	public static string Sent(string start) {
		for (int i = 0; i < 50; i++) {
			string r = requests.FirstOrDefault(x => x.StartsWith("[server] /FreeKickKings/funcs/" + start));
			if (r != null) return r;
			System.Threading.Thread.Sleep(20);
		}
		return null;
	}

	// A swipe from the ball, rising and bending right, and the kick's clip.
	public const string Swipe = "swipe 640 152 645 230 655 300 670 360 690 410";
	public string Kick() => Do(Swipe, "wait 0.6");

	// From home, after the logo.
	public string Home() => Do("wait 4");

	// The Facebook stand-in's account signed in, as the connect button does it at home.
	public string SignIn() => Do("wait 4", "click connectBtn", "wait 2");

	// A scene loaded as the engine loads it, and its first frames run.
	public string Load(string scene) {
		int from = screen.ToString().Length;
		Engine.LoadScene(scene);
		Do("wait 0.1");
		return screen.ToString().Substring(from);
	}

	// The object of that name, active or not; NAME#N is the Nth of that name.
	public static GameObject Find(string name) {
		string[] p = name.Split('#');
		return Engine.All().Where(g => g.name == p[0]).Skip(p.Length > 1 ? int.Parse(p[1]) - 1 : 0).FirstOrDefault();
	}

	public static T Get<T>(string name) => Find(name).GetComponent<T>();

	static int FreePort() {
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static void StartServer() {
		if (server != null) return;
		string bin = AppContext.BaseDirectory, config = new DirectoryInfo(bin).Parent.Name;
		string root = Path.GetFullPath(Path.Combine(bin, "../../../.."));
		replies = Directory.CreateTempSubdirectory("replies").FullName;
		// The challenge menu lists challenges as it starts; without a test's reply there are none.
		foreach (string list in new[] { "getChallenges", "getMyChallenges" })
			File.WriteAllText(Path.Combine(replies, list + ".txt"), "0_0");
		int port = FreePort();
		proxy = "http://127.0.0.1:" + port;
		server = Process.Start(new ProcessStartInfo("dotnet") {
			ArgumentList = { Path.Combine(root, "stubs/server/bin", config, "net10.0/Server.dll"), "--urls", proxy, "--replies", replies },
			RedirectStandardOutput = true,
		});
		server.OutputDataReceived += (s, e) => { if (e.Data != null) requests.Enqueue(e.Data); };
		server.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
		for (int i = 0; i < 100; i++) {
			try { using (new TcpClient("127.0.0.1", port)) return; } catch (SocketException) { System.Threading.Thread.Sleep(100); }
		}
		throw new Exception("the server stand-in did not start");
	}
}
