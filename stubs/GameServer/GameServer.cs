// Stand-in for the game's outside servers, written for this project: an HTTP server on 127.0.0.1 only
// with the three endpoints the game calls (the real-name check, the date check and gift cards).
// The game's WWW requests reach it through the setting WWW_HOST=127.0.0.1:<port>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer
{
	readonly HttpListener _listener = new HttpListener();
	readonly Dictionary<string, string> _cards = new Dictionary<string, string>();
	readonly HashSet<string> _redeemed = new HashSet<string>();
	Thread _thread;

	public GameServer(int port)
	{
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
	}

	/// <summary>Holds a gift card of the given type ("m1", "m2", "m3", "m6"); the server holds none by itself.</summary>
	public void AddCard(string card, string cardType)
	{
		lock (_cards) {
			_cards[card] = cardType;
		}
	}

	public void Start()
	{
		_listener.Start();
		_thread = new Thread(Serve) { IsBackground = true };
		_thread.Start();
	}

	public void Stop()
	{
		_listener.Stop();
		_listener.Close();
	}

	void Serve()
	{
		while (_listener.IsListening) {
			HttpListenerContext context;
			try {
				context = _listener.GetContext();
			} catch (Exception) {
				return;
			}
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string answer = Answer(context.Request.Url.AbsolutePath, body);
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
			context.Response.StatusCode = answer == null ? 404 : 200;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	string Answer(string path, string body)
	{
		if (path.Contains("/sfzauth/")) {
			var form = HttpUtility.ParseQueryString(body);
			bool valid = !string.IsNullOrEmpty(form["realname"]) && (form["sfz"] ?? "").Length == 18;
			return "{\"code\":" + (valid ? 0 : 1) + "}";
		}
		if (path.EndsWith("/checkday.php")) {
			DateTime today = DateTime.Today;
			return "{\"year\":" + today.Year + ",\"month\":" + today.Month + ",\"day\":" + today.Day + "}";
		}
		if (path.EndsWith("/index/act")) {
			return Redeem(body);
		}
		return null;
	}

	string Redeem(string body)
	{
		string card = "", device = "";
		try {
			using (JsonDocument doc = JsonDocument.Parse(body)) {
				card = doc.RootElement.GetProperty("card").GetString();
				device = doc.RootElement.GetProperty("devnum").GetString();
			}
		} catch (Exception) {
			return "{\"rsp_code\":\"DATA_FAIL\",\"rsp_desc\":\"bad request\"}";
		}
		lock (_cards) {
			string cardType;
			if (!_cards.TryGetValue(card, out cardType)) {
				return "{\"rsp_code\":\"DATA_FAIL\",\"rsp_desc\":\"no such card\"}";
			}
			if (!_redeemed.Add(card + "\n" + device)) {
				return "{\"rsp_code\":\"DATA_FAIL_LIMITED\",\"rsp_desc\":\"this device has used it\"}";
			}
			return "{\"rsp_code\":\"DATA_SUCCESS\",\"rsp_desc\":\"ok\",\"cardtype\":\"" + cardType + "\"}";
		}
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("game server stand-in on 127.0.0.1:" + port + " (Ctrl+C to stop)");
		Thread.Sleep(Timeout.Infinite);
	}
}
