/*
 * Exposes designer-set tuning values (defaults, scoring, speed, role catalogue, unlock settings)
 * through static properties. Each property reads a single component instance, which `Instance`
 * loads from Resources on first use. `PhoneNumber` is cached separately in a static field, and
 * `ChannelId` is fixed in code rather than read from the asset. The two setters overwrite fields
 * on that same loaded instance, so later reads see the new values.
 */
using UnityEngine;
using System;

public class GameConfig : MonoBehaviour
{
	/// <summary>
	/// Catalogue entry for one role: `level` is the level a newly purchased role starts at, and
	/// `upgradePrices` lists the cost of each upgrade step.
	/// </summary>
	[Serializable]
	public class RoleData
	{
		public string name;
		public int level = 1;
		public bool useMoney;
		public int price;
		public int[] upgradePrices;

		/// <summary>
		/// `level` is 1-based: level 1 reads element 0. Level 0 or a level past the array length
		/// throws `IndexOutOfRangeException`.
		/// </summary>
		public int GetUpgradePrice(int level)
		{
			return upgradePrices[level - 1];
		}
	}

    [SerializeField]
    private string gameName;
	[SerializeField]
	private string defaultRoleName;
	[SerializeField]
	private int defaultCoinCount;
	[SerializeField]
	private int defaultWhistlesCount;
	[SerializeField]
	private float waterPerMeter = 0.1f;
	[SerializeField]
	private int coinScore = 10;
	[SerializeField]
	private int scorePerMeter = 1;
	[SerializeField]
	private float speedMulFactor = 1f / 240f;
	[SerializeField]
	private float minDistanceInDp = 30f;
    [SerializeField]
	private RoleData[] roles;
	[SerializeField]
	private int[] coinMuls;
	[SerializeField]
	private int unlockPlayCountLimit = 10;
	[SerializeField]
	private UnlockPageData unlockPageData;
	private static string cachedPhoneNumber;

	/// <summary>
	/// Lazily loaded and then cached. If `Resources.Load` finds nothing, `instance` stays null, the
	/// load is retried on the next access, and every static property dereferencing it throws.
	/// </summary>
	private static GameConfig instance = null;
	public static GameConfig Instance
	{
		get
		{
			if (instance == null) {
				instance = (GameConfig)Resources.Load("GameConfig", typeof(GameConfig));
			}
			return instance;
		}
	}
    
    public static string GameName
    {
        get { return Instance.gameName; }
    }

	/// <summary>
	/// Fixed to `MobileMM`, so `ChannelName` always takes the `MobileMM` branch.
	/// </summary>
	public static ChannelID ChannelId
	{
		get {
			return ChannelID.MobileMM;
		}
	}

	public static string ChannelName
	{
		get
		{
			switch (ChannelId)
			{
				case ChannelID.None: return "无运营";
				case ChannelID.MobileBase: return "移动基地";
				case ChannelID.MobileMM: return "移动MM";
				case ChannelID.Telecom: return "电信";
			}
			// Reached only for a `ChannelID` value not handled by the cases above.
			return null;
		}
	}

	public static string DefaultRoleName
	{
		get
		{
			return Instance.defaultRoleName;
		}
	}

	public static int DefaultCoinCount
	{
		get
		{
			return Instance.defaultCoinCount;
		}
	}

	public static int DefaultWhistlesCount
	{
		get
		{
			return Instance.defaultWhistlesCount;
		}
	}

	public static float WaterPerMeter
	{
		get
		{
			return Instance.waterPerMeter;
		}
	}

	public static int ScorePerMeter
	{
		get
		{
			return Instance.scorePerMeter;
		}
	}

	public static int CoinScore
	{
		get
		{
			return Instance.coinScore;
		}
	}

	public static float SpeedMulFactor
	{
		get
		{
			return Instance.speedMulFactor;
		}
	}

	public static float MinDistanceInDp
	{
		get
		{
			return Instance.minDistanceInDp;
		}
	}

	public static string[] RoleNames
	{
		get
		{
			return Instance.GetRoleNames();
		}
	}

	public static RoleData[] Roles
	{
		get {
			return Instance.roles;
		}
	}

	public static int UnlockPlayCountLimit
	{
		get
		{
			return Instance.unlockPlayCountLimit;
		}
	}

	public static string PhoneNumber
	{
		get {
			// Null means the device has not been asked yet. A null answer is stored as the empty
			// string, so `DeviceInfo` is queried at most once per run.
			if (cachedPhoneNumber == null) {
				DeviceInfo di = new DeviceInfo();
				cachedPhoneNumber = di.GetPhoneNumber();
				if (cachedPhoneNumber == null) {
					cachedPhoneNumber = string.Empty;
				}
			}
			return cachedPhoneNumber;
		}
	}

    public static UnlockPageData UnlockPageData
    {
    	get {
	    	return Instance.unlockPageData;
    	}
    }

	/// <summary>
	/// `coinMuls` holds multipliers in tenths, indexed from level 1: with `coinMuls[1]` = 15,
	/// `GetCoinMul(2)` returns 1.5.
	/// </summary>
	public static float GetCoinMul(int level)
	{
		return Instance.coinMuls[level - 1] / 10f;
	}

	/// <summary>
	/// Linear scan with case-sensitive names, returning the first match or null when no role has
	/// that name.
	/// </summary>
	public static RoleData GetRoleData(string name)
	{
		foreach (RoleData role in Instance.roles) {
			if (role.name == name) {
				return role;
			}
		}
		return null;
	}

	string[] GetRoleNames()
	{
		string[] names = new string[roles.Length];
		for (int i = 0; i < roles.Length; i++) {
			names[i] = roles[i].name;
		}
		return names;
	}
    
    /// <summary>
    /// Overwrites the value on the loaded instance, so every later `GameName` read returns it.
    /// </summary>
    public static void SetGameName(string gameName)
    {
        Instance.gameName = gameName;
    }

    public static void SetUnlockPageData(UnlockPageData d)
    {
    	Instance.unlockPageData = d;
    }
}
