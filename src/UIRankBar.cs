/*
 * Shows one player's rank, score, name sprite and avatar. Setting playerName picks the "Name_" and
 * "Icon_" sprites for that name, and Init sets all three values at once.
 */
using UnityEngine;

public class UIRankBar : MonoBehaviour
{
    public UISprite avatarSprite;
    public UIIntLabel rankLabel;
    public UIIntLabel scoreLabel;
    public UISprite nameSprite;
    private string playerName_;

    public string playerName
    {
        get { return playerName_; }
        set { 
            playerName_ = value;
            nameSprite.spriteName = "Name_" + value;
            nameSprite.MakePixelPerfect();
            // Only the name sprite is resized to its pixels; the avatar keeps the size it already
            // has.
            avatarSprite.spriteName = "Icon_" + value;
        }
    }

    public int rank
    {
        get { return rankLabel.number; }
        set { rankLabel.number = value; }
    }

    public int score
    {
        get { return scoreLabel.number; }
        set { scoreLabel.number = value; }
    }

    public void Init(string name, int rank, int score)
    {
        this.playerName = name;
        this.rank = rank;
        this.score = score;
    }
}
