// Stand-in for the game's server: answers sync, findgame and savegame on 127.0.0.1 and keeps what it is sent in a JSON file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

static class Program
{
	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	static readonly object Gate = new object();
	static string dataFile;
	static Store store;
	static JsonNode settings;

	static void Main(string[] args)
	{
		int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PORT") ?? "5080");
		string dir = Environment.GetEnvironmentVariable("SERVER_DATA") ?? "data";
		Directory.CreateDirectory(dir);
		dataFile = Path.Combine(dir, "server.json");
		store = File.Exists(dataFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(dataFile), Options) : new Store();
		settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")),
			documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
		// Kestrel answers whatever host name the request carries, so the client's own URLs work once redirected here.
		WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
		builder.WebHost.UseKestrelCore().ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
		WebApplication app = builder.Build();
		app.Run(Handle);
		app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"listening on http://127.0.0.1:{port}"));
		app.Run();
	}

	static async Task Handle(HttpContext context)
	{
		int status = 200;
		string body;
		try
		{
			NameValueCollection form;
			using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
				form = HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
			lock (Gate)
			{
				switch (context.Request.Method + " " + context.Request.Path)
				{
				case "POST /cmd/sync": body = Sync(form); break;
				case "POST /cmd/savegame": body = SaveGame(form); break;
				case "POST /cmd/findgame": body = FindGame(form); break;
				default: status = 404; body = "not found"; break;
				}
			}
		}
		catch (Exception e)
		{
			status = 500;
			body = e.Message;
		}
		context.Response.StatusCode = status;
		context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
		await context.Response.WriteAsync(body);
	}

	static string Sync(NameValueCollection form)
	{
		store.Users.TryGetValue(Int(form, "user_id"), out User user);
		if (user == null || user.Pass != form["pass"])
		{
			user = new User { Id = store.NextUserId++, Pass = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant() };
			store.Users[user.Id] = user;
		}
		foreach (string key in form.AllKeys.Where(k => k != null && k != "user_id" && k != "pass"))
		{
			string[] values = form.GetValues(key);
			user.Fields[key] = key.EndsWith("[]") ? new JsonArray(values.Select(v => (JsonNode)v).ToArray()) : values[values.Length - 1];
		}
		Save();
		return new JsonObject
		{
			["settings"] = settings.DeepClone(),
			["userID"] = user.Id,
			["level"] = Float(form, "level"),
			["pass"] = user.Pass
		}.ToJsonString();
	}

	static string SaveGame(NameValueCollection form)
	{
		string carData = form["car_data"];
		store.Runs.Add(new Run
		{
			UserId = Int(form, "user_id"),
			UserLevel = Int(form, "user_level"),
			GameId = Int(form, "game_id"),
			RoomId = Int(form, "room_id"),
			Seed = Int(form, "seed"),
			Speed = Float(form, "speed"),
			IsP1 = form["is_P1"] == "1",
			DidWin = form["did_win"] == "1",
			DidFinish = form["did_finish"] == "1",
			CarData = string.IsNullOrEmpty(carData) ? null : JsonNode.Parse(carData),
			CarPositions = form["car_positions"],
			IngameData = form["ingame_data"]
		});
		Save();
		return "{\"ok\":true}";
	}

	static string FindGame(NameValueCollection form)
	{
		int room = Int(form, "room_id");
		Run run;
		if (form["type"] == "rematch")
		{
			int opponent = Int(form, "opponent_id");
			List<Run> runs = store.Runs.Where(r => r.UserId == opponent).ToList();
			run = runs.LastOrDefault(r => r.RoomId == room) ?? runs.LastOrDefault();
		}
		else
		{
			int self = Int(form, "user_id");
			List<Run> runs = store.Runs.Where(r => r.RoomId == room && r.UserId != self && !string.IsNullOrEmpty(r.CarPositions)).ToList();
			run = runs.Count > 0 ? runs[Random.Shared.Next(runs.Count)] : null;
		}
		if (run == null)
			return "null";
		store.Users.TryGetValue(run.UserId, out User user);
		string name = Field(user, "name");
		var game = new JsonObject
		{
			["GameID"] = store.NextGameId++,
			["RoomID"] = room,
			["IsPlayer1"] = true,
			["Seed"] = run.Seed,
			["Speed"] = run.Speed,
			["SelfFinished"] = false,
			["Opponent"] = new JsonObject
			{
				["UserID"] = run.UserId,
				["Name"] = string.IsNullOrEmpty(name) ? "Player" + run.UserId : name,
				["Country"] = Field(user, "country") ?? "",
				["Level"] = run.UserLevel,
				["Wins"] = store.Runs.Count(r => r.UserId == run.UserId && r.DidWin),
				["PictureURL"] = "",
				["CarData"] = run.CarData?.DeepClone()
			},
			["MultiplayerData"] = new JsonObject
			{
				["OpponentPositions"] = run.CarPositions ?? "",
				["IngameData"] = run.IngameData
			}
		};
		Save();
		return game.ToJsonString();
	}

	static string Field(User user, string key) => user != null && user.Fields[key] is JsonValue value ? value.GetValue<string>() : null;

	static int Int(NameValueCollection form, string key) =>
		int.TryParse(form[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;

	static float Float(NameValueCollection form, string key) =>
		float.TryParse((form[key] ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;

	static void Save()
	{
		File.WriteAllText(dataFile + ".tmp", JsonSerializer.Serialize(store, Options));
		File.Move(dataFile + ".tmp", dataFile, true);
	}
}

class Store
{
	public int NextUserId = 1;
	public int NextGameId = 1;
	public Dictionary<int, User> Users = new Dictionary<int, User>();
	public List<Run> Runs = new List<Run>();
}

class User
{
	public int Id;
	public string Pass;
	public JsonObject Fields = new JsonObject();
}

class Run
{
	public int UserId, UserLevel, GameId, RoomId, Seed;
	public float Speed;
	public bool IsP1, DidWin, DidFinish;
	public JsonNode CarData;
	public string CarPositions, IngameData;
}
