/*
 * The first Show builds one button per language and keeps them for later Shows. Every Show then
 * rechecks which button matches the current language. Choosing a button plays the click sound and
 * goes back to the options screen, whether or not the language changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Lists the languages the localisation data holds, one button each (the current one not pressable);
/// choosing one makes it current, which relocalises every text through StringTable, and goes back to the options.
/// </summary>
public class UILanguageSelect : UIScreen
{
    [SerializeField] private Transform m_languageList;
    [SerializeField] private Button m_languageButtonPrefab;

    /// <summary>
    /// Parallel to m_codes: index i in both lists belongs to the same language.
    /// </summary>
    private List<Button> m_buttons = new List<Button>();
    private List<string> m_codes = new List<string>();

    public override void Show()
    {
        base.Show();
        if (m_buttons.Count == 0)
        {
            List<string> languages = LocalizationManager.GetAllLanguages();
            List<string> codes = LocalizationManager.GetAllLanguagesCode();
            for (int i = 0; i < languages.Count; ++i)
            {
                Button button = Instantiate(m_languageButtonPrefab, m_languageList, false);
                button.GetComponentInChildren<Text>().text = languages[i];
                // Copied to a local so that each listener captures its own code, not the loop
                // index.
                string code = codes[i];
                button.onClick.AddListener(() => SelectLanguage(code));
                m_buttons.Add(button);
                m_codes.Add(code);
            }
        }
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            m_buttons[i].interactable = m_codes[i] != LocalizationManager.CurrentLanguageCode;
        }
    }

    public void SelectLanguage(string code)
    {
        // Picking the current language skips both the language change and the analytics post.
        if (code != LocalizationManager.CurrentLanguageCode)
        {
            LocalizationManager.SetLanguageAndCode(LocalizationManager.GetLanguageFromCode(code), code);
            TeltaVanAnalytics.PostChangedLanguage();
        }
        Sound.Play("uiButtonDown");
        OnBack();
    }

    public void OnBack()
    {
        Game.UI.SwitchScreen(this, Game.UI.Options);
    }
}
