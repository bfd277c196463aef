/*
 * Inspector data pairing a material with the page textures shown on it in turn.
 */
using UnityEngine;

public class UnlockPageData : MonoBehaviour
{
	public Material mat;
	public Texture2D[] pages;
}
