/*
 * Startup scene: initialises Main, prewarms the factories one after another, counts the launch,
 * then opens the shop on exactly the second launch and the main menu otherwise.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {
	IEnumerator Start() {
		Main.Instance.Init ();

		yield return StartCoroutine(RolePreviewFactory.Prewarm());
		yield return StartCoroutine(RoleFactory.Prewarm(0.01f));
		yield return StartCoroutine(SceneFactory.Prewarm(0.01f));
		yield return StartCoroutine(LevelGroupFactory.Prewarm(0.01f));

		GameData.Instance.gameCount++;
		if (GameData.Instance.gameCount == 2) {
			ShopUI.hintBuy = true;
			Application.LoadLevelAsync ("shop");
		} else {
			Application.LoadLevelAsync("main");
		}
	}
}
