/*
 * Shows the gift packs on sale and turns a click on one of them into an in-app purchase. Start
 * gives each entity its index and a label. OnBuy maps index i to item "gift_pack" plus i+1. On
 * success, OnBuyComplete credits coins and whistles and reports the payment and the bonus to Umeng
 * analytics. The back button hides the panel and raises onBack.
 */
using UnityEngine;
using System;

public class BuyPanel : MonoBehaviour
{
	public event EventHandler onBack;

	public UIBuyEntity[] entities;
	public UIButton backButton;
	public PayFailedHint failedHint;

	public bool isVisable
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	void Start()
	{
		for(int i = 0; i < entities.Length; ++i)
		{
			// The label is padded to two digits: index 0 gets Buy_01 and index 9 gets Buy_10.
			entities[i].Init(i, string.Format("Buy_{0:00}", i + 1));
			entities[i].onBuy += OnBuy;
		}

		backButton.onClick += OnBack;
	}

	void OnBack(object sender, object args)
	{
		isVisable = false;

		if(onBack != null)
		{
			onBack(this, null);
		}
	}

	void OnBuy(object sender, object args)
	{
		UIBuyEntity e = sender as UIBuyEntity;
		IAPStore.BuyItem("gift_pack" + (e.id + 1), OnBuyComplete);
	}

	void OnBuyComplete(string itemID, IAPStore.Result result)
	{
		if(result.success)
		{
			// An item ID that matches no case changes nothing.
			switch(itemID)
			{
			case "gift_pack1":
				GameData.Instance.coins += 20000;
				GameData.Instance.whistles += 10;
				Umeng.GA.Pay(2, Umeng.GA.PaySource.移动, 20000);
				Umeng.GA.Bonus("whistles", 10, 0, Umeng.GA.BonusSource.Source2);
				break;
			case "gift_pack2":
				GameData.Instance.coins += 40000;
				GameData.Instance.whistles += 30;
				Umeng.GA.Pay(4, Umeng.GA.PaySource.移动, 40000);
				Umeng.GA.Bonus("whistles", 30, 0, Umeng.GA.BonusSource.Source2);
				break;
			case "gift_pack3":
				GameData.Instance.coins += 80000;
				GameData.Instance.whistles += 50;
				Umeng.GA.Pay(6, Umeng.GA.PaySource.移动, 80000);
				Umeng.GA.Bonus("whistles", 50, 0, Umeng.GA.BonusSource.Source2);
				break;
			}
		}
		else
		{
			// A purchase the user cancelled shows no hint; any other failure shows the hint for
			// two seconds.
			if(result.errorMsg != "Cancelled")
			{
				failedHint.Show(2.0f);
			}
		}
	}
}
