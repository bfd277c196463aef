/*
 * A scale button that toggles a checked state on each click and swaps its sprite between the
 * checked and unchecked names, keeping the sprite in step with the serialized value at start and
 * in the editor.
 */
using UnityEngine;

public class UICheckBox : UIScaleButton
{
    [SerializeField]
    private bool isChecked_;
    public UISprite sprite;
    public string checkedSpriteName;
    public string uncheckedSpriteName;

    public bool isChecked
    {
        get { return isChecked_; }
        set
        {
            // The setter ignores unchanged values, so Start and OnValidate call SetChecked
            // directly to apply the serialized value to the sprite.
            if (isChecked_ != value)
            {
                SetChecked(value);
            }
        }
    }

    private void Start()
    {
        SetChecked(isChecked);
    }

    private void SetChecked(bool value)
    {
        isChecked_ = value;
        if (sprite == null)
        {
            return;
        }

        sprite.spriteName = value ? checkedSpriteName : uncheckedSpriteName;
        sprite.MakePixelPerfect();
    }

    protected override void OnClick()
    {
        // The state is toggled before base.OnClick, so whatever the base click triggers sees the
        // new value.
        isChecked = !isChecked;
        base.OnClick();
    }

    private void OnValidate()
    {
        SetChecked(isChecked);
    }
}
