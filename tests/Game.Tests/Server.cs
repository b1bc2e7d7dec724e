// Test helper: the game's server stand-in (stubs/Server) on a free port with a fresh data folder, GAME_SERVER
// pointing at it while it runs; Dispose stops it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

public class Server : IDisposable
{
	readonly Process process;
	readonly string data = Path.Combine(Path.GetTempPath(), "game-server", Guid.NewGuid().ToString());
	public readonly string url;

	public Server()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Dll());
		start.ArgumentList.Add(port.ToString());
		start.Environment["SERVER_DATA"] = data;
		process = Process.Start(start);
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
		if (line == null) throw new InvalidOperationException("the server stand-in did not start");
		url = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("GAME_SERVER", url);
	}

	// The built server: beside this test's build when built with an artifacts path, else in the repo's stubs/Server.
	static string Dll()
	{
		string artifacts = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../Server/debug/GameServer.dll"));
		if (File.Exists(artifacts)) return artifacts;
		var root = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(root.FullName, "Game.sln"))) root = root.Parent;
		return Path.Combine(root.FullName, "stubs", "Server", "bin", "Debug", "net10.0", "GameServer.dll");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		process.Kill();
		process.WaitForExit();
		process.Dispose();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}
}
