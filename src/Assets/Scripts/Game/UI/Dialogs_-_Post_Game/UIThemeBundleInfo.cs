/*
 * Each time the object is enabled, this builds the bundle description. It localises each bundled
 * theme's display name with a _LOWER suffix, formats the names into a localised template, and
 * shows the result in m_text.
 */
using UnityEngine;

public class UIThemeBundleInfo : MonoBehaviour
{
    public UnityEngine.UI.Text m_text;

    private void Start()
    {
    }

    public void OnEnable()
    {
        string[] bundledNames = new string[Game.Offers.GetThemeBundle().m_bundledThemes.Length];
        for (int i = 0; i < Game.Offers.GetThemeBundle().m_bundledThemes.Length; ++i)
        {
            // A null entry leaves its slot null, and string.Format renders that placeholder as
            // empty text.
            if (Game.Offers.GetThemeBundle().m_bundledThemes[i].NotNull())
            {
                string nameTag = Game.Offers.GetThemeBundle().m_bundledThemes[i].DisplayName + "_LOWER";
                bundledNames[i] = StringTable.Localise(nameTag);
            }
        }

        string bundleInfo = string.Format(StringTable.Localise("THEME/BUNDLE_DESC_2_IAPSCREEN"), bundledNames);

        m_text.text = bundleInfo;
    }

    private void Update()
    {

    }
}
