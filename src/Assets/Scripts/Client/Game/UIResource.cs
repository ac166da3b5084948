/*
 * Loads sprites from Resources subfolders by name. UIResourceImage assigns a "Misc" sprite from
 * its serialized enum on enable and clears it on disable. The static helpers build each path as a
 * folder prefix plus the id, and enum ids are converted by member name, so the names must match
 * the asset file names.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourceImage : MonoBehaviour
{
    [SerializeField]
    private Image m_image;

    [SerializeField]
    private UIResourceTextures.Texture m_texture;

    void OnEnable()
    {
        if (m_image != null)
        {
            m_image.sprite = UIResourceTextures.GetResourceSprite(m_texture);
        }
    }

    /// <summary>
    /// The sprite reference is dropped while disabled, and OnEnable loads it again.
    /// </summary>
    void OnDisable()
    {
        if (m_image != null)
        {
            m_image.sprite = null;
        }
    }
}

public static class UIResourceTextures
{
    // for the sticker images.
    public enum KongSprites 
    {
        stickerMonkeyWink,
        stickerOrangutanShock,
        stickerPandaCry,
        stickerPolarBearCool,
        stickerGorillaSkeptical,
        stickerGoatAngry,
        stickerCatLove,
        stickerCaterpillarLaugh,
        stickerBaboonKiss,
        stickerMooseConfused,
        stickerHamsterCelebrate,
        stickerSkunkEmbarrassed,
        stickerMonkeyCelebration,
        stickerMonkeyCurious,
        stickerMonkeyExcited,
        stickerMonkeyShock,
        stickerMonkeyRelieved,
        stickerMonkeyProud,
        stickerMonkeyPresenting,
        stickerMonkeyOops,
        stickerMonkeyHurt,
        stickerMonkeyFriendly,
        stickerMonkeyWave,
        stickerMonkeyHalloween,
        stickerMonkeyChristmas,
        stickerShareTheMeal,
    }

    /// <summary>
    /// The string and enum overloads resolve to the same path; for example, "stickerCatLove" and
    /// KongSprites.stickerCatLove both load "Stickers/stickerCatLove".
    /// </summary>
    public static Sprite GetKongSprite(string id)
    {
        return Resources.Load<Sprite>("Stickers/" + id);
    }

    public static Sprite GetKongSprite(KongSprites id)
    {
        return Resources.Load<Sprite>("Stickers/" + id);
    }
    
    /// <summary>
    /// Unity stores serialized enum fields by their integer value, so reordering or inserting
    /// members would change which sprite an existing UIResourceImage loads.
    /// </summary>
    public enum Texture
    {
        backgroundBottom,
        backgroundTop,
        redVelvet,
        darkVelvet,

        bundlePhotos,

        coins0_0,
        coins0_1,
        coins1_0,
        coins1_1,

        dailyTutorials0,
        dailyTutorials1,
        dailyTutorials2,
        dailyTutorials3,
        dailyTutorials4,
        googlePlayLoginHelp,
        padlock,
        photos,
        torlavanLogo,
        startingChallengeNode,
		eventBanner,

        customBundleUpsell,

        kongMeLogo,

        challengeFinishArt,

        coins1_2,

        coins2_0,
        coins2_1,

        coins3_0,
        coins3_1,
        coins3_2,

        japaneseSubtitle,
        magicOrbUpsell
    }

    /// <summary>
    /// Texture.padlock loads "Misc/padlock". When no sprite exists at the path, Resources.Load
    /// returns null, and UIResourceImage assigns that null as-is.
    /// </summary>
    public static Sprite GetResourceSprite(Texture id)
    {
        return Resources.Load<Sprite>("Misc/" + id);
    }

	internal static Sprite GetPatternSprite(string id)
	{
		return Resources.Load<Sprite>("Patterns/"+id);
	}

    internal static Sprite GetEventSprite(string id)
    {
        return Resources.Load<Sprite>("LiveEvents/Icons/"+id);
    }
}
