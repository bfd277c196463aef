/*
 * Plain component holding a game's name, icon, logo, about-page assets and unlock page data.
 */
using UnityEngine;

public class GameInfoData : MonoBehaviour
{
    public string gameName;
    public Texture2D icon;
    public Material gameLogoMat;
    public Texture2D gameLogo;
    public Material aboutPageMat;
    public Texture2D aboutPage;
    public UnlockPageData unlockPageData;
}
