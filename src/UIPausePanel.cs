/*
 * Pause panel with back and quit buttons, which raise onResume and onHome. The Escape key also
 * raises onResume. The isVisable setter changes the object's active state only when the value
 * actually changes.
 */
using UnityEngine;

public class UIPausePanel : MonoBehaviour
{
    public UIButton backButton;
    public UIButton quitButton;
    private bool isVisable_;

    public event System.EventHandler onResume;
    public event System.EventHandler onHome;

    public bool isVisable
    {
        get { return isVisable_; }
        set
        {
            // Comparing with the stored flag avoids a SetActive call that would change nothing.
            if (isVisable_ != value)
            {
                isVisable_ = value;
                gameObject.SetActive(value);
            }
        }
    }

    // The flag starts from the object as the scene has it, so hiding a panel that starts shown works.
    private void Awake()
    {
        isVisable_ = gameObject.activeSelf;
    }

    private void Start()
    {
        quitButton.onClick += OnHomeButton;
        backButton.onClick += OnResumeButton;
    }

    private void OnHomeButton(object sender, object args)
    {
        RaiseEvent(onHome);
    }

    private void OnResumeButton(object sender, object args)
    {
        RaiseEvent(onResume);
    }

    private void RaiseEvent(System.EventHandler cb)
    {
        if (cb != null)
        {
            cb(this, null);
        }
    }

    private void Update()
    {
        // Update runs only while the panel is active, so Escape resumes only while the panel is
        // shown.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            RaiseEvent(onResume);
        }
    }
}
