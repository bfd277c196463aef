/*
 * One row of the rank list: background, rank, role icon and name, score and comment. UIRankList
 * creates these, gives them its batch draw, moves them through position and rebinds them with Set
 * as they scroll, so a single row shows different entries over time.
 */
using UnityEngine;

public class UIRankEntry : MonoBehaviour {
    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UIIntLabel rankLabel;
    [SerializeField]
    private UISprite iconSprite;
    [SerializeField]
    private UISprite nameSprite;
    [SerializeField]
    private UIIntLabel scoreLabel;
    [SerializeField]
    private UITextLabel commentLabel;
    [SerializeField]
    private UITextLabel commentPrefixLabel;

    public bool isVisable
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Only the local y coordinate is read or written; x and z stay as they are.
    /// </summary>
    public float position
    {
        get { return transform.localPosition.y; }
        set { Vector3 pos = transform.localPosition; pos.y = value; transform.localPosition = pos; }
    }

    /// <summary>
    /// Every sprite and label is given the list's batch draw, so all rows are drawn through the
    /// same batch.
    /// </summary>
    public void Init(UIBatchDraw batchDraw)
    {
        bg.batchDraw = batchDraw;
        rankLabel.batchDraw = batchDraw;
        iconSprite.batchDraw = batchDraw;
        nameSprite.batchDraw = batchDraw;
        scoreLabel.batchDraw = batchDraw;
        commentLabel.batchDraw = batchDraw;
        commentPrefixLabel.batchDraw = batchDraw;
    }

    public void Set(UIRankList.Entry entry, bool highlight)
    {
        Set(entry.rank, entry.roleName, entry.score, entry.comment, highlight);
    }

    public void Set(UIRankList.Entry entry)
    {
        Set(entry, false);
    }

    public void Set(int rank, string roleName, int score, string comment, bool highlight)
    {
        // The highlight background marks the player's own rank; UIRankList passes true for the
        // entry at index lastRank - 1.
        bg.spriteName = highlight ? "HighlightRankBarBG" : "RankBarBG";
        rankLabel.number = rank;
        iconSprite.spriteName = "Icon_" + roleName;
        nameSprite.spriteName = "Name_" + roleName;
        nameSprite.MakePixelPerfect();
        scoreLabel.number = score;
        commentLabel.text = comment;
    }

    public void Set(int rank, string roleName, int score, string comment)
    {
        Set(rank, roleName, score, comment, false);
    }
}
