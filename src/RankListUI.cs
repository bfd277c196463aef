/*
 * Rank list screen. Start initialises Main, wires the back and start buttons, and asks NetData for
 * the list while a waiting indicator shows. OnLoadComplete hides the indicator, then fills the
 * list on success or logs the error. Both buttons leave through AudioFadeOut, which stops the
 * music and waits for the fade before changing screens.
 */
using UnityEngine;
using System.Collections;

public class RankListUI : MonoBehaviour
{
	public BGMPlayer bgm;
	public UIButton backButton;
	public UIButton startButton;
	public UIRankList rankList;
	public GameObject waiting;

	void Start()
	{
		Main.Instance.Init();

		backButton.onClick += OnBackButton;
		startButton.onClick += OnStartButton;
		
		StartLoadRankList();
	}

	void OnBackButton(object sender, object args)
	{
		StartCoroutine(AudioFadeOut(() => {
			Main.Instance.GotoMainUI();
		}));
	}

	void OnStartButton(object sender, object args)
	{
		StartCoroutine(AudioFadeOut(() => {
			Main.Instance.GotoMainScene();
		}));
	}

	/// <summary>
	/// Set by the first AudioFadeOut and never cleared, since the screen is being left.
	/// </summary>
	bool isLeaving;

	IEnumerator AudioFadeOut(System.Action action)
	{
		// Only the first button starts a fade and its scene change.
		if(isLeaving)
		{
			yield break;
		}
		isLeaving = true;
		bgm.Stop();
		
		while(bgm.isFading)
		{
			yield return null;
		}

		action();
	}

	void StartLoadRankList()
	{
		waiting.SetActive(true);
		NetData.Instance.GetRankList(OnLoadComplete);
	}

	void OnLoadComplete(System.Collections.Generic.List<UIRankList.Entry> list, int lastRank, NetData.Response response)
	{
		// The screen may be gone by the time the answer comes.
		if(!this)
		{
			return;
		}

		waiting.SetActive(false);

		if(response.success)
		{
			rankList.Init(list, lastRank);
		}
		else
		{
			Debug.Log(response.errorMessage);
		}
	}
}
