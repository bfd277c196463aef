/*
 * Runs the shop screen, where the player browses roles, buys them with coins or through IAPStore,
 * picks the role to play and upgrades owned roles. Start wires the button handlers, reads the
 * current role from GameData and shows it through SetFocus. After that, focus events from the role
 * select area call SetFocus again. SetFocus fills the level bar, picks one of four button modes
 * and stores the price that the buy handlers charge. The fields selected, focus and price hold the
 * state shared by the handlers. The home button fades the music out before the scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopUI : MonoBehaviour
{
    /// <summary>
    /// Being static, it can be set before this object exists; Start reads it once and clears it, so
    /// the buy panel opens only on that one arrival.
    /// </summary>
    public static bool hintBuy = false;
    public BGMPlayer bgm;

    public UIButton selectButton;
    public UIButton coinBuyButton;
    public UIButton moneyBuyButton;
    public GameObject moneyBuyObjects;
    public GameObject selectedButton;
    public UISprite nameSprite;
    public UIIntLabel priceLabel;
    public UIFloatLabel moneyPriceLabel;
    public UIFloatLabel propertyLabel;
    public UILevelBar levelBar;
    public UIButton upgradeButton;
    public UIIntLabel upgradePriceLabel;
    public UIButton homeButton;
    public UIButton buyPanelButton;
    public RoleViewer viewer;
    public UIRoleSelectArea roleSelectArea;
    public BuyPanel buyPanel;
    public GameObject mask;
    public PayFailedHint failedHint;

    private GameData gameData;
    /// <summary>
    /// The role the player plays with, kept equal to gameData.roleName; focus is the role on
    /// display and can differ from it.
    /// </summary>
    private string selected;
    private string focus;
    /// <summary>
    /// Set by SetFocus only for roles not yet bought, and charged by OnCoinBuyButton. Money prices
    /// are shown divided by 100, so 600 shows as 6.
    /// </summary>
    private int price;

    private void SetRoleName(string name)
    {
        nameSprite.spriteName = "Name_" + name;
        nameSprite.MakePixelPerfect();
    }

    private void Start()
    {
        Main.Instance.Init();
        gameData = GameData.Instance;
        homeButton.onClick += OnHomeButton;
        buyPanelButton.onClick += OnBuyPanelButton;
        selectButton.onClick += OnSelectButton;
        coinBuyButton.onClick += OnCoinBuyButton;
        moneyBuyButton.onClick += OnMoneyBuyButton;
        upgradeButton.onClick += OnUpgradeButton;

        // The select area starts with both selected and focus on the current role, so the
        // highlighted role and the displayed role agree.
        selected = gameData.roleName;
        roleSelectArea.Init();
        roleSelectArea.onFocus += OnFocus;
        roleSelectArea.selected = selected;
        roleSelectArea.focus = selected;

        // Called directly because focus is still null here, and OnFocus would only skip a name
        // that equals focus.
        SetFocus(selected);

        if (hintBuy)
        {
            hintBuy = false;
            ShowBuyPanel();
        }
    }
    
    /// <summary>
    /// Set once and never cleared in this class, so any later home tap ends the coroutine at once.
    /// </summary>
    bool isLeaving;

    IEnumerator AudioFadeOut(System.Action action)
    {
        // A second tap while the music fades starts no second scene change.
        if(isLeaving)
        {
            yield break;
        }
        isLeaving = true;
        bgm.Stop();
        // Waits frame by frame until the player reports the fade is over, then runs the action.
        while(bgm.isFading)
        {
            yield return null;
        }
        action();
    }

    private void OnHomeButton(object sender, object args)
    {
        StartCoroutine(AudioFadeOut(() =>
                                    {
                                        Main.Instance.GotoMainUI();
                                    }));
    }

    private void OnBuyPanelButton(object sender, object args)
    {
        ShowBuyPanel();
    }

    private void ShowBuyPanel()
    {
        buyPanel.isVisable = true;
        mask.SetActive(true);

        // Subscribed on each opening and removed again in OnBuyPanelBack, so the mask is hidden
        // once for each back.
        buyPanel.onBack += OnBuyPanelBack;
    }

    private void OnBuyPanelBack(object sender, object args)
    {
        buyPanel.onBack -= OnBuyPanelBack;
        mask.SetActive(false);
    }

    private void OnFocus(object sender, UIRoleSelectArea.FocusArgs args)
    {
        // Repeated focus events for the shown role are ignored, so the viewer and its idle
        // animation timer are not reset.
        if (focus == args.name)
        {
            return;
        }

        SetFocus(args.name);
    }

    private void SetFocus(string name)
    {
        focus = name;
        SetRoleName(focus);

        GameConfig.RoleData roleData = GameConfig.GetRoleData(name);
        bool isPurchased = gameData.IsRolePurchased(name);
        // Owned roles show their saved level, and roles not yet owned show the starting level from
        // the config.
        int level = isPurchased ? gameData.GetRoleData(name).level : roleData.level;
        UpdateLevel(isPurchased, roleData, level);

        // Checked first, so the current role gets Selected mode before the purchase check is
        // reached.
        if (name == selected)
        {
            ActiveButton(ButtonMode.Selected);
        }
        else if (isPurchased)
        {
            ActiveButton(ButtonMode.Select);
        }
        else if (roleData.useMoney)
        {
            ActiveButton(ButtonMode.MoneyBuy);
            price = roleData.price;
            // For example, a price of 600 shows as 6.
            moneyPriceLabel.number = price / 100f;
        }
        else
        {
            ActiveButton(ButtonMode.CoinBuy);
            price = roleData.price;
            priceLabel.number = price;
        }

        UpdateRoleViewer();
    }

    enum ButtonMode
    {
        Selected, Select, CoinBuy, MoneyBuy
    };

    /// <summary>
    /// Each mode shows one control and hides the other three; the money buy control is a group
    /// object rather than a single button.
    /// </summary>
    private void ActiveButton(ButtonMode mode)
    {
        switch (mode)
        {
            case ButtonMode.Selected:
                selectedButton.SetActive(true);
                selectButton.gameObject.SetActive(false);
                coinBuyButton.gameObject.SetActive(false);
                moneyBuyObjects.SetActive(false);
                break;
            case ButtonMode.Select:
                selectButton.gameObject.SetActive(true);
                selectedButton.SetActive(false);
                coinBuyButton.gameObject.SetActive(false);
                moneyBuyObjects.SetActive(false);
                break;
            case ButtonMode.CoinBuy:
                coinBuyButton.gameObject.SetActive(true);
                moneyBuyObjects.SetActive(false);
                selectedButton.SetActive(false);
                selectButton.gameObject.SetActive(false);
                break;
            case ButtonMode.MoneyBuy:
                moneyBuyObjects.SetActive(true);
                coinBuyButton.gameObject.SetActive(false);
                selectedButton.SetActive(false);
                selectButton.gameObject.SetActive(false);
                break;
        }
    }

    private void UpdateRoleViewer()
    {
        viewer.SetRole(focus);
        Role role = viewer.GetRole();
        role.ani.Play("shop_idle");

        // Unity's StopCoroutine with a string stops only coroutines started with the same string,
        // so both calls use the name form. This restarts the 10-second timer for the new role.
        StopCoroutine("StartPlayActiveAnimation");
        StartCoroutine("StartPlayActiveAnimation");
    }

    private void UpdateLevel(bool isPurchased, GameConfig.RoleData d, int level)
    {
        levelBar.level = level;
        
        // Upgrading is offered only for owned roles below level 10, so level 10 is the highest
        // that can be reached.
        if (isPurchased && level < 10)
        {
            upgradeButton.gameObject.SetActive(true);
            // The upgrade price depends on the level the role has now.
            upgradePriceLabel.number = d.GetUpgradePrice(level);
        }
        else
        {
            upgradeButton.gameObject.SetActive(false);
        }

        propertyLabel.number = GameConfig.GetCoinMul(level);
    }

    IEnumerator StartPlayActiveAnimation()
    {
        // The role is captured once; UpdateRoleViewer restarts this coroutine whenever the shown
        // role changes.
        Role role = viewer.GetRole();
        while (true)
        {
            // Every 10 seconds the active animation plays, and idle is queued to follow it.
            yield return new WaitForSeconds(10.0f);
            role.ani.CrossFade("shop_active", 0.2f);
            role.ani.CrossFadeQueued("shop_idle", 0.2f);
        }
    }

    private void OnSelectButton(object sender, object args)
    {
        // Choosing a role stores it in gameData.roleName and moves the Selected mark in the select
        // area.
        selected = focus;
        gameData.roleName = selected;
        roleSelectArea.selected = selected;
        ActiveButton(ButtonMode.Selected);
        Role role = viewer.GetRole();
        role.ani.Play("selected");
        role.ani.CrossFadeQueued("shop_idle", 0.2f);

        StopCoroutine("StartPlayActiveAnimation");
        StartCoroutine("StartPlayActiveAnimation");
    }

    private void OnCoinBuyButton(object sender, object args)
    {
        // Charges the price stored by SetFocus; with too few coins nothing happens and no message
        // is shown.
        if (gameData.coins >= price)
        {
            gameData.coins -= price;
            gameData.AddPurchasedRole(focus);
            ActiveButton(ButtonMode.Select);

            GameConfig.RoleData roleData = GameConfig.GetRoleData(focus);
            // The level is read back from the saved role data that AddPurchasedRole has just
            // created.
            UpdateLevel(true, roleData, gameData.GetRoleData(focus).level);

            Umeng.GA.Buy("role_" + focus, 1, roleData.price);  
        }
    }

    private void OnMoneyBuyButton(object sender, object args)
    {
        // The result comes back later in OnBuyComplete, with "role_" followed by the role name as
        // the item id.
        IAPStore.BuyItem("role_" + focus, OnBuyComplete);
    }

    private void OnBuyComplete(string itemID, IAPStore.Result result)
    {
        if (result.success)
        {
            // Substring(5) removes the five characters of "role_", so "role_X" gives "X". The name
            // comes from the item id rather than from focus, because focus may have changed while
            // the purchase ran.
            string buyRoleName = itemID.Substring(5);
            gameData.AddPurchasedRole(buyRoleName);

            if (buyRoleName == "Persie")
            {
                UnlockPanel.UnlockFromShop();
            }

            GameConfig.RoleData roleData = GameConfig.GetRoleData(buyRoleName);
            // The role's price is divided by 100 before it is reported, the same scale the money
            // label uses.
            Umeng.GA.Pay(roleData.price / 100.0f, Umeng.GA.PaySource.移动, itemID, 1, 0);

            // The buttons are refreshed only if the role just bought is still the one on display.
            if (buyRoleName == focus)
            {
                ActiveButton(ButtonMode.Select);
                UpdateLevel(true, GameConfig.GetRoleData(buyRoleName), gameData.GetRoleData(buyRoleName).level);
            }
        }
        else
        {
            // A cancelled purchase shows nothing; every other failure shows the failure hint.
            if (result.errorMsg != "Cancelled")
            {
                failedHint.Show(2);
            }
        }
    }

    private void OnUpgradeButton(object sender, object args)
    {
        GameConfig.RoleData roleData = GameConfig.GetRoleData(focus);
        GameData.RoleData gameRoleData = gameData.GetRoleData(focus);
        // The price is worked out from the current level, before the level goes up.
        int upgradePrice = roleData.GetUpgradePrice(gameRoleData.level);

        if (gameData.coins >= upgradePrice)
        {
            gameData.coins -= upgradePrice;
            // The level is raised in place on the GameData role object; at level 10 UpdateLevel
            // then hides the upgrade button.
            ++gameRoleData.level;
            UpdateLevel(true, roleData, gameRoleData.level);
        }
    }
}
