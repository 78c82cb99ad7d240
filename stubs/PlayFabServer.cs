// Stands in for the PlayFab Client API the title screen calls (Client/RedeemCoupon, Client/UpdateUserData,
// Client/GetUserData): a small HTTP server on 127.0.0.1 that keeps its coupon list and the player's saved
// data in one JSON file and answers in PlayFab's envelope. No sign-in.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public static class PlayFabServer {
	// Written when the data file does not exist. The operator adds coupons under "coupons": each code grants one item id, once.
	const string Seed = "{\"coupons\":{},\"redeemed\":[],\"data\":{}}";

	static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };
	static HttpListener listener;
	static string file;

	/// <summary>Serves dataFile on a free port and returns the base URL, e.g. "http://127.0.0.1:5123".</summary>
	public static string Start (string dataFile) {
		Stop();
		file = dataFile;
		if (!File.Exists(file))
			File.WriteAllText(file, JsonNode.Parse(Seed).ToJsonString(Plain));
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string url = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		HttpListener l = listener;
		new Thread(() => Serve(l)) { IsBackground = true }.Start();
		return url;
	}

	public static void Stop () {
		if (listener != null)
			listener.Close();
		listener = null;
	}

	static void Serve (HttpListener l) {
		while (true) {
			HttpListenerContext ctx;
			try {
				ctx = l.GetContext();
			} catch {
				return;
			}
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			JsonObject reply = Handle(ctx.Request.Url.AbsolutePath, JsonNode.Parse(body == "" ? "{}" : body).AsObject());
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(Plain));
			ctx.Response.StatusCode = (int)reply["code"];
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	static JsonObject Handle (string path, JsonObject request) {
		JsonObject state = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		JsonObject data = new JsonObject();
		switch (path) {
			case "/Client/RedeemCoupon":
				string code = (string)request["CouponCode"];
				JsonArray redeemed = state["redeemed"].AsArray();
				if (code == null || state["coupons"][code] == null)
					return Error(400, "BadRequest", "CouponCodeNotFound");
				foreach (JsonNode used in redeemed)
					if ((string)used == code)
						return Error(400, "BadRequest", "CouponAlreadyRedeemed");
				redeemed.Add(code);
				data["GrantedItems"] = new JsonArray(new JsonObject { ["ItemId"] = (string)state["coupons"][code] });
				break;
			case "/Client/UpdateUserData":
				foreach (var kv in request["Data"].AsObject())
					state["data"][kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
				break;
			case "/Client/GetUserData":
				JsonObject saved = new JsonObject();
				foreach (var kv in state["data"].AsObject())
					saved[kv.Key] = new JsonObject { ["Value"] = kv.Value == null ? null : kv.Value.DeepClone() };
				data["Data"] = saved;
				break;
			default:
				return Error(404, "NotFound", "APINotFound");
		}
		File.WriteAllText(file, state.ToJsonString(Plain));
		return new JsonObject { ["code"] = 200, ["status"] = "OK", ["data"] = data };
	}

	static JsonObject Error (int code, string status, string error) {
		return new JsonObject { ["code"] = code, ["status"] = status, ["error"] = error };
	}
}
