// Stand-in for the tournament service the events client (ValreVoManager) talks to: a small HTTP server on loopback
// (HttpListener) that computes every answer from the requests. Like a service it keeps what it is told: its game key,
// players, matches with their scores and awarded prizes, and its first start (tournament times count from it) stay in
// a state file that it reads again when it starts; sessions live in memory. Payloads come RSA-OAEP (SHA-256) encrypted
// with its own 4096-bit game key, which it decrypts with its private key; it answers with the device's key
// (BouncyCastle). Its tournaments come from a JSON data file (as in TournamentServer.json): id, title, subtitle,
// startsIn/endsIn (seconds from the server's first start), attempts, playersPerMatch, regions (optional), prizes
// (title, description, rankFrom, rankTo, claimUrl) and scores (other players', in a first match made once).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

public sealed class TournamentServer : IDisposable
{
	class Player { public string id, name, device; } // device: the device's public key (base64 DER SubjectPublicKeyInfo)
	class Entry { public Player player; public int attempts, scores, best, last; public long bestDate, lastDate; }
	class Award { public string id, title, status, claimUrl; public Player player; }
	class Tournament { public string id, title, subtitle, description, metadata; public long start, end; public int attempts, playersPerMatch; public JArray bundles, regions; }
	class Match { public string id, tournament; [JsonIgnore] public Tournament t; public List<Entry> entries = new List<Entry>(); public List<Award> awards; }

	// What the service keeps across starts (the state file).
	class State
	{
		public string gameKey; // base64 DER PKCS#8 private key
		public long firstStart; // ms since 1970; tournament times count from it
		public int ids;
		public Dictionary<string, Player> players = new Dictionary<string, Player>(); // by player token
		public Dictionary<string, Match> matches = new Dictionary<string, Match>();
		public Dictionary<string, long> ended = new Dictionary<string, long>(); // end times of tournaments ended early (End), by id
	}

	static readonly JsonSerializerSettings stateJson = new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects, Formatting = Formatting.Indented };
	static string newGameKey; // one a process: a 4096-bit key takes a while to make
	readonly HttpListener listener = new HttpListener();
	readonly string stateFile;
	readonly State state;
	readonly RsaPrivateCrtKeyParameters gameKey;
	readonly List<Tournament> tournaments = new List<Tournament>();
	readonly Dictionary<string, (Player player, long expires)> sessions = new Dictionary<string, (Player, long)>();
	Dictionary<string, Match> matches => state.matches;

	public string BaseUrl { get; }
	public string PublicKey { get; } // base64 DER SubjectPublicKeyInfo, as the client keeps it
	public string ApiKey { get; } = Guid.NewGuid().ToString("N");

	// Tournaments from dataFile; what the service was told before from stateFile (none yet: a new service).
	public TournamentServer(string dataFile, string stateFile)
	{
		this.stateFile = stateFile;
		state = File.Exists(stateFile) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(stateFile), stateJson) : new State { firstStart = Now };
		lock (typeof(TournamentServer))
			state.gameKey = state.gameKey ?? (newGameKey = newGameKey ?? NewGameKey());
		gameKey = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(state.gameKey));
		PublicKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(new RsaKeyParameters(false, gameKey.Modulus, gameKey.PublicExponent)).GetDerEncoded());
		foreach (JObject t in JObject.Parse(File.ReadAllText(dataFile))["tournaments"])
		{
			var tour = new Tournament
			{
				id = (string)t["id"], title = (string)t["title"], subtitle = (string)t["subtitle"] ?? "", description = (string)t["description"] ?? "",
				metadata = (string)t["metadata"] ?? "", start = state.firstStart + 1000 * ((long?)t["startsIn"] ?? -60), end = state.firstStart + 1000 * (long)t["endsIn"],
				attempts = (int?)t["attempts"] ?? 3, playersPerMatch = (int?)t["playersPerMatch"] ?? 50, bundles = (JArray)t["prizes"] ?? new JArray(),
				regions = (JArray)t["regions"]
			};
			if (state.ended.TryGetValue(tour.id, out long end)) tour.end = end;
			tournaments.Add(tour);
			if (t["scores"] is JObject scores && !matches.Values.Any(m => m.tournament == tour.id))
			{
				Match m = NewMatch(tour);
				foreach (var s in scores.Properties())
					m.entries.Add(new Entry { player = new Player { id = "p" + ++state.ids, name = s.Name }, attempts = 1, scores = 1, best = (int)s.Value, last = (int)s.Value, bestDate = tour.start });
			}
		}
		foreach (Match m in matches.Values) m.t = tournaments.Find(t => t.id == m.tournament);
		foreach (string gone in matches.Values.Where(m => m.t == null).Select(m => m.id).ToList()) matches.Remove(gone); // its tournament left the data file
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		BaseUrl = "http://127.0.0.1:" + port + "/v1";
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() { lock (this) listener.Close(); }

	// Ends a tournament now (the service's clock reaching its end; for tests).
	public void End(string tournamentId)
	{
		lock (this)
		{
			tournaments.Find(t => t.id == tournamentId).end = state.ended[tournamentId] = Now - 1;
			Save();
		}
	}

	// Writes the state file after each request (and End); once disposed, a newer server may own the file.
	void Save()
	{
		if (!listener.IsListening) return;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
		File.WriteAllText(stateFile, JsonConvert.SerializeObject(state, stateJson));
	}

	static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	void Serve()
	{
		while (true)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); }
			catch (Exception) { return; }
			int status;
			JToken answer;
			try { lock (this) { status = Handle(c.Request, out answer); Save(); } }
			catch (Exception e) { status = Fail(400, "Bad request: " + e.Message, out answer); }
			byte[] body = answer == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
			c.Response.StatusCode = status;
			c.Response.ContentType = "application/json";
			c.Response.ContentLength64 = body.Length;
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}

	static int Fail(int status, string message, out JToken answer) { answer = new JObject { ["message"] = message }; return status; }

	int Handle(HttpListenerRequest rq, out JToken a)
	{
		string[] seg = rq.Url.AbsolutePath.Trim('/').Split('/');
		if (seg[0] != "v1" || seg.Length < 2) return Fail(404, "Not found", out a);
		if (rq.Headers["x-api-key"] != ApiKey) return Fail(403, "Invalid API key", out a);
		string id = seg.Length > 2 && (seg[1] == "tournaments" || seg[1] == "matches") ? seg[2] : null;
		string route = rq.HttpMethod + " " + string.Join("/", seg.Skip(1).Select(s => s == id ? "{id}" : s));
		JObject body = rq.HasEntityBody ? JObject.Parse(new StreamReader(rq.InputStream).ReadToEnd()) : new JObject();

		if (route == "POST players/register")
		{
			var p = new Player { id = "p" + ++state.ids, device = Decrypt((string)body["encryptedPayload"]) };
			string token = Guid.NewGuid().ToString("N");
			a = new JObject { ["encryptedPlayerToken"] = Encrypt(p.device, token), ["externalPlayerId"] = p.id };
			state.players[token] = p;
			return 200;
		}
		if (route == "POST players/auth")
		{
			string token;
			try { token = Decrypt((string)body["encryptedPayload"]); }
			catch (CryptoException) { token = null; }
			if (token == null || !state.players.TryGetValue(token, out Player p)) return Fail(400, "Unknown player", out a);
			if (!string.IsNullOrEmpty((string)body["playerName"])) p.name = (string)body["playerName"];
			string session = Guid.NewGuid().ToString("N");
			long expires = Now + 3600000;
			sessions[session] = (p, expires);
			a = new JObject { ["sessionId"] = session, ["sessionApiKey"] = ApiKey, ["sessionExpirationDate"] = expires };
			return 200;
		}

		string sid = rq.Headers["session-id"];
		if (sid == null || !sessions.TryGetValue(sid, out var s) || s.expires < Now) return Fail(401, "Invalid session", out a);
		Player me = s.player;
		Match match = null;
		Entry mine = null;
		if (seg[1] == "matches")
		{
			if (!matches.TryGetValue(id, out match)) return Fail(404, "No such match", out a);
			mine = match.entries.Find(e => e.player == me);
			if (mine == null) return Fail(403, "Not in this match", out a);
		}
		switch (route)
		{
			case "GET tournaments":
				string region = (string)JObject.Parse(rq.QueryString["playerAttributes"] ?? "{}")["region"];
				var live = tournaments.Where(t => Live(t) && (t.regions == null || t.regions.Any(r => (string)r == region))).ToList();
				if (live.Count == 0) { a = null; return 204; }
				a = new JObject { ["tournaments"] = new JArray(live.Select(t => Details(t, me))) };
				return 200;
			case "POST tournaments/{id}/enter":
				Tournament tour = tournaments.Find(t => t.id == id);
				if (tour == null) return Fail(404, "No such tournament", out a);
				if (!Live(tour)) return Fail(403, "Tournament is not live", out a);
				Match m = matches.Values.FirstOrDefault(x => x.t == tour && x.entries.Any(e => e.player == me))
					?? matches.Values.FirstOrDefault(x => x.t == tour && x.entries.Count < tour.playersPerMatch) ?? NewMatch(tour);
				return Enter(m, m.entries.Find(e => e.player == me), me, out a);
			case "POST matches/{id}/enter":
				return Enter(match, mine, me, out a);
			case "PUT matches/{id}/score":
				if (!Live(match.t)) return Fail(403, "Tournament has ended", out a);
				if (mine.scores >= mine.attempts) return Fail(403, "No attempt to score", out a);
				int score = (int)body["score"];
				mine.scores++;
				mine.last = score;
				mine.lastDate = Now;
				if (mine.scores == 1 || score > mine.best) { mine.best = score; mine.bestDate = Now; }
				a = new JObject { ["matchId"] = match.id, ["score"] = mine.best };
				return 200;
			case "GET matches/{id}":
				a = new JObject
				{
					["matchId"] = match.id, ["score"] = mine.best, ["scoreDate"] = mine.bestDate, ["lastScore"] = mine.last, ["lastScoreDate"] = mine.lastDate,
					["attemptsRemaining"] = match.t.attempts - mine.attempts, ["canEnter"] = Live(match.t) && mine.attempts < match.t.attempts,
					["awardedPrizes"] = new JArray(Awards(match).Where(w => w.player == me).Select(w =>
						new JObject { ["awardedPrizeId"] = w.id, ["status"] = w.status, ["prizeTitle"] = w.title })),
					["tournamentDetails"] = Details(match.t, null)
				};
				return 200;
			case "GET matches/{id}/leaderboard":
				List<Entry> ranked = Ranked(match);
				int at = ranked.IndexOf(mine);
				int.TryParse(rq.QueryString["currentPlayerNeighbors"], out int near);
				int limit = int.TryParse(rq.QueryString["limit"], out int l) ? l : ranked.Count;
				int from = near > 0 && at >= 0 ? Math.Max(0, at - near) : 0, to = near > 0 && at >= 0 ? Math.Min(ranked.Count, at + near + 1) : ranked.Count;
				var rows = new JArray(Enumerable.Range(from, to - from).Take(limit).Select(i => Row(ranked[i], i + 1, me)));
				a = new JObject
				{
					["currentPlayer"] = at >= 0 ? Row(mine, at + 1, me) : Row(new Entry { player = me }, 0, me),
					["leaderboard"] = rows, ["neighbors"] = near > 0 ? rows : new JArray(), ["next"] = ""
				};
				return 200;
			case "POST prizes/claim":
				var claimed = new JArray();
				var failed = new JArray();
				foreach (string awardId in body["awardedPrizeIds"])
				{
					Match won = matches.Values.FirstOrDefault(x => x.awards != null && x.awards.Any(w => w.id == awardId && w.player == me));
					Award w = won?.awards.Find(x => x.id == awardId);
					if (w == null || w.status == "FULFILLED") { failed.Add(awardId); continue; }
					w.status = "CLAIMED";
					claimed.Add(new JObject
					{
						["matchId"] = won.id, ["encryptedPrizeInfoV2"] = Encrypt(me.device, w.claimUrl + "?prize=" + w.id), ["encryptedPrizeInfo"] = "",
						["prizeInfo"] = "", ["prizeInfotype"] = "URL", ["status"] = w.status
					});
				}
				a = new JObject { ["externalPlayerId"] = me.id, ["failedAwardedPrizeIds"] = failed, ["prizes"] = claimed };
				return 200;
		}
		return Fail(404, "Not found", out a);
	}

	static bool Live(Tournament t) => t.start <= Now && Now < t.end;

	Match NewMatch(Tournament t)
	{
		var m = new Match { id = "m" + ++state.ids, tournament = t.id, t = t };
		matches[m.id] = m;
		return m;
	}

	static int Enter(Match m, Entry e, Player me, out JToken a)
	{
		if (!Live(m.t)) return Fail(403, "Tournament is not live", out a);
		if (e == null) m.entries.Add(e = new Entry { player = me });
		if (e.attempts >= m.t.attempts) return Fail(403, "No attempts remaining", out a);
		e.attempts++;
		a = new JObject { ["matchId"] = m.id, ["tournamentId"] = m.t.id, ["attemptsRemaining"] = m.t.attempts - e.attempts, ["metadata"] = m.t.metadata };
		return 200;
	}

	static List<Entry> Ranked(Match m) => m.entries.Where(e => e.scores > 0).OrderByDescending(e => e.best).ThenBy(e => e.bestDate).ToList();

	static JObject Row(Entry e, int rank, Player me) => new JObject
	{ ["externalPlayerId"] = e.player.id, ["isCurrentPlayer"] = e.player == me, ["playerName"] = e.player.name, ["rank"] = rank, ["score"] = e.best };

	// Once the tournament is over, each ranked player gets the prizes whose ranks hold his.
	List<Award> Awards(Match m)
	{
		if (m.awards != null || Live(m.t)) return m.awards ?? new List<Award>();
		m.awards = new List<Award>();
		List<Entry> ranked = Ranked(m);
		for (int i = 0; i < ranked.Count; i++)
			foreach (JObject b in m.t.bundles)
				if ((int)b["rankFrom"] <= i + 1 && i + 1 <= (int)b["rankTo"])
					m.awards.Add(new Award { id = "a" + ++state.ids, title = (string)b["title"], status = "UNCLAIMED", claimUrl = (string)b["claimUrl"], player = ranked[i].player });
		return m.awards;
	}

	// A tournament as the list (with the player's canEnter) and match details show it.
	JObject Details(Tournament t, Player me)
	{
		Entry e = me == null ? null : matches.Values.Where(m => m.t == t).SelectMany(m => m.entries).FirstOrDefault(x => x.player == me);
		return new JObject
		{
			["tournamentId"] = t.id, ["title"] = t.title, ["subtitle"] = t.subtitle, ["description"] = t.description, ["imageUrl"] = "",
			["dateStart"] = t.start, ["dateEnd"] = t.end, ["canEnter"] = Live(t) && (e == null || e.attempts < t.attempts), ["matchesPerPlayer"] = 1,
			["playerAttemptsPerMatch"] = t.attempts, ["playersPerMatch"] = t.playersPerMatch, ["accessKey"] = "", ["creatorPlayerName"] = "",
			["creatorExternalPlayerId"] = "",
			["prizeBundles"] = new JArray(t.bundles.Select((b, i) => new JObject
			{
				["title"] = b["title"], ["description"] = b["description"] ?? "", ["imageUrl"] = "", ["prizeIds"] = new JArray(t.id + "-prize" + (i + 1)),
				["rankFrom"] = b["rankFrom"], ["rankTo"] = b["rankTo"]
			}))
		};
	}

	// A 4096-bit RSA key pair made by .NET (much quicker than BouncyCastle's), as its base64 DER PKCS#8 private key.
	static string NewGameKey()
	{
		using (RSA rsa = RSA.Create())
		{
			rsa.KeySize = 4096;
			return Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(DotNetUtilities.GetRsaKeyPair(rsa).Private).GetDerEncoded());
		}
	}

	// RSA-OAEP with SHA-256 (and MGF1 SHA-256), as the client's ValreVoEncryption.Crypto with oaep true.
	static IAsymmetricBlockCipher Oaep(bool encrypt, ICipherParameters key)
	{
		var oaep = new OaepEncoding(new RsaEngine(), new Sha256Digest(), new Sha256Digest(), null);
		oaep.Init(encrypt, key);
		return oaep;
	}

	string Decrypt(string b64)
	{
		byte[] data = Convert.FromBase64String(b64);
		return Encoding.UTF8.GetString(Oaep(false, gameKey).ProcessBlock(data, 0, data.Length));
	}

	static string Encrypt(string devicePublicKey, string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		return Convert.ToBase64String(Oaep(true, PublicKeyFactory.CreateKey(Convert.FromBase64String(devicePublicKey))).ProcessBlock(data, 0, data.Length));
	}
}
