/*
 * Paged tutorial. Each time the panel is enabled it restarts at the first page, and the next
 * button advances one page. On the last page, the next button is swapped for the close button.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
	public UITexture page;
	public UIButton nextPageButton;
	public UIButton iknownButton;

	public Texture[] pages;

	private int pageIdx;

	void Awake()
	{
		nextPageButton.onClick += OnNextPage;
		iknownButton.onClick += OnIKnown;
	}

	void OnEnable()
	{
		// Starts at -1 because ShowNextPage increments first, so page 0 shows; pages must hold at
		// least one texture.
		pageIdx = -1;
		ShowNextPage();
	}

	void OnNextPage(object sender, object args)
	{
		ShowNextPage();
	}

	void ShowNextPage()
	{
		++pageIdx;
		page.material.mainTexture = pages[pageIdx];
		
		bool isLast = pageIdx == pages.Length - 1;
		nextPageButton.gameObject.SetActive(!isLast);
		iknownButton.gameObject.SetActive(isLast);
	}

	void OnIKnown(object sender, object args)
	{
		gameObject.SetActive(false);
	}
}
