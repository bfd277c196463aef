/*
 * Shows one buyable item as a sprite with a button. Init sets the sprite, stores the id and wires
 * the button; a click then raises onBuy with this entity as the sender, so listeners can read its
 * id.
 */
using UnityEngine;

public class UIBuyEntity : MonoBehaviour
{
    public UISprite sprite;
    public UIButton buyButton;

    private int id_;
    public int id { get { return id_; } private set { id_ = value; } }

    public event System.EventHandler onBuy;

    public void Init(int id, string spriteName)
    {
        sprite.spriteName = spriteName;
        this.id = id;
        buyButton.onClick += OnBuyClick;
    }

    private void OnBuyClick(object sender, object args)
    {
        if (onBuy != null)
        {
            onBuy(this, null);
        }
    }
}
