/*
 * Pages through unlock textures and then offers a purchase. Each enable resets to the first page;
 * continue moves one page forward and gives way to the unlock button on the last page. A
 * successful purchase hides the panel and raises onComplete. The static methods apply an unlock to
 * GameData and report it through the Umeng.GA calls.
 */
using UnityEngine;
using System;

public class UnlockPanel : MonoBehaviour
{
	public event EventHandler onComplete;

	public UIButton continueButton;
	public UIButton unlockButton;
	public PayFailedHint failedHint;

	private int pageIdx;

	public bool isVisable
	{
		get {
			return gameObject.activeSelf;
		}
		set {
			gameObject.SetActive(value);
		}
	}

	void Awake()
	{
		continueButton.onClick += OnContinue;
		unlockButton.onClick += OnUnlock;
	}

	void OnEnable()
	{
		pageIdx = 0;
		ShowPage(0);
	}

	private void ShowPage(int idx)
	{
		var data = GameConfig.UnlockPageData;
		data.mat.mainTexture = data.pages[idx];

		// e.g. with three pages, indexes 0 and 1 show continue and index 2 shows unlock.
		var notLast = idx != data.pages.Length - 1;
		continueButton.gameObject.SetActive(notLast);
		unlockButton.gameObject.SetActive(!notLast);
	}

	private void OnContinue(object sender, object args)
	{
		ShowPage(++pageIdx);
	}

	private void OnUnlock(object sender, object args)
	{
		IAPStore.BuyItem("unlock", OnBuyComplete);
	}

	private void OnBuyComplete(string itemID, IAPStore.Result result)
	{
		if (result.success) {
			isVisable = false;
			
			if (onComplete != null) {
				onComplete(this, null);
			}
		} else {
			// A failure whose message is exactly "Cancelled" shows no hint; any other failure
			// shows it for 2 seconds.
			if (result.errorMsg != "Cancelled") {
				failedHint.Show(2f);
			}
		}
	}

	/// <summary>
	/// Grants the unlock with 20000 coins, 20 whistles and a purchased role, then reports the pay
	/// and each bonus.
	/// </summary>
	public static void UnlockFromNormal()
	{
		// Unlock
		var data = GameData.Instance;
		data.unlocked = true;
		data.coins += 20000;
		data.whistles += 20;

		data.AddPurchasedRole("Persie");

		Umeng.GA.Pay(5, Umeng.GA.PaySource.移动, "unlock", 1, 0);
		
		Umeng.GA.Bonus(20000, Umeng.GA.BonusSource.Source3);
		Umeng.GA.Bonus("whistles", 20, 0, Umeng.GA.BonusSource.Source3);
		Umeng.GA.Bonus("role_Persie", 1, 0, Umeng.GA.BonusSource.Source3);
	}
	
	/// <summary>
	/// Sets only the unlocked flag and reports a pay of amount 0.
	/// </summary>
	public static void UnlockFromShop()
	{
		GameData.Instance.unlocked = true;
		Umeng.GA.Pay(0, Umeng.GA.PaySource.移动, "unlock", 1, 0);
	}
}
