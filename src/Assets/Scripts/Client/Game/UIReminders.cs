using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class UIReminders : UIScreen
{
    [SerializeField]
    private Slider m_luckySling;

    [SerializeField]
    private Slider m_newPrizes;

    [SerializeField]
    private Slider m_dailyStar;

    [SerializeField]
    private Slider m_events;

    /// <summary>
    /// Setting slider values fires their change callbacks, and this flag keeps OnEnable from being
    /// treated as user input.
    /// </summary>
    private bool m_enabling;

    void OnEnable()
    {
        m_enabling = true;

        bool isNotificationsYes = (Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED);

        // All four sliders mirror the single saved notification state.
        m_luckySling.value = (isNotificationsYes == false) ? 0f : 1f;
        m_newPrizes.value = (isNotificationsYes == false) ? 0f : 1f;
        m_dailyStar.value = (isNotificationsYes == false) ? 0f : 1f;
        m_events.value = (isNotificationsYes == false) ? 0f : 1f;

        m_enabling = false;
    }

    public void OnChangeNotifications()
    {
        if(m_enabling == false)
        {
            // Only m_luckySling decides the new state, and the other sliders are not read.
            bool showNotifications = (m_luckySling.value > 0f);

            GameSave.NotificationState oldNotificationState = Game.Save.GetNotificationState();
            
            // should we enable notifications ?
            if (showNotifications && (oldNotificationState != GameSave.NotificationState.ACCEPTED))
            {
                // check to see if we already have user permission or not.
                if (Game.PushManager.NotificationPermissionsGranted() == false)
                {
                    // if permissions havent been granted and never requested then request the permissions now and update config
                    if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_NEVER_REQUESTED)
                    {
                        Game.PushManager.RegisterPushWithOS();
                        Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
                    }
                    // if we have requested but the user declined then update the config
                    else if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_REQUESTED)
                    {
                        // Marked accepted without asking the OS again, since it was already asked
                        // once.
                        Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
                    }
                }
                else
                {
                    // if user already had push permission then make sure we init our push systems
                    Game.PushManager.RegisterPushWithOS();
                }

                Sound.Play("uiButtonDown");
            }
            // Should we Disable notifications ?
            else if (showNotifications == false && oldNotificationState == GameSave.NotificationState.ACCEPTED)
            {
                // DECLINED_REQUESTED stops a later re-enable from prompting the OS again.
                Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_REQUESTED);
                Sound.Play("uiButtonDown");
            }
        }
    }

    public void OnBack()
    {
        Game.UI.SwitchScreen(this, Game.UI.Options);
    }
}
