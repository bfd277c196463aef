/*
 * Shows a level as a fill amount, looking the level up in levelValues; with no table the bar stays
 * empty.
 */
using UnityEngine;

public class UILevelBar : MonoBehaviour
{
    [SerializeField]
    private int level_;
    public UIFilledSprite valueSprite;
    public float[] levelValues;

    public int level {
        get { return level_; }
        set {
            level_ = value;
            if (valueSprite != null)
            {
                valueSprite.fillAmount = GetAmount(value);
            }
        }
    }

    private float GetAmount(int level)
    {
        if (levelValues == null || levelValues.Length == 0)
        {
            return 0;
        }
        // The level is used directly as the index, so levelValues needs one entry per level from 0
        // up. The shop reaches level 10, which needs 11 entries.
        return levelValues[level];
    }

}
