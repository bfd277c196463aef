// Stand-in for the Playtomic client and its leaderboard server (outside service), kept in-process; answers arrive on a later frame.
using System;
using System.Collections.Generic;

public class PDictionary : Dictionary<string, object>
{
	public PDictionary() { }
	public PDictionary(IDictionary<string, object> other) : base(other) { }

	protected string GetString(string key)
	{
		object v;
		return TryGetValue(key, out v) && v != null ? Convert.ToString(v) : null;
	}

	protected long GetLong(string key)
	{
		object v;
		return TryGetValue(key, out v) && v != null ? Convert.ToInt64(v) : 0;
	}

	protected bool GetBool(string key, bool defaultValue)
	{
		object v;
		return TryGetValue(key, out v) && v != null ? Convert.ToBoolean(v) : defaultValue;
	}
}

public class PLeaderboardOptions : PDictionary
{
	internal string Table { get { return GetString("table") ?? string.Empty; } }
	internal bool Highest { get { return GetBool("highest", true); } }
	internal int Page { get { return ContainsKey("page") ? (int)GetLong("page") : 1; } }
	internal int PerPage { get { return ContainsKey("perpage") ? (int)GetLong("perpage") : 20; } }
}

public class PlayerScore : PDictionary
{
	public string playername { get { return GetString("playername"); } set { this["playername"] = value; } }
	public long points { get { return GetLong("points"); } set { this["points"] = value; } }
	public string table { get { return GetString("table"); } set { this["table"] = value; } }
	public int perpage { get { return (int)GetLong("perpage"); } set { this["perpage"] = value; } }
	public string scoreid { get { return GetString("scoreid"); } set { this["scoreid"] = value; } }
	public long rank { get { return GetLong("rank"); } set { this["rank"] = value; } }
	public bool submitted { get { return GetBool("submitted", false); } set { this["submitted"] = value; } }

	public PDictionary fields
	{
		get {
			object v;
			return TryGetValue("fields", out v) ? v as PDictionary : null;
		}
		set { this["fields"] = value; }
	}

	public PlayerScore() { }

	// A copy whose fields can be changed without touching the original.
	internal PlayerScore(PlayerScore other) : base(other)
	{
		fields = other.fields == null ? new PDictionary() : new PDictionary(other.fields);
	}
}

public class PlayerScoreModification
{
	public string scoreid;
	public PDictionary fields;
}

public class PResponse
{
	public bool success;
	public string errormessage;

	public PResponse(bool success, string errormessage)
	{
		this.success = success;
		this.errormessage = errormessage;
	}
}

public static class Playtomic
{
	// The server's stored scores, every table, in order of arrival. Tests may seed or read it.
	public static readonly List<PlayerScore> StoredScores = new List<PlayerScore>();

	static string publicKey, privateKey, apiUrl;
	static int lastScoreId;

	// The address is only remembered; nothing is ever sent over the network.
	public static void Initialize(string publicKey, string privateKey, string apiUrl)
	{
		Playtomic.publicKey = publicKey;
		Playtomic.privateKey = privateKey;
		Playtomic.apiUrl = apiUrl;
	}

	public static class Leaderboards
	{
		public static void List(PLeaderboardOptions options, Action<List<PlayerScore>, int, PResponse> callback)
		{
			List<PlayerScore> ranked = Ranked(options.Table, options.Highest);
			List<PlayerScore> page = Page(ranked, options.Page, options.PerPage, null);
			UnityEngine.Host.Post(() => callback(page, ranked.Count, new PResponse(true, string.Empty)));
		}

		// Stores the score and answers with the page that holds it, that entry flagged as submitted.
		public static void SaveAndList(PlayerScore score, Action<List<PlayerScore>, int, PResponse> callback)
		{
			PlayerScore stored = new PlayerScore();
			stored.playername = score.playername;
			stored.points = score.points;
			stored.table = score.table ?? string.Empty;
			stored.fields = score.fields == null ? new PDictionary() : new PDictionary(score.fields);
			stored.scoreid = (++lastScoreId).ToString();
			StoredScores.Add(stored);

			bool highest = !score.ContainsKey("highest") || Convert.ToBoolean(score["highest"]);
			int perPage = score.perpage > 0 ? score.perpage : 20;
			List<PlayerScore> ranked = Ranked(stored.table, highest);
			int page = ranked.IndexOf(stored) / perPage + 1;
			List<PlayerScore> result = Page(ranked, page, perPage, stored);
			UnityEngine.Host.Post(() => callback(result, ranked.Count, new PResponse(true, string.Empty)));
		}

		// Merges the given fields into the stored score with that id.
		public static void Update(PlayerScoreModification modification, Action<PResponse> callback)
		{
			PlayerScore found = StoredScores.Find(s => s.scoreid != null && s.scoreid == modification.scoreid);
			PResponse response;
			if (found == null) {
				response = new PResponse(false, "No score with id " + modification.scoreid);
			} else {
				if (found.fields == null) {
					found.fields = new PDictionary();
				}
				if (modification.fields != null) {
					foreach (KeyValuePair<string, object> kv in modification.fields) {
						found.fields[kv.Key] = kv.Value;
					}
				}
				response = new PResponse(true, string.Empty);
			}
			UnityEngine.Host.Post(() => callback(response));
		}

		// Scores of one table, best first; equal points keep their order of arrival.
		static List<PlayerScore> Ranked(string table, bool highest)
		{
			List<PlayerScore> list = StoredScores.FindAll(s => (s.table ?? string.Empty) == table);
			List<PlayerScore> sorted = new List<PlayerScore>(list.Count);
			foreach (PlayerScore s in list) {
				int i = sorted.Count;
				while (i > 0 && (highest ? sorted[i - 1].points < s.points : sorted[i - 1].points > s.points)) {
					i--;
				}
				sorted.Insert(i, s);
			}
			return sorted;
		}

		static List<PlayerScore> Page(List<PlayerScore> ranked, int page, int perPage, PlayerScore submitted)
		{
			List<PlayerScore> result = new List<PlayerScore>();
			int start = Math.Max(0, (page - 1) * perPage);
			for (int i = start; i < ranked.Count && i < start + perPage; i++) {
				PlayerScore copy = new PlayerScore(ranked[i]);
				copy.rank = i + 1;
				copy.submitted = ranked[i] == submitted;
				result.Add(copy);
			}
			return result;
		}
	}
}
