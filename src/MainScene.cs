/*
 * Runs one play session: wires UI events, spawns the role, builds the scene, then hands the role
 * to the camera, action system, level controller and player, and watches for death. A relive
 * reloads this same scene with sceneData.isRelived set. Start then rebuilds the track around the
 * saved distance and moves the role to the entry of the level group that holds it. Leaving by
 * home, restart or relive calls Release first, to free the shared singletons before the scene
 * changes. Unlock counting happens only on fresh starts.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainScene : MonoBehaviour {
	public SceneUI sceneUI;
	public BGMPlayer bgm;

	public CameraSystem cameraSystem;
	public ActionSystem actionSystem;
	public SceneManager sceneManager;

	public Transform rolePosition;

	public WhiteInOut whiteInOut;

        public UnlockPanel unlockPanel;

	GameData gameData;
	SceneData sceneData;

	void Start () {
		Main.Instance.Init ();

		gameData = GameData.Instance;
		sceneData = SceneData.Instance;

		// Read before sceneData.Reset, so the value set by DoRelive is the one acted on.
		bool isRelived = sceneData.isRelived;

		sceneData.Reset ();

		sceneUI.onContinue += OnRelive;
		sceneUI.onRestart += OnRestart;
		sceneUI.onHome += OnHome;
		sceneUI.Init (sceneData);

		Role role = CreateRole ();

		if (isRelived) {
			SceneManager.Instance.InitAround (sceneData.distance);
			MoveRoleForRelive (role);
		} else {
			SceneManager.Instance.Init ();
		}

		cameraSystem.SetRole (role);
		actionSystem.SetRole (role);
		actionSystem.SkipFirstLand ();

		// Needs sceneData before any group of type 0 is requested.
		LevelController.Instance.Init (sceneData, role);

		Player.Instance.Init (sceneData, role, actionSystem, cameraSystem);

		if (isRelived) {
			StartCoroutine (DoReliveWhiteIn ());
		}

                if (!isRelived) {
                        Umeng.Analytics.Event ("play");

                        gameData.playCount ++;
                        gameData.totalPlayCount ++;
                        if (!gameData.unlocked) {
                                // needUnlock turns on once totalPlayCount reaches the limit and is
                                // not cleared here; after that the panel shows whenever playCount
                                // is at least 2.
                                if (!gameData.needUnlock && gameData.totalPlayCount >= GameConfig.UnlockPlayCountLimit) {
                                        gameData.needUnlock = true;
                                }
                                if (gameData.needUnlock && gameData.playCount >= 2) {
                                        ShowUnlockPanel ();
                                }
                        }
                }
	}

        void ShowUnlockPanel () {
                // Gameplay stays frozen until OnUnlockComplete sets timeScale back to 1.
                Time.timeScale = 0;
                unlockPanel.isVisable = true;
                unlockPanel.onComplete += OnUnlockComplete;
        }

        void OnUnlockComplete (object sender, object args) {
                Time.timeScale = 1;
                UnlockPanel.UnlockFromNormal ();
        }

	IEnumerator DoReliveWhiteIn () {
		// The scene stays frozen on a relive; time resumes only when the countdown callback sets
		// timeScale to 1.
		Time.timeScale = 0;
		whiteInOut.WhiteIn (true);
		sceneUI.isVisable = false;

		while (whiteInOut.isPlaying) {
			yield return null;
		}
		sceneUI.isVisable = true;
		sceneUI.StartResumeCountdown (()=>Time.timeScale=1);
	}

	Role CreateRole () {
		return RoleFactory.Create (gameData.roleName, rolePosition.position, rolePosition.rotation);
	}

	void Update () {
		// reliveAsked shows the prompt once per scene load; a relive reloads the scene and so gets
		// a fresh instance.
		if (!reliveAsked) {
			if (Player.Instance.isDead) {
				reliveAsked = true;
				bgm.Stop ();
				sceneUI.AskRestart (gameData.whistles, CalcWhistleCount (sceneData.reliveCount));
			}
		}
	}

	/// <summary>
	/// The cost doubles with each relive: reliveCount 0 costs 1, 1 costs 2, 2 costs 4 whistles.
	/// </summary>
	int CalcWhistleCount (int reliveCount) {
		int ret = 1;
		for (int i=0; i<reliveCount; i++) {
			ret *= 2;
		}
		return ret;
	}

	void Release () {
		enabled = false;
		LevelController.Instance.Release ();
		Player.Instance.Release ();
		SceneManager.Instance.Release ();
	}

	IEnumerator AudioFadeOut (Action action) {
		bgm.Stop ();
		// Waits for the music fade to finish before leaving the scene.
		while (bgm.isFading) {
			yield return null;
		}
		action ();
	}

	void OnHome (object sender, object args) {
		StartCoroutine (AudioFadeOut (GotoMainUI));
	}

	void GotoMainUI () {
		Release ();
		Main.Instance.GotoMainUI ();
	}

	void OnRestart (object sender, object args) {
		StartCoroutine (AudioFadeOut (GotoResultUI));
	}

	void GotoResultUI () {
		Release ();
		Main.Instance.GotoResultUI ();
	}

	void OnRelive (object sender, object args) {
		sceneUI.isVisable = false;
		bgm.Stop ();
		// The cost is charged only after the white-out ends, in DoRelive.
		whiteInOut.WhiteOut (false, DoRelive);
	}

	bool reliveAsked;

	void DoRelive () {
		// Same price that AskRestart offered in Update.
		int cost = CalcWhistleCount (sceneData.reliveCount);
		Umeng.GA.Use ("whistles", cost, 0);

		gameData.whistles -= cost;

		sceneData.isRelived = true;
		Release ();
		Main.Instance.GotoMainScene ();
	}

	void MoveRoleForRelive (Role role) {
		float d = sceneData.distance;
		LevelGroupRecord record = LevelController.Instance.GetActiveRecord (d);
		if (record != null) {
			// Example: distance 340 inside a record spanning 300 to 400 puts the role at z 300, so
			// the group is replayed from its entry.
			d = record.enterDistance;
		}
		Vector3 v = role.transform.position;
		v.z = d;
		role.transform.position = v;
		sceneData.distance = d;
	}
}
