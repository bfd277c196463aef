/*
 * In-game HUD. Init supplies the SceneData that Update copies each frame into the score, coin and
 * water displays. The pause button, Escape or an application pause freeze time and open the pause
 * panel, unless the restart prompt is up. Resuming runs a countdown before time restarts. The
 * restart panel's choices and a confirmed Home are passed on as onRestart, onContinue and onHome
 * events.
 */
using UnityEngine;
using System;
using System.Collections;

public class SceneUI : MonoBehaviour
{
	public event EventHandler onContinue;
	public event EventHandler onRestart;
	public event EventHandler onHome;

	public Transform anchor;
	public UIIntLabel scoreLabel;
	public UIIntLabel coinCountLabel;
	public UISprite coinLabelBG;
	public UIRestartPanel restartPanel;
	public UIButton pauseButton;
	public UIPausePanel pausePanel;
	public UIResumeCountdown countdown;
	public UIFloatLabel coinMulLabel;
	public UIWaterBar waterBar;
	public WaterWarning waterWarning;
	
	public ConfirmDialog confirmDialogPrefab;

	SceneData sceneData;
	bool isAskRestart;
	ConfirmDialog confirmDialog;

	public bool isVisable
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
	
	public void AskRestart(int rest, int required)
	{
		// Once set, Escape and application pauses no longer open the pause panel.
		isAskRestart = true;
		restartPanel.Init(rest, required);
		restartPanel.Show(true);

		waterWarning.Stop();
	}

	void Start()
	{
		restartPanel.onRestart += OnRestart;
		restartPanel.onContinue += OnContinue;
		
		pauseButton.onClick += OnPause;
		pausePanel.onResume += OnResume;
		pausePanel.onHome += OnHome;
	}

	public void Init(SceneData sceneData)
	{
		this.sceneData = sceneData;

		GameData.RoleData roleData = GameData.Instance.GetRoleData(GameData.Instance.roleName);
		coinMulLabel.number = GameConfig.GetCoinMul(roleData.level);

		waterWarning.SetSceneData(sceneData);
	}
	
	public void StartResumeCountdown(System.Action action)
	{
		StartCoroutine(DoResumeCountdown(action));
	}

	void OnContinue(object sender, object args)
	{
		RaiseEvent(onContinue);
	}

	void OnRestart(object sender, object args)
	{
		RaiseEvent(onRestart);
	}
	
	void OnHome(object sender, object args)
	{
		ShowConfirm();
	}
	
	void OnPause(object sender, object args)
	{
		DoPause();
	}

	void DoPause()
	{
		pausePanel.isVisable = true;
		// Time stays frozen until OnResume's countdown ends or Home is confirmed.
		Time.timeScale = 0.0f;
	}

	void OnResume(object sender, object args)
	{
		pausePanel.isVisable = false;

		StartCoroutine(DoResumeCountdown(() => {
			Time.timeScale = 1.0f;
		}));
	}

	IEnumerator DoResumeCountdown(System.Action action)
	{
		countdown.isVisable = true;
		countdown.Play();

		while(countdown.isPlaying)
		{
			yield return null;
		}

		countdown.isVisable = false;

		if(action != null)
		{
			action();
		}
	}

	void SetCoinCount(int value)
	{
		// Read before the number is set, since setting the number updates vaildBits.
		int oldVaildBits = coinCountLabel.vaildBits;
		coinCountLabel.number = value;

		if(oldVaildBits != coinCountLabel.vaildBits)
		{
			Vector2 size = coinLabelBG.size;
			// If vaildBits goes from 3 to 4, the background widens by digitSize.x plus
			// digitInterval; a drop shrinks it the same way.
			size.x += (coinCountLabel.digitSize.x + coinCountLabel.digitInterval) * (coinCountLabel.vaildBits - oldVaildBits);
			coinLabelBG.size = size;
        }
    }
	
	void RaiseEvent(EventHandler cb)
	{
		if(cb != null)
		{
			cb(this, null);
		}
	}

	void Update()
	{
		if(sceneData != null)
		{
			scoreLabel.number = sceneData.score;

			// Updated only on change, because the background resize compares against the previous
			// vaildBits.
			if(coinCountLabel.number != sceneData.coins)
			{
				SetCoinCount(sceneData.coins);
			}
			
			waterBar.water = sceneData.water;
		}

		if(!isAskRestart && !pausePanel.isVisable && Input.GetKeyDown(KeyCode.Escape))
		{
			DoPause();
		}
	}
	
	void OnApplicationPause()
	{
		if(!isAskRestart && !pausePanel.isVisable)
		{
			DoPause();
		}
	}

	void ShowConfirm()
	{
		confirmDialog = Utility.Instantiate(confirmDialogPrefab, anchor);
		confirmDialog.Init(OnConfirm);
		confirmDialog.Show();
	}
	
	void OnConfirm(bool value)
	{
		// Time is restored only on Yes; No leaves the game frozen.
		if(value)
		{
			Time.timeScale = 1.0f;
			RaiseEvent(onHome);
		}
	}
}
