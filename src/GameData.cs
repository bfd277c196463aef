/*
 * Keeps the player's persistent progress and settings in a lazily created singleton. The
 * constructor loads every field from the PreviewLabs `PlayerPrefs` store, falling back to
 * `GameConfig` defaults. Callers change the public fields directly and call `Save` to write them
 * back. Purchased roles are stored as a single delimited string, converted by the
 * `SerializeRoleDatas` and `DeserializeRoleDatas` pair.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class GameData
{
	/// <summary>
	/// The player's own level for a purchased role, kept apart from the static catalogue entry in
	/// `GameConfig`.
	/// </summary>
	public class RoleData
	{
		public string name;
		public int level;

		public RoleData(string name, int level)
		{
			this.name = name;
			this.level = level;
		}
	}
    
	#region Keys
	/// <summary>
	/// Renaming any key makes previously saved values unreachable, so `Load` falls back to its
	/// defaults.
	/// </summary>
	const string PlayerIdKey = "PlayerId";
	const string RoleNameKey = "RoleName";
	const string CoinCountKey = "CoinCount";
	const string WhistleCountKey = "WhistleCount";
	const string HighestScoreKey = "HighestScore";
	const string PurchasedRolesKey = "PurchasedRoles";
	const string SoundVolumeKey = "SoundVolume";
	const string MusicVolumeKey = "MusicVolume";
	const string GameCountKey = "GameCount";
	const string NeedUnlockKey = "NeedUnlock";
	const string TotalPlayCountKey = "TotalPlayCount";
	const string UnlockedKey = "Unlocked";
    #endregion
    
	private static GameData instance;
	/// <summary>
	/// First access runs `Load`, which reads `GameConfig.Instance`; that config must be loadable by
	/// then.
	/// </summary>
	public static GameData Instance
	{
		get
		{
			if (instance == null) {
				instance = new GameData();
			}
			return instance;
		}
	}
	private List<RoleData> purchasedRoles_ = new List<RoleData>();
    public List<RoleData> purchasedRoles
    {
        get { return purchasedRoles_; }
        private set { purchasedRoles_ = value; }
    }
    
    public string playerId;
    public string roleName = string.Empty;
    public int highestScore;
    public int coins;
	public int whistles;
    public float soundVolume;
    public float musicVolume;
    public int gameCount;
    public bool needUnlock;
    public int totalPlayCount;
	/// <summary>
	/// Neither saved nor loaded, so it starts at 0 each run.
	/// </summary>
	public int playCount;
    public bool unlocked;
    
    GameData()
    {
    	Load();
    }

	/// <summary>
	/// Maps null to empty so the stored role name is never null.
	/// </summary>
	string SafeString(string s)
	{
		return string.IsNullOrEmpty(s) ?
			string.Empty : s;
	}

	/// <summary>
	/// Writes every persisted field. A player ID freshly generated by `Load` is kept only once
	/// `Save` has run.
	/// </summary>
	public void Save()
	{
		PreviewLabs.PlayerPrefs.SetString(PlayerIdKey, playerId);
		PreviewLabs.PlayerPrefs.SetString(RoleNameKey, SafeString(roleName));
		PreviewLabs.PlayerPrefs.SetInt(CoinCountKey, coins);
		PreviewLabs.PlayerPrefs.SetInt(WhistleCountKey, whistles);
		PreviewLabs.PlayerPrefs.SetInt(HighestScoreKey, highestScore);
		PreviewLabs.PlayerPrefs.SetString(PurchasedRolesKey, SerializeRoleDatas(purchasedRoles));
		PreviewLabs.PlayerPrefs.SetFloat(SoundVolumeKey, soundVolume);
		PreviewLabs.PlayerPrefs.SetFloat(MusicVolumeKey, musicVolume);
		PreviewLabs.PlayerPrefs.SetInt(GameCountKey, gameCount);
		PreviewLabs.PlayerPrefs.SetInt(NeedUnlockKey, needUnlock ? 1 : 0);
		PreviewLabs.PlayerPrefs.SetInt(TotalPlayCountKey, totalPlayCount);
		PreviewLabs.PlayerPrefs.SetInt(UnlockedKey, unlocked ? 1 : 0);
	}

	void Load()
	{
		playerId = PreviewLabs.PlayerPrefs.GetString(PlayerIdKey, string.Empty);
		if (string.IsNullOrEmpty(playerId)) {
			playerId = System.Guid.NewGuid().ToString();
		}
		// First launch starts with the configured default role selected.
		roleName = SafeString(PreviewLabs.PlayerPrefs.GetString(RoleNameKey, GameConfig.DefaultRoleName));
		coins = PreviewLabs.PlayerPrefs.GetInt(CoinCountKey, GameConfig.DefaultCoinCount);
		whistles = PreviewLabs.PlayerPrefs.GetInt(WhistleCountKey, GameConfig.DefaultWhistlesCount);
		highestScore = PreviewLabs.PlayerPrefs.GetInt(HighestScoreKey, 0);
		// An empty stored list yields no roles, so the default role is added to guarantee at least
		// one owned role.
		purchasedRoles = DeserializeRoleDatas(PreviewLabs.PlayerPrefs.GetString(PurchasedRolesKey, string.Empty));
		if (purchasedRoles.Count == 0) {
			AddPurchasedRole(GameConfig.DefaultRoleName);
		}
		soundVolume = PreviewLabs.PlayerPrefs.GetFloat(SoundVolumeKey, 1f);
		musicVolume = PreviewLabs.PlayerPrefs.GetFloat(MusicVolumeKey, 0.5f);
		gameCount = PreviewLabs.PlayerPrefs.GetInt(GameCountKey, 0);
		// Booleans are stored as 1/0. Any stored value other than 1 reads as false.
		needUnlock = PreviewLabs.PlayerPrefs.GetInt(NeedUnlockKey, 0) == 1 ? true : false;
		totalPlayCount = PreviewLabs.PlayerPrefs.GetInt(TotalPlayCountKey, 0);
		unlocked = PreviewLabs.PlayerPrefs.GetInt(UnlockedKey, 0) == 1 ? true : false;
	}

	/// <summary>
	/// Produces `name : level` pairs joined by ` | `: roles A at 1 and B at 3 give `A : 1 | B : 3`.
	/// A role name containing either separator would not round-trip.
	/// </summary>
	string SerializeRoleDatas(List<RoleData> datas)
	{
		string[] str = new string[datas.Count];
		for (int i = 0; i < datas.Count; i++) {
			str[i] = datas[i].name + " : " + datas[i].level;
		}
		return string.Join(" | ", str);
	}

	List<RoleData> DeserializeRoleDatas(string str)
	{
		// An empty string splits into one empty entry, which is skipped, so the result is an empty
		// list.
		string[] lines = str.Split(new string[]{" | "}, StringSplitOptions.None);
		List<RoleData> datas = new List<RoleData>();
		foreach (string line in lines) {
			if (String.IsNullOrEmpty(line)) {
				continue;
			}
			string[] fields = line.Split(new string[]{" : "}, StringSplitOptions.None);
			// Each entry must contain ` : ` followed by an integer; otherwise indexing or
			// `Convert.ToInt32` throws.
			datas.Add(new RoleData(fields[0], Convert.ToInt32(fields[1])));
		}
		return datas;
	}

    public RoleData GetRoleData(string name)
	{
		foreach (RoleData role in purchasedRoles) {
			if (role.name == name) {
				return role;
			}
		}
		return null;
	}
    
    public bool IsRolePurchased(string name)
    {
        foreach (RoleData role in purchasedRoles) {
            if (role.name == name) {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Duplicates are ignored. A new role takes its starting level from the `GameConfig` catalogue,
	/// so a name missing there throws `NullReferenceException`.
	/// </summary>
	public void AddPurchasedRole(string name)
	{
		if (IsRolePurchased(name)) {
			return;
		}
		GameConfig.RoleData role = GameConfig.GetRoleData(name);
		purchasedRoles.Add(new RoleData(name, role.level));
	}
}
