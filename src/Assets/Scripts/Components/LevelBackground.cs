/*
 * Keeps a ring of background panels stacked vertically around the camera and dresses them with the
 * current theme's sprites, blur texture, persistent particles and ambient sound. Init must run
 * first, because it sets the flag without which UpdateBackground does no panel recycling, and,
 * when themes apply, it subscribes OnThemeChanged so that a theme change reruns InitSession.
 * InitSession resets the ring indices and stacks every panel upward from m_startingOffset. After
 * that, each UpdateBackground call moves whichever end panel has left a window centred on the
 * camera over to the opposite end, and counts down the particle and ambient sound timers.
 * OnGrabNode spends the particle timer.
 */
using UnityEngine;

public class LevelBackground : MonoBehaviour
{
	[SerializeField]
	private GameObject m_bottom;

	[SerializeField]
	private Transform m_challengeColorMiddle;

	[SerializeField]
	private Transform m_challengeColorTop;

	[SerializeField]
	private GameObject m_basePassage;

	[SerializeField]
	private float m_startingOffset = -10f;

	[SerializeField]
	private LevelBackgroundPanel[] m_panels;

	[SerializeField]
	private SpriteRenderer m_backgroundBase;

	[SerializeField]
	private GameObject m_sidePassage;

	/// <summary>
	/// m_bottomPanel and m_topPanel index the ring in m_panels: going upward the panels run bottom,
	/// bottom+1, and so on cyclically up to top.
	/// </summary>
	private int m_topPanel;

	private int m_bottomPanel;

	/// <summary>
	/// The summed full height (HalfHeight * 2) of all panels, used as the height of the window that
	/// UpdateBackground keeps panel centres inside.
	/// </summary>
	private int m_backgroundsHeight;

	[SerializeField]
	private bool m_themesApply = true;

	private bool m_initialisedOk;

	private ParticleSystem m_persistentParticles;

	[SerializeField]
	private GameObject[] m_levelBackgrounds;

	private float m_sporadicParticlesTimer;

	private float m_sporadicSoundTimer;

	public GameObject Bottom => m_bottom;

	public Transform ChallengeColorMiddle => m_challengeColorMiddle;

	public Transform ChallengeColorTop => m_challengeColorTop;

	public void Init()
	{
		m_initialisedOk = true;
		if (m_themesApply)
		{
			Game.Inventory.OnThemeChangedAction += new System.Action<ThemeTemplate>(OnThemeChanged);
		}
	}

	private void OnThemeChanged(ThemeTemplate obj)
	{
		this.InitSession();
		ChangePersistentParticles(obj);
	}

	private void ChangePersistentParticles(ThemeTemplate obj)
	{
		if (!m_themesApply)
		{
			return;
		}
		// The running system is destroyed when the new theme has none, or one with a different
		// name, so a theme using the same particle prefab keeps the running instance.
		if (m_persistentParticles != null && (obj.PersistentParticles == null || m_persistentParticles.name != obj.PersistentParticles.name))
		{
			UnityEngine.Object.Destroy(m_persistentParticles.gameObject);
			m_persistentParticles = null;
		}
		if (obj.PersistentParticles != null && m_persistentParticles.IsNull())
		{
			Vector2 position = new Vector2(0f, obj.PersistentParticlesPosY);
			m_persistentParticles = UnityEngine.Object.Instantiate(obj.PersistentParticles, position, Quaternion.identity);
			if (m_persistentParticles.NotNull())
			{
				// The prefab's name is copied because Unity appends "(Clone)" to instances, and
				// the name comparison above would otherwise never match.
				m_persistentParticles.name = obj.PersistentParticles.name;
				m_persistentParticles.transform.SetParent(base.transform);
			}
		}
	}

	/// <summary>
	/// Fires at most one sporadic effect per call, and only once the timer has run out and the
	/// player is above height 30; the timer is then re-armed from the theme's min and max times.
	/// </summary>
	public void OnGrabNode()
	{
		ThemeTemplate currentTheme = Game.Inventory.CurrentTheme;
		if (currentTheme.HasSporadicParticles && Game.Player.NotNull())
		{
			float y = Game.Player.Position.y;
			if (m_sporadicParticlesTimer < 0f && y > 30f)
			{
				string resultString = null;
				m_sporadicParticlesTimer = UnityEngine.Random.Range(currentTheme.m_sporadicMinTime, currentTheme.m_sporadicMaxTime);
				if (currentTheme.SporadicParticlesType == ThemeTemplate.SporadicParticleType.OCCATIONAL_SIDE)
				{
					// Random.Range(0, 2) yields 0 or 1, so the effect appears on the left or right
					// edge (x = ±4.425) at the player's height.
					Game.Entities.SpawnParticle(currentTheme.GetSporadicParticles(ref resultString), new Vector2((UnityEngine.Random.Range(0, 2) >= 1) ? 4.425f : (-4.425f), y));
				}
				else if (currentTheme.SporadicParticlesType == ThemeTemplate.SporadicParticleType.OCCATIONAL_ANYWHERE)
				{
					// Anywhere spans the same width, from 4 units below the camera to 8 units
					// above it.
					Game.Entities.SpawnParticle(currentTheme.GetSporadicParticles(ref resultString), new Vector2(UnityEngine.Random.Range(-4.425f, 4.425f), Game.Camera.transform.position.y + UnityEngine.Random.Range(-4f, 8f)));
				}
				// The sound name is filled in through the ref argument of GetSporadicParticles.
				Sound.Play(resultString);
			}
		}
	}

	public void InitSession()
	{
		m_bottomPanel = 0;
		// With three panels, bottom starts at 0 and top at 2.
		m_topPanel = m_panels.Length - 1;
		if (m_sidePassage != null)
		{
			m_sidePassage.SetActive(Game.Level.IsPassageVisible);
		}
		ThemeTemplate.LoadedResources loadedResources = Game.Inventory.CurrentTheme.GetLoadedResources();
		if (m_themesApply)
		{
			m_panels[m_topPanel].SetSprite(loadedResources.m_backgrounds[0]);
		}
		m_panels[m_topPanel].m_transform.SetAbsolutePos2D(new Vector2(0f, m_startingOffset));
		// Each call moves the current bottom panel above the top one. For example, three panels of
		// half height 4 with the top at -10 end up centred at -10, -2 and 6.
		for (int i = 0; i < m_panels.Length - 1; i++)
		{
			SetupNextPanel(1f);
		}
		m_backgroundsHeight = 0;
		LevelBackgroundPanel[] panels = m_panels;
		foreach (LevelBackgroundPanel levelBackgroundPanel in panels)
		{
			levelBackgroundPanel.Init();
			// With three panels of half height 4 this totals 24.
			m_backgroundsHeight += levelBackgroundPanel.HalfHeight * 2;
		}
		if (m_backgroundBase != null)
		{
			m_backgroundBase.sprite = loadedResources.m_backgroundBaseSprite;
		}
		if (Game.UI.NotNull())
		{
			Game.UI.LevelBlur.texture = loadedResources.m_backgroundBlur;
		}
		ThemeTemplate currentTheme = Game.Inventory.CurrentTheme;
		ChangePersistentParticles(currentTheme);
		m_sporadicSoundTimer = currentTheme.GetAmbientSoundInterval();
		m_sporadicParticlesTimer = UnityEngine.Random.Range(currentTheme.m_sporadicMinTime, currentTheme.m_sporadicMaxTime);
		if (m_sidePassage != null)
		{
			// The side passage is flipped horizontally in daily challenge mode.
			m_sidePassage.transform.SetLocalScaleX((!Game.State.DailyChallengeMode) ? 1 : (-1));
		}
	}

	/// <summary>
	/// Reapplies passage visibility and flip, then sets side visibility on every panel.
	/// </summary>
	public void SetupPassage()
	{
		if (!(m_sidePassage != null))
		{
			return;
		}
		m_sidePassage.SetActive(Game.Level.IsPassageVisible);
		m_sidePassage.transform.SetLocalScaleX((!Game.State.DailyChallengeMode) ? 1 : (-1));
		LevelBackgroundPanel[] panels = m_panels;
		foreach (LevelBackgroundPanel levelBackgroundPanel in panels)
		{
			Vector3 position = levelBackgroundPanel.m_transform.position;
			// The comparison is exact, so it only matches panels whose centre is exactly -2 or 6,
			// as the InitSession stacking produces with an offset of -10 and half heights of 4.
			// When the passage is shown, those panels hide their sides.
			if (position.y == -2f || levelBackgroundPanel.m_transform.position.y == 6f)
			{
				levelBackgroundPanel.EnableSides(!Game.Level.IsPassageVisible);
			}
			else
			{
				levelBackgroundPanel.EnableSides(visible: true);
			}
		}
	}

	/// <summary>
	/// A positive direction moves the bottom panel directly above the top one. Otherwise the top
	/// panel moves directly below the bottom one. Centres are spaced by the sum of the two half
	/// heights.
	/// </summary>
	private void SetupNextPanel(float direction)
	{
		ThemeTemplate.LoadedResources loadedResources = Game.Inventory.CurrentTheme.GetLoadedResources();
		LevelBackgroundPanel levelBackgroundPanel = (!(direction > 0f)) ? m_panels[m_bottomPanel] : m_panels[m_topPanel];
		LevelBackgroundPanel levelBackgroundPanel2 = (!(direction > 0f)) ? m_panels[m_topPanel] : m_panels[m_bottomPanel];
		// In pachinko mode the recycled panel keeps the sprite it already had.
		if (!Game.State.PachinkoMode)
		{
			levelBackgroundPanel2.SetSprite(loadedResources.GetRandomBackgroundSprite());
		}
		levelBackgroundPanel2.m_transform.SetAbsolutePosY(levelBackgroundPanel.m_transform.position.y + (levelBackgroundPanel.HalfHeight + levelBackgroundPanel2.HalfHeight) * direction);
		Vector3 position = levelBackgroundPanel2.m_transform.position;
		if (position.y == -2f || levelBackgroundPanel2.m_transform.position.y == 6f)
		{
			levelBackgroundPanel2.EnableSides(!Game.Level.IsPassageVisible);
		}
		else
		{
			levelBackgroundPanel2.EnableSides(visible: true);
		}
		if (direction > 0f)
		{
			// The moved panel becomes the new top, and the bottom index steps forward, wrapping at
			// the array length.
			m_topPanel = m_bottomPanel;
			m_bottomPanel = (m_bottomPanel + 1) % m_panels.Length;
		}
		else
		{
			m_bottomPanel = m_topPanel;
			m_topPanel = (m_topPanel - 1).Wrap(0, m_panels.Length);
		}
	}

	public void UpdateBackground()
	{
		float northExitPosition;
		float backgroundsHeight;
		if (m_initialisedOk)
		{
			Vector2 position = Game.Camera.Position;
			// Despite their names, northExitPosition is the lower edge of the window and
			// backgroundsHeight is its upper edge. For example, with the camera at y 20 and a
			// total of 24, these are 8 and 32.
			northExitPosition = position.y - (float)m_backgroundsHeight * 0.5f;
			Vector2 position2 = Game.Camera.Position;
			backgroundsHeight = position2.y + (float)m_backgroundsHeight * 0.5f;
			// The loops repeat until the end panels' centres are back inside the window, so a
			// large camera jump recycles several panels in one call.
			while (m_panels[m_bottomPanel].Center < northExitPosition)
			{
				SetupNextPanel(1f);
			}
			while (m_panels[m_topPanel].Center > backgroundsHeight)
			{
				SetupNextPanel(-1f);
			}
			UpdateParticles();
		}
		// The timers run even when Init has not been called.
		ThemeTemplate currentTheme = Game.Inventory.CurrentTheme;
		if (Game.State.IsPlaying)
		{
			m_sporadicParticlesTimer -= Time.deltaTime;
		}
		// Ambient sound counts down only while unmuted music is playing the ambient song and the
		// theme has an ambient sound.
		if (!Game.MusicManager.Mute && Game.MusicManager.IsPlaying && Game.MusicManager.SongPlayed == "songAmbient" && currentTheme.AmbientSound.NotNullOrEmpty())
		{
			m_sporadicSoundTimer -= Time.deltaTime;
			if (m_sporadicSoundTimer < 0f)
			{
				m_sporadicSoundTimer = currentTheme.GetAmbientSoundInterval();
				Sound.Play(currentTheme.AmbientSound);
			}
		}
	}

	public void HideAllBackgrounds()
	{
		if (m_levelBackgrounds.NotNull())
		{
			GameObject[] levelBackgrounds = m_levelBackgrounds;
			foreach (GameObject gameObject in levelBackgrounds)
			{
				gameObject.SetActive(value: false);
			}
		}
	}

	public void ShowAllBackgrounds()
	{
		if (m_levelBackgrounds.NotNull())
		{
			GameObject[] levelBackgrounds = m_levelBackgrounds;
			foreach (GameObject gameObject in levelBackgrounds)
			{
				gameObject.SetActive(value: true);
			}
		}
	}

	private void UpdateParticles()
	{
		if (m_persistentParticles.NotNull() && Game.State.IsPlaying)
		{
			m_persistentParticles.transform.SetAbsolutePosY(Game.Camera.Position.y + Game.Inventory.CurrentTheme.PersistentParticlesPosY);
		}
	}

	/// <summary>
	/// Moves every panel by p without changing the ring indices.
	/// </summary>
	internal void Shift(float p)
	{
		for (int i = 0; i < m_panels.Length; i++)
		{
			m_panels[i].Shift(p);
		}
	}

	/// <summary>
	/// Returns the particles to the theme's base height, where they were placed when spawned,
	/// instead of to an offset from the camera.
	/// </summary>
	public void ResetPersistentParticles()
	{
		if (m_persistentParticles.NotNull())
		{
			m_persistentParticles.transform.SetAbsolutePosY(Game.Inventory.CurrentTheme.PersistentParticlesPosY);
		}
	}

	public void HidePassage()
	{
		if (m_sidePassage != null)
		{
			m_sidePassage.SetActive(value: false);
		}
	}
}
