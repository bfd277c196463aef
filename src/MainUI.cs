/*
 * Main menu screen. Start initialises Main, wires each button and textures the character model
 * with the selected role. The start, shop and list buttons fade out the music through AudioFadeOut
 * before switching screens, while tutorial and about only activate their panels. Escape freezes
 * time and opens a quit confirmation, and isConfirm keeps a second dialog from opening until the
 * answer arrives.
 */
using UnityEngine;
using System;
using System.Collections;

public class MainUI : MonoBehaviour
{
	public Transform anchor;
	public BGMPlayer bgm;
	public UIButton startButton;
	public UIButton shopButton;
	public UIButton listButton;
	public UIButton tutorialButton;
	public UIButton aboutButton;
	public UIButton moreGameButton;
	
	public Renderer characterRen;
	public ConfirmDialog confirmDialogPrefab;

	public TutorialPanel tutorialPanel;
	public AboutPanel aboutPanel;

	bool isConfirm;
	bool isLeaving;
	ConfirmDialog confirmDialog;

	void Start()
	{
		Main.Instance.Init();

		startButton.onClick += OnStartButton;
		shopButton.onClick += OnShopButton;
		listButton.onClick += OnListButton;
		tutorialButton.onClick += OnTutorial;
		aboutButton.onClick += OnAbout;
		moreGameButton.onClick += OnMoreGame;

		characterRen.material.mainTexture = MainUIRolesFactory.Find(GameData.Instance.roleName);
		
		moreGameButton.gameObject.SetActive(false);
	}
	
	void OnStartButton(object sender, object args)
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

	void OnListButton(object sender, object args)
	{
		StartCoroutine(AudioFadeOut(() => {
			Main.Instance.GotoRankListUI();
		}));
	}
	
	void OnTutorial(object sender, object args)
	{
		tutorialPanel.gameObject.SetActive(true);
	}
	
	void OnAbout(object sender, object args)
	{
		aboutPanel.gameObject.SetActive(true);
	}

	void OnMoreGame(object sender, object args)
	{
	}

	IEnumerator AudioFadeOut(System.Action action)
	{
		// Only the first button starts a fade and its scene change.
		if(isLeaving)
		{
			yield break;
		}
		isLeaving = true;
		bgm.Stop();
		
		// Waits one frame at a time while the player reports a fade, so the screen changes only
		// after the fade ends.
		while(bgm.isFading)
		{
			yield return null;
		}

		action();
	}

	void Update()
	{
		if(!isConfirm)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ShowConfirm();
			}
		}
	}

	void ShowConfirm()
	{
		// Freezing timeScale stops time-based play behind the dialog; OnConfirm sets it back to 1.
		Time.timeScale = 0.0f;
		confirmDialog = Utility.Instantiate(confirmDialogPrefab, anchor);
		confirmDialog.Init(OnConfirm);
		confirmDialog.Show();
		isConfirm = true;
	}

	void OnConfirm(bool value)
	{
		Time.timeScale = 1.0f;

		if(value)
		{
			Application.Quit();
		}

		// Cleared so that a later Escape can open a new dialog.
		isConfirm = false;
	}
}
