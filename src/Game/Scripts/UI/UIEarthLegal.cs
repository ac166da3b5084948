/*
 * Shows a panel that bounces down into view and slides back out. Show hides the level's start
 * node, tweens the holder to y -150, aims the camera at m_zoomCenter and enables the blocker.
 * Dismiss tweens the holder to y 500, then calls Hide, which re-shows the start node and removes
 * the blocker.
 */
using UnityEngine;

public class UIEarthLegal : UIScreen 
{
    #region Inspector
    [SerializeField]
    RectTransform m_holder;

    [SerializeField]
    GameObject m_blocker;

    [SerializeField]
    Transform m_zoomCenter;
    #endregion

    #region Code
    internal void Init()
    {
    }

    public override void Hide()
    {
        m_blocker.SetActive(false);

        Game.Level.GetStartNode().gameObject.SetActive(true);
        base.Hide();
    }

    void Awake()
    {
    }

    public override void Show()
    {
        Game.Level.GetStartNode().gameObject.SetActive(false);
    
        Init();
        // kick it off screen first
        if (!gameObject.activeSelf)
        {
            m_holder.anchoredPosition = new Vector2(0.0f, 500.0f);
        }

        base.Show();

        LeanTween.delayedCall(0.07f, Game.UI.PlayBounceSound);

        // Cancels a running Dismiss tween, whose completion would otherwise call Hide during the
        // new slide-in.
        LeanTween.cancel(m_holder.gameObject);
        LeanTween.moveY(m_holder, -150.0f, 0.5f).setEase(LeanTweenType.easeOutBounce);

        Game.Camera.SetTarget(m_zoomCenter, false);

        m_blocker.SetActive(true);
    }

    public void Dismiss()
    {
        // Hide runs only when the slide-out completes. The camera and title change at once.
        LeanTween.moveY(m_holder, 500.0f, 0.5f).setOnComplete(Hide).setEase(LeanTweenType.easeInQuart);
        LeanTween.delayedCall(0.05f, Game.UI.PlayWhooshOutSound);

        Game.Camera.SetTarget(Game.Level.CamTargetCharSelect, false);
        Game.UI.Title.gameObject.SetActive(true);
    }

    public void OnBackButton()
    {
        Dismiss();
    }

    void OnDisable()
    {
    }

    void Update()
    {
    }
    #endregion
}
