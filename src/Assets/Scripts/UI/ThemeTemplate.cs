/*
 * A MonoBehaviour holding one theme's inspector-set data: music, ambient sound timing, persistent
 * and sporadic particle effects, display strings, UI colours and sprites, and a prize character
 * and hat. Larger art is not held directly. LoadAssets pulls it from Resources under m_path into a
 * nested LoadedResources object, and UnloadAssets drops those references and asks Resources to
 * free unused assets. GetImage reads BACKGROUND, LOGO and both photos from that object, so those
 * cases need LoadAssets to have run first. Colour and image lookups map enum values to fields and
 * fall back to a default field for UNCHANGED or unmapped values.
 */
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

public class ThemeTemplate : MonoBehaviour
{
	const string THEME_PARTY = "themeParty";
	/// <summary>
	/// The value 1 is the mask 1 &lt;&lt; 0, so it tests or sets the bit named in the trailing
	/// note.
	/// </summary>
	public const int THEME_UNLOCK_BIT = 1; // bit 0 is 'unlocked'

	//THEME DETAIL
	[SerializeField] bool IsThemeBundle;
	[SerializeField] CharacterTemplate m_prizeCharacter;
	[SerializeField] HatDefines.HatId m_themeHat;

	//AUDIO
	[Comment("Music")]
	[SerializeField] MusicManagerSong m_music;
	[SerializeField] MusicManagerSong m_musicAmbient;
	[SerializeField] string m_ambientSound;
	[SerializeField] RandomRange m_ambientSoundInterval;

	//VISUAL
	[Comment("Effects")]
	[SerializeField] ParticleSystem m_persistentParticles;
	[SerializeField] float m_persistentParticlesPosY;
	public enum PersistentParticleType {SNOW}
	[SerializeField] PersistentParticleType m_persistentParticlesType;

	[SerializeField] string[] m_sporadicParticles;
	[SerializeField] string[] m_sporadicParticleSounds;
	public float m_sporadicMinTime = 5f;
	public float m_sporadicMaxTime = 30f;
	[SerializeField] CharacterDisposition m_dispositionOverride;
	public enum SporadicParticleType {OCCATIONAL_SIDE, OCCATIONAL_ANYWHERE}
	[SerializeField] SporadicParticleType m_sporadicParticlesType;


	[SerializeField] string m_displayName ="THEME/";
	[SerializeField] string m_displayDescription = "THEME/";
	[SerializeField] string m_path = "Themes/Default/";


	//UI COLORS
	[Comment("UI")]
	[SerializeField] Color m_primaryDark;
	[SerializeField] Color m_primaryLight;
	[SerializeField] Color m_toggledOn;
	[SerializeField] Color m_distanceMarker;
	[SerializeField] Color m_distanceMarkerText;
	[SerializeField] Color m_highlight;
	[SerializeField] Color m_marketingText;
	[SerializeField] Color m_marketingBacking;
	[SerializeField] Color m_themeName;
	[SerializeField] Color m_creditsLogo;
	[SerializeField] Color m_modeChangeForeground;
	[SerializeField] Color m_modeChangeBackground;

	//UI IMAGES
	[SerializeField] Sprite m_primaryPanel;
	[SerializeField] Sprite m_secondaryPanel;
	[SerializeField] Sprite m_primaryBacking;

	[SerializeField] Color m_positiveSticker;
	[SerializeField] Color m_negativeSticker;
	[SerializeField] Color m_navigationSticker;
	[SerializeField] Color m_optionsSticker;
	[SerializeField] Color m_charactersSticker;
	[SerializeField] Color m_prizesSticker;
	[SerializeField] Color m_shareSticker;
	[SerializeField] Color m_subtleSticker;
	[SerializeField] Color m_strikingSticker;

	/// <summary>
	/// The identifier is the Unity object's name, so renaming the theme object changes its Id.
	/// </summary>
	public string Id { get { return name; } }
	public string DisplayName { get { return m_displayName; } }
	public string DisplayDescription { get { return m_displayDescription; } }
	public HatDefines.HatId ThemeHat { get { return m_themeHat; } }

	public string AmbientSound { get { return m_ambientSound; } } //Ambient sound to repeat at intervals
	public float GetAmbientSoundInterval() { return m_ambientSoundInterval.GetValue(); } //Randomly generate the delay until the next ambient sound to play

	//Persistent Particles
	public ParticleSystem PersistentParticles { get { return m_persistentParticles; } } //The particles that steady flow for the whole level
	/// <summary>
	/// This is the only property here with a setter, so the particle height can be changed at
	/// runtime on this instance.
	/// </summary>
	public float PersistentParticlesPosY {
		get { return m_persistentParticlesPosY; }
		set { m_persistentParticlesPosY = value; }
	} //The y position of the particles effect
	public PersistentParticleType PersistentParticlesType { get { return m_persistentParticlesType; } }

	//Sporadic Particles
	public bool HasSporadicParticles { get { return m_sporadicParticles.Length > 0; } }
	public CharacterDisposition DispositionOverride { get { return m_dispositionOverride; } }
	/// <summary>
	/// Picks one particle name at random and returns it, or returns null when none are configured.
	/// The sound is written through the ref argument only when the sounds array has an entry at the
	/// same index; otherwise the caller's value is left as it was. Example: with three particles
	/// and two sounds, index 2 returns the third particle and leaves the sound untouched.
	/// </summary>
	public string GetSporadicParticles(ref string sound) //Prefabs of Particles effects that appear occationally on the side of the level, then fade
	{
		if(HasSporadicParticles)
		{
			// The integer overload excludes its upper bound, so a length of 3 yields 0, 1 or 2.
			int SelectedPE = Random.Range(0, m_sporadicParticles.Length);
			//Only return a sound if the array is populated, and the selected particle is within the array's domain, else sound refence with stay as null and sfx will play
			if(m_sporadicParticleSounds.NotNull() && SelectedPE < m_sporadicParticleSounds.Length)
				sound = m_sporadicParticleSounds[SelectedPE];
			return m_sporadicParticles[SelectedPE];
		}
		return null;
	}
	public SporadicParticleType SporadicParticlesType { get { return m_sporadicParticlesType; } }


	//MARKETING SECTION:
	/*
		BACKGROUND(S)
		LOGO
		PHOTO0
		PHOTO1
	*/

	public enum ButtonColorType {
		UNCHANGED,
		POSITIVE,
		NEGATIVE,
		NAVIGATION,
		OPTIONS,
		CHARACTERS,
		PRIZES,
		SHARE,
		SUBTLE,
		STRIKING,
		EVENT,
	}
	public enum ColorType {
		UNCHANGED,
		PRIMARY_DARK,
		PRIMARY_LIGHT,
		TOGGLED_ON,
		DISTANCE_MARKER,
		HIGHLIGHT,
		MARKETING_TEXT,
		MARKETING_BACKING,
		THEME_NAME,
		CREDITS_LOGO,
		DISTANCE_MARKER_TEXT,
		CHALLENGE_BACKING,
		CHALLENGE_TEXT_LIGHT,
		CHALLENGE_HEADING_BACKING,
		MODE_CHANGE_FOREGROUND,
		MODE_CHANGE_BACKGROUND,
	};
	public enum ImageType {
		UNCHANGED,
		PRIMARY_PANEL,
		SECONDARY_PANEL,
		PANEL_PATTERN,
		PRIMARY_BACKING,


		//SPECIAL CASES
		BACKGROUND,
		LOGO,
		PHOTO0,
		PHOTO1,
	};

	/// <summary>
	/// Holds the theme's path-loaded art. Prefixes are appended straight onto the path, so the path
	/// must end with a slash: the default "Themes/Default/" gives "Themes/Default/background".
	/// </summary>
	public class LoadedResources
	{
		public Sprite[] m_backgrounds;
		public Sprite m_backgroundBaseSprite;
		public Texture2D m_backgroundBlur;
		public Sprite m_logo;
		public Sprite m_logoLuckySling;
		public Sprite m_photo0;
		public Sprite m_photo1;

		Sprite m_levelRotator;
		Sprite[] m_levelSliders;
		private const string PREFIX_BACKGROUND = "background";
		private const string PREFIX_BACKGROUND_BLUR = "backgroundBlur";
		private const string PREFIX_BACKGROUND_BASE = "backgroundBase";
		private const string PREFIX_LOGO = "logoTitle";
		private const string PREFIX_LOGO_LUCKYSLING = "logoLuckySling";
		private const string PREFIX_PHOTO0 = "photo0";
		private const string PREFIX_PHOTO1 = "photo1";

		private const string PREFIX_LEVEL_ROTATOR = "rotator";
		private const string PREFIX_LEVEL_SLIDER = "nodeSliderBacking";

		public void LoadAssets(string path)
		{
			string bgPath = path+PREFIX_BACKGROUND;
			// LoadAll returns every sprite found at that path. An empty result is logged, but
			// loading continues with an empty array.
			m_backgrounds = Resources.LoadAll<Sprite>( bgPath );
			if(m_backgrounds == null || m_backgrounds.Length == 0)
			{
				Debug.LogError("No background textures found for this theme at "+bgPath);
			}
			// Resources.Load returns null when nothing is found, so these fields can stay null
			// without any error.
			m_backgroundBaseSprite = Resources.Load<Sprite>( path+PREFIX_BACKGROUND_BASE );
			m_backgroundBlur = Resources.Load<Texture2D>( path+PREFIX_BACKGROUND_BLUR );
			m_logo = Resources.Load<Sprite>( path+PREFIX_LOGO );
			m_logoLuckySling = Resources.Load<Sprite>( path+PREFIX_LOGO_LUCKYSLING );
			m_photo0 = Resources.Load<Sprite>( path+PREFIX_PHOTO0 );
			m_photo1 = Resources.Load<Sprite>( path+PREFIX_PHOTO1 );

			m_levelRotator = Resources.Load<Sprite>( path+PREFIX_LEVEL_ROTATOR );
			m_levelSliders = Resources.LoadAll<Sprite>( path+PREFIX_LEVEL_SLIDER );
		}

		public void UnloadAssets()
		{
			// The references are cleared before UnloadUnusedAssets so that these assets count as
			// unused. An asset still referenced elsewhere stays loaded.
			m_backgrounds = null;
			m_backgroundBaseSprite = null;
			m_backgroundBlur = null;
			m_logo = null;
			m_logoLuckySling = null;
			m_photo0 = null;
			m_photo1 = null;
			m_levelRotator = null;
			m_levelSliders = null;

			Resources.UnloadUnusedAssets();
		}

		internal Sprite GetRandomBackgroundSprite()
		{
			// Needs LoadAssets to have found at least one background. Before loading, or after
			// UnloadAssets, the array is null.
			return m_backgrounds[Random.Range(0, m_backgrounds.Length)];
		}

		internal Sprite GetRotatorSprite()
		{
			return m_levelRotator;
		}

		internal Sprite[] GetSliderSprites()
		{
			return m_levelSliders;
		}
	}

	/// <summary>
	/// Looks up the pattern by the inventory's current theme Id, not by this instance's Id.
	/// </summary>
	Sprite PanelPattern()
	{
		return UIResourceTextures.GetPatternSprite( Game.Inventory.CurrentTheme.Id );
	}

	public void LoadAssets()
	{ 
		// m_resources is created where it is declared, so it is never null here.
		m_resources.LoadAssets( m_path );
	}

	public void UnloadAssets()
	{ 
		m_resources.UnloadAssets();
	}

	LoadedResources m_resources = new LoadedResources();

	internal LoadedResources GetLoadedResources() { return m_resources; }

	/// <summary>
	/// UNCHANGED and EVENT have no case of their own and fall to the default, so they return the
	/// positive sticker colour.
	/// </summary>
	internal Color GetButtonColor( ButtonColorType colorType )
	{ 
		switch( colorType )
		{
			case ButtonColorType.POSITIVE: return m_positiveSticker;
			case ButtonColorType.NEGATIVE: return m_negativeSticker;
			case ButtonColorType.NAVIGATION: return m_navigationSticker;
			case ButtonColorType.OPTIONS: return m_optionsSticker;
			case ButtonColorType.CHARACTERS: return m_charactersSticker;
			case ButtonColorType.PRIZES: return m_prizesSticker;
			case ButtonColorType.SHARE: return m_shareSticker;
			case ButtonColorType.SUBTLE: return m_subtleSticker;
			case ButtonColorType.STRIKING: return m_strikingSticker;
			default: return m_positiveSticker;
		}
	}

	internal Sprite GetImage( ImageType imageType )
	{ 
		switch( imageType )
		{
			case ImageType.PRIMARY_PANEL: return m_primaryPanel;
			case ImageType.SECONDARY_PANEL: return m_secondaryPanel;
			case ImageType.PRIMARY_BACKING: return m_primaryBacking;
			case ImageType.PANEL_PATTERN: return PanelPattern();

			case ImageType.BACKGROUND:
				// Returns the first loaded background every time, unlike
				// GetRandomBackgroundSprite.
				return m_resources.m_backgrounds[0];
			case ImageType.LOGO: return m_resources.m_logo;
			case ImageType.PHOTO0: return m_resources.m_photo0;
			case ImageType.PHOTO1: return m_resources.m_photo1;

			default: return m_primaryPanel;
		}
	}

	/// <summary>
	/// The three challenge colours come from the current level rather than from theme fields.
	/// UNCHANGED falls back to the primary dark colour.
	/// </summary>
	internal Color GetColor( ColorType colorType )
	{ 
		switch( colorType )
		{
			case ColorType.PRIMARY_DARK: return m_primaryDark;
			case ColorType.PRIMARY_LIGHT: return m_primaryLight;
			case ColorType.TOGGLED_ON: return m_toggledOn;
			case ColorType.DISTANCE_MARKER: return m_distanceMarker;
			case ColorType.DISTANCE_MARKER_TEXT: return m_distanceMarkerText;
			case ColorType.HIGHLIGHT: return m_highlight;
			case ColorType.MARKETING_TEXT: return m_marketingText;
			case ColorType.MARKETING_BACKING: return m_marketingBacking;
			case ColorType.THEME_NAME: return m_themeName;
			case ColorType.CREDITS_LOGO: return m_creditsLogo;
			case ColorType.CHALLENGE_BACKING: return Game.Level.ChallengeColors.GetBackingColor();
			case ColorType.CHALLENGE_TEXT_LIGHT:
				return Game.Level.ChallengeColors.GetLightTextColor();
			case ColorType.CHALLENGE_HEADING_BACKING:
				return Game.Level.ChallengeColors.GetChallengeHeadingBacking();
			case ColorType.MODE_CHANGE_BACKGROUND:
				return m_modeChangeBackground;
			case ColorType.MODE_CHANGE_FOREGROUND:
				return m_modeChangeForeground;
			default: return m_primaryDark;
		}
	}

	//	The song names needed for this theme are provided by these functions
	internal string GetMusicMain()
	{
		// Returns the song asset's name, or an empty string when no song is assigned.
		if(m_music != null)
		{
			return m_music.name;
		}

		return string.Empty;
	}

	internal string GetMusicAmbient()
	{
		if(m_musicAmbient != null)
		{
			return m_musicAmbient.name;
		}

		return string.Empty;
	}

	internal CharacterTemplate GetPrizeCharacter ()
	{
		return m_prizeCharacter;
	}

}
