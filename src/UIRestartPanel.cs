/*
 * Restart dialog offered after a run ends. Init shows the whistles the player has and the number
 * needed, and allows continuing only when there are enough. Relive spends the needed amount on the
 * label and raises onContinue; restart raises onRestart.
 */
using UnityEngine;

public class UIRestartPanel : MonoBehaviour
{
    public UIButton reliveButton;
    public UIButton restartButton;
    public UIIntLabel restWhistlesLabel;
    public UIIntLabel requiredWhistlesLabel;
    private bool canContinue;
    
    public event System.EventHandler onContinue;
    public event System.EventHandler onRestart;

    private void Start()
    {
        reliveButton.onClick += OnReliveButton;
        restartButton.onClick += OnRestartButton;
    }

    public void Init(int restWhistles, int requiredWhistles)
    {
        restWhistlesLabel.number = restWhistles;
        requiredWhistlesLabel.number = requiredWhistles;
        // For example, 5 whistles with 3 needed allows continuing, while 2 with 3 needed does not.
        canContinue = restWhistles >= requiredWhistles;
    }

    public void Show(bool value)
    {
        gameObject.SetActive(value);
    }

    private void OnReliveButton(object sender, object args)
    {
        if(canContinue)
        {
            // Only the displayed count is reduced, and canContinue keeps its value until Init is
            // called again.
            restWhistlesLabel.number -= requiredWhistlesLabel.number;
            RaiseEvent(onContinue);
        }
    }

    private void OnRestartButton(object sender, object args)
    {
        RaiseEvent(onRestart);
    }

    private void RaiseEvent(System.EventHandler cb)
    {
        if (cb != null)
        {
            cb(this, null);
        }
    }
}
