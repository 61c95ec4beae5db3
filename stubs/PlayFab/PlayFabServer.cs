// Stand-in for the game's online save service (PlayFab Client API), for this project: a small HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class PlayFabServer : IDisposable
{
	readonly int port;
	readonly HttpListener listener = new HttpListener();
	readonly object gate = new object();
	/// <summary>
	/// Accounts, tickets, used coupons and player data live only in memory and are lost when the
	/// process ends, unlike PlayFab's stored accounts.
	/// </summary>
	readonly Dictionary<string, string> coupons, players = new(), tickets = new();
	readonly HashSet<string> usedCoupons = new();
	readonly Dictionary<string, Dictionary<string, (string Value, DateTime Updated)>> userData = new();
	readonly Dictionary<string, int> dataVersion = new();

	public string Url => "http://127.0.0.1:" + port;

	public PlayFabServer(int port, IDictionary<string, string> coupons)
	{
		this.port = port;
		this.coupons = new Dictionary<string, string>(coupons ?? new Dictionary<string, string>());
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	public void Start()
	{
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		});
	}

	public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

	static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static string NewId(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));

	static JsonObject Ok(JsonObject data) => new JsonObject { ["code"] = 200, ["status"] = "OK", ["data"] = data };

	/// <summary>
	/// Has no numeric errorCode field, which PlayFab's error replies carry.
	/// </summary>
	static JsonObject Error(int code, string status, string error, string message) =>
		new JsonObject { ["code"] = code, ["status"] = status, ["error"] = error, ["errorMessage"] = message };

	void Handle(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		JsonObject reply;
		try
		{
			string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			var body = (string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text)) as JsonObject;
			if (ctx.Request.HttpMethod != "POST") reply = Error(404, "NotFound", "NotFound", "Use POST.");
			else if (body == null) reply = Error(400, "BadRequest", "InvalidParams", "The request body is not a JSON object.");
			else lock (gate) reply = Dispatch(path, body, ctx.Request.Headers["X-Authentication"]);
		}
		catch (Exception e) { reply = Error(400, "BadRequest", "InvalidParams", e.Message); }
		int code = (int)reply["code"];
		Console.WriteLine("playfab: " + path + " -> " + code);
		try
		{
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
			ctx.Response.StatusCode = code;
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
		catch (Exception) { }
	}

	JsonObject Dispatch(string path, JsonObject body, string ticket)
	{
		if (path == "/Client/LoginWithAndroidDeviceID")
		{
			string device = body["AndroidDeviceId"]?.GetValueKind() == JsonValueKind.String ? (string)body["AndroidDeviceId"] : null;
			if (string.IsNullOrEmpty(device)) return Error(400, "BadRequest", "InvalidParams", "AndroidDeviceId is required.");
			bool created = !players.TryGetValue(device, out string id);
			if (created && body["CreateAccount"]?.GetValueKind() == JsonValueKind.False)
				return Error(400, "BadRequest", "AccountNotFound", "No account for this device.");
			if (created) players[device] = id = NewId(8);
			string t = id + "-" + NewId(16);
			// Tickets never expire here, while PlayFab session tickets do.
			tickets[t] = id;
			return Ok(new JsonObject { ["SessionTicket"] = t, ["PlayFabId"] = id, ["NewlyCreated"] = created });
		}
		if (path != "/Client/RedeemCoupon" && path != "/Client/UpdateUserData" && path != "/Client/GetUserData")
			return Error(404, "NotFound", "NotFound", "No such API method.");
		if (ticket == null || !tickets.TryGetValue(ticket, out string player))
			return Error(401, "Unauthorized", "NotAuthenticated", "This API method requires a valid X-Authentication session ticket.");
		if (!userData.TryGetValue(player, out var store)) userData[player] = store = new();
		dataVersion.TryGetValue(player, out int version);
		if (path == "/Client/RedeemCoupon")
		{
			string c = body["CouponCode"]?.GetValueKind() == JsonValueKind.String ? (string)body["CouponCode"] : "";
			if (!coupons.TryGetValue(c, out string item)) return Error(400, "BadRequest", "CouponCodeNotFound", "Coupon code not found.");
			if (!usedCoupons.Add(c)) return Error(400, "BadRequest", "CouponAlreadyRedeemed", "Coupon already redeemed.");
			return Ok(new JsonObject { ["GrantedItems"] = new JsonArray(new JsonObject { ["ItemId"] = item, ["ItemInstanceId"] = NewId(8) }) });
		}
		if (path == "/Client/UpdateUserData")
		{
			// Fields other than Data, such as PlayFab's KeysToRemove and Permission, are ignored;
			// only a null value removes a key.
			if (body["Data"] is not JsonObject data) return Error(400, "BadRequest", "InvalidParams", "Data is required.");
			foreach (var kv in data)
				if (kv.Value != null && kv.Value.GetValueKind() != JsonValueKind.String)
					return Error(400, "BadRequest", "InvalidParams", "Data values must be strings.");
			foreach (var kv in data)
				if (kv.Value == null) store.Remove(kv.Key);
				else store[kv.Key] = ((string)kv.Value, DateTime.UtcNow);
			dataVersion[player] = ++version;
			return Ok(new JsonObject { ["DataVersion"] = version });
		}
		// Returns every key and ignores the request body, where PlayFab can limit the reply to the
		// requested Keys.
		var values = new JsonObject();
		foreach (var kv in store)
			values[kv.Key] = new JsonObject { ["Value"] = kv.Value.Value, ["LastUpdated"] = kv.Value.Updated.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") };
		return Ok(new JsonObject { ["Data"] = values, ["DataVersion"] = version });
	}
}
