/*
 * End-of-run screen. Start scales the run's score by the coin multiplier of the role's level,
 * records a new best, and adds the run's coins and whistles to the saved totals. It then asks the
 * server for a rank. A successful reply stores the score ID and reveals the rank bar and the
 * comment button. A comment typed on the on-screen keyboard is filtered and sent under that ID,
 * and success moves to the rank list.
 */
using UnityEngine;
using System;
using System.Collections;

public class ResultUI : MonoBehaviour
{
	public BGMPlayer bgm;
	public RoleViewer viewer;
	public UIButton shopButton;
	public UIButton playButton;
	public UIButton commentButton;
	public UIResultArea resultArea;
	public UIRankBar rankBar;
	public GameObject waiting;

	SceneData sceneData;
	string scoreID;
	string roleName;
	int score;

	void Start()
	{
		Main.Instance.Init();

		GameData gameData = GameData.Instance;
		roleName = gameData.roleName;
		viewer.SetRole(roleName);
		playButton.onClick += OnPlayButton;
		shopButton.onClick += OnShopButton;
		commentButton.onClick += OnCommentButton;
		
		sceneData = SceneData.Instance;
		GameData.RoleData roleData = gameData.GetRoleData(roleName);
		// FloorToInt rounds down: a score of 1234 with multiplier 1.5 gives 1851.
		score = Mathf.FloorToInt(sceneData.score * GameConfig.GetCoinMul(roleData.level));
		
		bool isNewBest = false;

		// The comparison is strict, so equalling the best score is not a new best.
		if(score > gameData.highestScore)
		{
			isNewBest = true;
			gameData.highestScore = score;
		}

		resultArea.Init(isNewBest, score, sceneData.coins);
		
		Role r = viewer.GetRole();
		r.ani.Play("result_idle");

		gameData.coins += sceneData.coins;
		gameData.whistles += sceneData.whistles;
		
		Umeng.GA.Bonus(sceneData.coins, Umeng.GA.BonusSource.玩家赠送);
		Umeng.GA.Bonus("whistles", sceneData.whistles, 0, Umeng.GA.BonusSource.玩家赠送);
		
		StartRankRequest(roleName, score);
	}

	void StartRankRequest(string roleName, int score)
	{
		new Request().Do(this, roleName, score);
	}

	/// <summary>
	/// Keeps a reference to the screen in its own object so the network callback can check that the
	/// screen still exists before touching it.
	/// </summary>
	class Request
	{
		ResultUI resultUI;

		public void Do(ResultUI resultUI, string roleName, int score)
		{
			this.resultUI = resultUI;
			
			NetData.Instance.RequestRank(roleName, score, OnRankRequested);
		}

		void OnRankRequested(int rank, string id, NetData.Response response)
		{
			// Unity's bool conversion is false once the screen object is destroyed, for example
			// after leaving before the reply arrives.
			if(resultUI)
			{
				if(response.success)
				{
					resultUI.SetRank(id, rank);
				}
				else
				{
					Debug.LogError(response.errorMessage);
				}
			}
		}
	}

	void SetRank(string id, int rank)
	{
		scoreID = id;
		rankBar.gameObject.SetActive(true);
		rankBar.Init(roleName, rank, score);

		// Commenting only becomes possible here, once scoreID is known.
		commentButton.gameObject.SetActive(true);
	}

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

	void OnPlayButton(object sender, object args)
	{
		StartCoroutine(AudioFadeOut(() => {
			Main.Instance.GotoMainScene();
		}));
	}

	void OnShopButton(object sender, object args)
	{
		StartCoroutine(AudioFadeOut(() => {
			Main.Instance.GotoShopUI();
		}));
	}

	void OnCommentButton(object sender, object args)
	{
		StartCoroutine(WaitForComment());
	}

	IEnumerator WaitForComment()
	{
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(string.Empty);
		string text = string.Empty;

		while(!keyboard.done)
		{
			// The text is read each frame while the keyboard is open, so the last value before it
			// closes is kept.
			text = keyboard.text;
			yield return null;
		}
		
		// Cancelled or empty input sends nothing.
		if(!keyboard.wasCanceled && !string.IsNullOrEmpty(text))
		{
			StartCommentRequest(text);
		}
	}
	
	void StartCommentRequest(string comment)
	{
		waiting.SetActive(true);
		comment = Main.CrabFilter.Filter(comment);
		NetData.Instance.SendComment(scoreID, comment, OnCommentComplete);
	}
	
	void OnCommentComplete(NetData.Response response)
	{
		waiting.SetActive(false);
		
		if(response.success)
		{
			commentButton.gameObject.SetActive(false);
			StartCoroutine(AudioFadeOut(() => {
				Main.Instance.GotoRankListUI();
			}));
		}
		else
		{
			Debug.Log(response.errorMessage);
		}
	}
}
