/*
 * Drives a character-select carousel that pages horizontally through character sets using only
 * three recycled page objects, each holding five grab-node slots. InitSession builds the list of
 * sets to show, picks the starting set and lays the three pages out at the centre and either side.
 * FixedUpdate then steers m_scroll towards the target page, or guides a falling "landing"
 * character onto a free node. Scroll and ShiftPages move whichever page has fallen behind to the
 * far side and load the next set into it. SetScroll on each page spawns or despawns slot nodes and
 * characters as they cross the screen edge. TakeScreenie arranges the camera, canvas and slots for
 * a share photo; the next FixedUpdate unhides the slots it hid.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPages : MonoBehaviour 
{
    /// <summary>
    /// One character position on a page. The position is relative to the page container, and the
    /// node and character are spawned only while the slot is inside the visible band and holds a
    /// character.
    /// </summary>
    public class SelectionSlot
    {
        public GrabNode m_node;

        /// <summary>
        /// Half-width of the visible band is OFF_SCREEN_DIST * 2.475 = 7.425 world units; see
        /// CheckOnScreen.
        /// </summary>
        const float OFF_SCREEN_DIST = 3.0f;

        string m_char;
        bool m_unlocked;
        bool m_freeSlot;
        /// <summary>
        /// Starts true so that the first CheckOnScreen finding the slot in view triggers OnScreen.
        /// </summary>
        bool m_offScreen = true;
        bool m_hidden;
        /// <summary>
        /// Slot index on the page; OnScreen uses its parity to pick EVEN or ODD sorting, matching
        /// the staggered rows.
        /// </summary>
        public int m_slotIndex;

        Vector2 m_pos = Vector2.zero;
        Transform m_parent;
        bool m_isCustomCharacter;

        public bool Hidden { get { return m_hidden; } set { m_hidden = value; } }

        public bool IsUsed()
        {
            // A null character marks an empty slot, which CheckOnScreen skips entirely.
            return m_char != null;
        }

        public string GetCharacter()
        {
            return m_char;
        }

        public void Init(Vector2 pos, Transform parent, int slotIndex)
        {
            m_pos = pos;
            m_parent = parent;
            m_slotIndex = slotIndex;
        }
        
        public void SetPos(Vector2 pos)
        {
            m_pos = pos;
        }

        /// <summary>
        /// False when the node is missing or despawned, so a slot with no spawned node also counts
        /// as free to GetFreeNode and GetSpecificFreeNode.
        /// </summary>
        public bool HasCharacterAttached()
        {
            return m_node.NotNullOrDespawned() && m_node.Grabber.NotNull();
        }

        /// <summary>
        /// Resets m_offScreen to true so the next CheckOnScreen that finds the slot in view runs
        /// OnScreen and spawns the new character. Any node already spawned for the old character is
        /// not touched here; RefreshKongs calls Release first for that reason.
        /// </summary>
        public void SetCharacter(string character, bool unlocked, bool freeSlot, bool isCustom)
        {
            m_isCustomCharacter = isCustom;
            m_unlocked = unlocked;
            m_char = character;
            m_offScreen = true;
            m_freeSlot = freeSlot;
        }

        /// <summary>
        /// Puts a fresh copy of the slot's character on the existing node, spawned half a unit
        /// below it. This does nothing if the node is gone or the slot is empty.
        /// </summary>
        public void RespawnCharacter()
        {
            if(m_node.NotNullOrDespawned() && m_char.NotNull())
            {
                var grabChar = Game.SpawnCharacter(m_char, m_node.Transform.position + new Vector3(0,-0.5f,0));
                if (grabChar.NotNullOrDespawned())
                {
                    grabChar.SetUpHatForLocal();
                    grabChar.ForceAttach(m_node);
                }
            }
        }

        /// <summary>
        /// Spawns the node if it is missing, then hangs the slot's character on it. A free slot
        /// gets only the node, leaving it open for the landing character.
        /// </summary>
        void OnScreen()
        {
            if (m_node.IsNullOrDespawned())
            {
                string template;
                if (m_unlocked)
                {
                    template = "tplCharSelect";
                }
                else
                {
                    if (m_isCustomCharacter)
                        template = "tplProgress";
                    else
                        template = "tplCharSelectLocked";
                }

                m_node = Game.Entities.Spawn("grabNode", template, m_parent.position + m_pos.ToVector3(), null) as GrabNode;
                m_node.Transform.SetParent(m_parent);
                m_node.SetSorting(((m_slotIndex & 1) == 0)
                    ? GrabNode.SetSortingType.EVEN
                    : GrabNode.SetSortingType.ODD);
            }

            // The character is not spawned when it is already the active player's template.
            if (!m_freeSlot && m_char.NotNull())
            {
                if (Game.Player == null || Game.Player.Template.name != m_char)
                {
                    var grabChar = Game.SpawnCharacter(m_char, m_node.Transform.position + new Vector3(0,-0.5f,0));
                    if (grabChar.NotNullOrDespawned())
                    {
                        // Locked non-premium characters are shown as silhouettes. Premium ones
                        // always show with their hat so they can be previewed before purchase.
                        if (!m_unlocked && grabChar.Template.Occurence != CharacterTemplate.OccurenceType.PREMIUM)
                            grabChar.SpecialMode = CharacterBase.SpecialModeType.SILLOUETTE;
                        else
                            grabChar.SetUpHatForLocal();

                        grabChar.ForceAttach(m_node);
                    }
                }
            }
        }

        /// <summary>
        /// Despawns the attached character before detaching and despawning the node, so nothing is
        /// left orphaned in the scene.
        /// </summary>
        void OffScreen()
        {
            if (m_node.NotNullOrDespawned())
            {
                if (m_node.Grabber.NotNull())
                {
                    m_node.Grabber.Despawn();
                    m_node.Detach();
                }

                m_node.Despawn();
            }
            m_node = null;
            // Clearing the free flag means the character is spawned normally the next time this
            // slot comes back into view.
            m_freeSlot = false;
        }

        internal void Release()
        {
            OffScreen();
        }

        /// <summary>
        /// Acts only on a change of state. With the page container at x = 7.0 and slot x = 1.4,
        /// xPos is 8.4, which is beyond 7.425, so the node and character are despawned; scrolling
        /// back to x = 5.0 respawns them.
        /// </summary>
        internal void CheckOnScreen()
        {
            if (IsUsed())
            {
                var xPos = m_parent.position.x + m_pos.x;
                var offScreen = xPos < -OFF_SCREEN_DIST*2.475f || xPos > OFF_SCREEN_DIST*2.475f;

                if (offScreen != m_offScreen)
                {
                    if (offScreen)
                        OffScreen();
                    else
                        OnScreen();
                }

                m_offScreen = offScreen;
            }
        }

        internal GrabNode GetNode()
        {
            return m_node;
        }
    }

    /// <summary>
    /// One of the three recycled carousel pages. It owns a container GameObject whose local x is
    /// the scroll plus this page's offset, and its five slots are laid out according to the set
    /// type.
    /// </summary>
    public class CharacterPage
    {

        float m_offset;
        GameObject m_container;

        const float BASE_Y = 0.2f;
        const float BASE_Y_RARE = -0.4f;
        const float BASE_X_PREMIUM = -2.14f;
        const float BASE_Y_PREMIUM = -0.58f;

        const float CUSTOM_Y_OFFSET_LOCKED = -0.3f;
        const float CUSTOM_Y_OFFSET_UNLOCKED = -0.1f;

        float SPACING = 1.4f;
        float SPACING_STRAIGHT = 2.0f;
        const float STAGGER_Y = -1.4f;

        /// <summary>
        /// The fixed count of five matches the slot indices read from a set by GetCharacterTemplate
        /// in SetCharacterPage.
        /// </summary>
        SelectionSlot[] m_slots = new SelectionSlot[5];

        public CharacterPage(Transform trans)
        {
            Init(trans);
        }

        public float Offset { get { return m_offset; } }


        public void Init(Transform trans)
        {
            m_container = new GameObject("page");
            m_container.transform.SetParent(trans,false);

            for (int i = 0; i < m_slots.Length; i++)
            {
                m_slots[i] = new SelectionSlot();
            }
        }

        /// <summary>
        /// Gives each slot the default staggered layout: x = (i - 2) * 1.4 gives -2.8, -1.4, 0, 1.4
        /// and 2.8, and odd slots drop to y -1.4 while even slots sit at 0.2.
        /// </summary>
        public void InitSession()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                float y = (i%2 != 0) ? STAGGER_Y : BASE_Y;
                float x = (i - m_slots.Length / 2) * SPACING;
                m_slots[i].Init(new Vector2(x, y), m_container.transform, i);
            }
        }

        public bool IsPremium()
        {
            return m_currentSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM;
        }

        public bool IsCustom()
        {
            return m_currentSet.Occurence == CharacterTemplate.OccurenceType.CUSTOM;
        }

        CharacterSet m_currentSet;

        /// <summary>
        /// Fills every slot from the set: a missing template leaves the slot empty, and the slot
        /// whose id matches freeSlotCharacter is left without a spawned character. Positions are
        /// then adjusted for the set type. Rare, seasonal and premium sets move only slot 0, so the
        /// other slots keep their previous positions.
        /// </summary>
        public void SetCharacterPage(CharacterSet set, string freeSlotCharacter)
        {
            m_currentSet = set;
            for (int i = 0; i < m_slots.Length; i++)
            {
                var templ = set.GetCharacterTemplate(i);
                if (templ.NotNull())
                    m_slots[i].SetCharacter(templ.Id, Game.Inventory.IsCharacterUnlocked(templ.Id, true), templ.Id == freeSlotCharacter, set.IsCustom);
                else
                    m_slots[i].SetCharacter(null, false, false,false);
            }

            switch(set.Occurence)
            {
                case CharacterTemplate.OccurenceType.NORMAL:
                    {
                        SetStaggered();
                        break;
                    }
                case CharacterTemplate.OccurenceType.CUSTOM:
                    {
                        SetStraight();
                        break;
                    }
                case CharacterTemplate.OccurenceType.RARE:
                case CharacterTemplate.OccurenceType.SEASONAL:
                    {
                        m_slots[0].SetPos(new Vector2(0, BASE_Y_RARE));
                        break;
                    }
                case CharacterTemplate.OccurenceType.PREMIUM:
                    {
                        // A premium set with no unlocked characters moves its single character to
                        // the left, beside the premium panel positioned by FixedUpdate.
                        if (set.HasUnlockedCharacters())
                            m_slots[0].SetPos(new Vector2(0, BASE_Y_RARE));
                        else
                            m_slots[0].SetPos(new Vector2(BASE_X_PREMIUM, BASE_Y_PREMIUM));
                        break;
                    }
            }
        }

        /// <summary>
        /// Lays the custom set out in one row 2.0 apart: x = -3 + 2i gives -3, -1, 1, 3 and 5. y is
        /// 0.2 - 0.3 = -0.1 while any custom is locked, otherwise 0.1.
        /// </summary>
        void SetStraight()
        {
            float numMiddle = 1.5f;
            float yPos = BASE_Y;
            if (Game.CustomCharacters.GetNumLockedCustoms() > 0)
                yPos += CUSTOM_Y_OFFSET_LOCKED;
            else
                yPos += CUSTOM_Y_OFFSET_UNLOCKED;
            for (int i = 0; i < m_slots.Length; i++)
            {
                float x = -SPACING_STRAIGHT*numMiddle + (i * SPACING_STRAIGHT);
                m_slots[i].SetPos(new Vector2(x, yPos));
            }
        }

        void SetStaggered()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                float y = (i % 2 != 0) ? STAGGER_Y : BASE_Y;
                float x = (i - m_slots.Length / 2) * SPACING;
                m_slots[i].SetPos(new Vector2(x, y));
            }
        }

        internal void SetOffset(float p)
        {
            m_offset = p;
        }

        internal void ShiftOffset(float p)
        {
            m_offset += p;
        }

        /// <summary>
        /// Moves the container to scroll + offset. Slots then test their world x against the
        /// visible band, so nodes spawn and despawn as the page slides.
        /// </summary>
        internal void SetScroll(float scroll)
        {
            m_container.transform.SetLocalPosX(scroll + m_offset);
            for (int i = 0; i < m_slots.Length; i++)
            {
                m_slots[i].CheckOnScreen();
            }
        }

        /// <summary>
        /// Rebuilds the page in place: Release despawns every node, SetCharacterPage reloads the
        /// same set with no free slot, and CheckOnScreen respawns whatever is in view.
        /// </summary>
        internal void RefreshKongs()
        {
            Release();
            SetCharacterPage(m_currentSet,string.Empty);
            for (int i = 0; i < m_slots.Length; i++)
            {
                m_slots[i].CheckOnScreen();
            }
        }

        internal void Release()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                m_slots[i].Release();
            }
        }

        /// <summary>
        /// Returns the node of the first slot in index order without an attached character, or null
        /// if every slot is occupied.
        /// </summary>
        internal GrabNode GetFreeNode()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (!m_slots[i].HasCharacterAttached())
                {
                    return m_slots[i].GetNode();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns slot `number`'s node if it has no attached character; otherwise it returns the
        /// first other slot without one, in index order. The first iteration already decides the
        /// case of slot `number`.
        /// </summary>
        internal GrabNode GetSpecificFreeNode(int number)
		{
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (!m_slots[number].HasCharacterAttached())
                {
                    return m_slots[number].GetNode();
                }
                else if (!m_slots[i].HasCharacterAttached())
                {
                    return m_slots[i].GetNode();
                }
            }
            return null;
		}

        /// <summary>
        /// Index of the slot holding this node on this page, or null if no slot does.
        /// </summary>
        internal int? GetNodeNumber(GrabNode node)
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (node == m_slots[i].m_node)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Restores the given character to every slot that should hold it but currently has nothing
        /// attached.
        /// </summary>
        internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (m_slots[i].GetCharacter() == characterTemplate.Id && !m_slots[i].HasCharacterAttached())
                {
                    m_slots[i].RespawnCharacter();
                }
            }
        }

        internal void OnTakePhoto()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (m_slots[i].HasCharacterAttached())
                {
                    m_slots[i].m_node.Grabber.OnPhotoTaken();
                }
            }
        }

        /// <summary>
        /// Deactivates every slot that has a live node and marks it Hidden. Only those slots are
        /// reactivated by UnhideSlots.
        /// </summary>
        internal void HideAllSlots()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if(m_slots[i].m_node.NotNullOrDespawned())
                {
                    if (m_slots[i].HasCharacterAttached())
                    {
                        m_slots[i].m_node.Grabber.Hide();
                    }
                    m_slots[i].m_node.gameObject.SetActive(false);
                    m_slots[i].Hidden = true;
                }
            }
        }

        internal void UnhideSlots()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if(m_slots[i].Hidden)
                {
                    if (m_slots[i].m_node.NotNullOrDespawned())
                    {
                        if (m_slots[i].HasCharacterAttached())
                            m_slots[i].m_node.Grabber.Show();
                        m_slots[i].m_node.gameObject.SetActive(true);
                        m_slots[i].Hidden = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the character on the first slot with one attached, or null if none.
        /// </summary>
        internal CharacterBase GetFirstCharacter()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (m_slots[i].HasCharacterAttached())
                    return m_slots[i].GetNode().Grabber;
            }

            return null;
        }

        internal void HideSlot(int i)
        {
            if (m_slots[i].m_node.NotNullOrDespawned())
            {
                if (m_slots[i].HasCharacterAttached())
                {
                    m_slots[i].m_node.Grabber.Hide();
                }
                m_slots[i].m_node.gameObject.SetActive(false);
                m_slots[i].Hidden = true;
            }
        }
	}
    /// <summary>
    /// Three pages are enough for the centre page and one neighbour on each side; the page that
    /// falls behind is reused on the far side.
    /// </summary>
    CharacterPage[] m_pages = new CharacterPage[3];

    /// <summary>
    /// Carousel position in world units; page n is centred when m_scroll is -n * PAGE_WIDTH.
    /// </summary>
    float m_scroll;
    /// <summary>
    /// Logical set index, not bounded to the set list. Lookups pass it through Wrap with the list
    /// count, so the carousel can keep scrolling in either direction.
    /// </summary>
    int m_page;
    /// <summary>
    /// The page the paged scrolling heads for; the buttons move it one step at a time.
    /// </summary>
    int m_targetPage;

    const float PAGE_WIDTH = 9f;
    /// <summary>
    /// Multiplied by the camera's orthographic size in TakeScreenie to scale the screenshot canvas;
    /// for example, 4 * 0.003125 = 0.0125.
    /// </summary>
    float m_cameraCanvasRatio = 0.003125f;

    [SerializeField]
    ScreenshotCamera m_screenieCam;
    [SerializeField]
    Text m_screenieTextName;
    [SerializeField]
    Text m_screenieTextInfo;
    [SerializeField]
    Image m_screenieBGTex;
    [SerializeField]
    Image m_screenieDetail;
    [SerializeField]
    Image m_screenieVignette;
    [SerializeField]
    RectTransform m_canvas;

    [SerializeField]
    GameObject[] m_maskedObjects;

    float m_normalScreenshotPosY = -1.3f;
    float m_customizeScreenshotPosY = -1f;
    /// <summary>
    /// Set by TakeScreenie so that the next FixedUpdate unhides the slots hidden for the photo.
    /// </summary>
    bool m_justTookPicture;
    StringBuilder m_shareTextBuild = new StringBuilder(128);

    [SerializeField]
    float m_speedMax = 20;

    float m_scrollSpeed;

    List<CharacterSet> m_availableSets = new List<CharacterSet>();

    private const int NUM_ACTUAL_PAGES = 3;
    /// <summary>
    /// Which of m_pages currently sits at the centre. ShiftPages rotates it within 0..2.
    /// </summary>
    int m_centerPageIndex;

    /// <summary>
    /// Character falling into the carousel. While set, the buttons are ignored and FixedUpdate
    /// steers it rather than running paged scrolling.
    /// </summary>
    CharacterBase m_characterLanding;
    private bool m_scrolling;

    bool m_skipToPremium = false;
	private bool m_skipToCustom = false;

    bool m_skipToEarthBundle = false;

	public bool SkippingToPremium { get { return m_skipToPremium; } }
	public bool SkippingToCustom { get { return m_skipToCustom; } }

    /// <summary>
    /// Cancels a pending page change by making the target the page already reached.
    /// </summary>
    internal void StopScrolling()
    {
        m_targetPage = m_page;
    }

	int m_customCount = 0;

	private void Awake()
	{
	}

	/// <summary>
	/// Entry point for showing the screen. The current player becomes the landing character and is
	/// cleared as the game's player, so its template's slot on the starting page is left free for
	/// it.
	/// </summary>
	public void InitSession()
    {
        m_characterLanding = Game.Player;
        Game.Instance.SetPlayer(null);
		UpdateCustomCount();
        gameObject.SetActive(true);

		List<CharacterSet> filteredSets = new List<CharacterSet>();
		m_availableSets.Clear();

		for(int i = 0; i < Game.Inventory.CharacterSets.Count; ++i)
		{
            // The earth set is dropped unless the backend enables it or the player already owns
            // one of its characters.
            if (BackendManager.ShouldShowEarthKong == false && 
                Game.Inventory.CharacterSets[i].Id == "earth" && 
                Game.Inventory.CharacterSets[i].HasUnlockedCharacters() == false)
			{
                continue;
			}

			filteredSets.Add(Game.Inventory.CharacterSets[i]);
		}

        // Dots are counted over the filtered sets and indexed by filtered position, while the
        // carousel only pages through m_availableSets; a set can therefore have a dot marked
        // HIDDEN or UNAVAILABLE without appearing as a page.
        Game.UI.CharacterSelect.Dots.SetNumPages(filteredSets.Count);
		int centerSetIndex = 0;
        //loop through the sets to check for player choice, and whether they are unlocked to allow them to be added to the carousel
		for (int i = 0; i < filteredSets.Count; ++i)
        {
            var set = filteredSets[i];
            if (set.HasUnlockedCharacters() || 
                (set.IsCustom && Game.CustomCharacters.IsModeUnlocked()) ||
                (set.Occurence == CharacterTemplate.OccurenceType.PREMIUM && Game.Save.FirstTimeEvents.IsTutorialEventRegistered("bundlePrompt"))
				|| set.Id == "earth")
            {
                m_availableSets.Add(filteredSets[i]);
                // A skip flag makes the last matching available set the starting page.
                if ((m_skipToPremium && filteredSets[i].IsPremium) || (m_skipToCustom && filteredSets[i].IsCustom))
                    centerSetIndex = m_availableSets.Count - 1;

				if (BackendManager.ShouldShowEarthKong && m_skipToEarthBundle && filteredSets[i].Id == "earth")
				{
					centerSetIndex = m_availableSets.Count - 1;
				}

                if (set.IsRare || set.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
                    Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.RARE);
                else if (set.Occurence == CharacterTemplate.OccurenceType.PREMIUM)
					Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.PREMIUM);
				else if (set.Occurence == CharacterTemplate.OccurenceType.CUSTOM)
					Game.UI.CharacterSelect.Dots.SetPageState(i, UIDotNavigation.DotStateType.CUSTOM);
                else
                    Game.UI.CharacterSelect.Dots.SetPageState(i, set.HasLockedCharacters() ? UIDotNavigation.DotStateType.AVAILABLE : UIDotNavigation.DotStateType.AVAILABLE_COMPLETED);
            }
            else
            {
                Game.UI.CharacterSelect.Dots.SetPageState(i, (!set.IsRare && set.Occurence != CharacterTemplate.OccurenceType.SEASONAL) ? UIDotNavigation.DotStateType.HIDDEN : UIDotNavigation.DotStateType.UNAVAILABLE);
            }
        }

		
        // Without a skip flag, the start is the first available set containing the selected
        // character. If none contains it, centerSetIndex ends equal to the list count, which is
        // then passed through Wrap wherever a set is looked up.
        if (m_skipToPremium == false && m_skipToCustom == false && m_skipToEarthBundle == false)
		{
			var charType = Game.Instance.GetSelectedCharacter();
			for (; centerSetIndex < m_availableSets.Count; centerSetIndex++)
			{
				if (m_availableSets[centerSetIndex].IsCharacterInSet(charType))
				{
					break;
				}
			}
		}

        m_centerPageIndex = 1;
        m_targetPage = m_page = centerSetIndex;

        SetDotNav();

        // Positions the scroll so that the page for m_page is centred.
        m_scroll = -m_page * PAGE_WIDTH;

        for (int i = 0; i < m_pages.Length; i++)
        {
            m_pages[i].InitSession();
            // Page i gets offset 9 * (m_page + i - 1), so page 1 sits at x 0 and pages 0 and 2 sit
            // one page width to the left and right. With m_page 2 the offsets are 9, 18 and 27
            // against a scroll of -18.
            m_pages[i].SetOffset(PAGE_WIDTH * (m_page + (i - 1)));
            var set = m_availableSets[ExtensionsInt.Wrap(m_page + (i-1), 0, m_availableSets.Count)];
            // The free slot is kept only for a normal entry with a landing character; skip entries
            // fill every slot.
            var showFreeSlot = !m_skipToPremium && !m_skipToCustom && !m_skipToEarthBundle && m_characterLanding != null;
            m_pages[i].SetCharacterPage(set, showFreeSlot ? m_characterLanding.Template.Id : null);
            Game.UI.CharacterSelect.SetPageTexture(i, set);
        }
        
        SetPagePositions();

    }

    /// <summary>
    /// Does nothing if the screen is already inactive, so repeated calls do not release the pages
    /// twice.
    /// </summary>
    public void ReleaseSession()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            for (int i = 0; i < m_pages.Length; i++)
            {
                m_pages[i].Release();

            }
        }
    }

    /// <summary>
    /// Creates the three pages under this transform; it must run before InitSession, which uses
    /// them.
    /// </summary>
    public void Init()
	{
        gameObject.SetActive(false);

		for(int i=0; i< m_pages.Length; i++)
		{
            m_pages[i] = new CharacterPage(this.transform);
		}
	}

    public void PostInit()
    {
        Game.UI.CharacterSelect.m_buttonLeft.onClick.AddListener(OnButtonLeft);
        Game.UI.CharacterSelect.m_buttonRight.onClick.AddListener(OnButtonRight);
	}

    void OnButtonLeft()
    {
        // Ignored while a character is landing. The target may run at most two pages from the
        // current one, so quick taps queue up to two steps.
        if (m_characterLanding == null && ((m_targetPage - m_page).Abs() < 2))
            ShiftTargetPage(-1);
    }
    void OnButtonRight()
    {
        if (m_characterLanding == null && ((m_targetPage - m_page).Abs() < 2))
            ShiftTargetPage(1);
    }

    void ShiftTargetPage(int shift)
    {
        m_targetPage+=shift;
    }

    /// <summary>
    /// Applies a scroll delta and recomputes the page as round(-m_scroll / 9); for example, a
    /// scroll of -13.6 gives 1.51, which is page 2.
    /// </summary>
    public void Scroll(float scrollAmount)
    {
        m_scroll += scrollAmount;
        SetPage(((m_scroll/PAGE_WIDTH) * -1).RoundToClosestInt());
    }

    public void SetCharacterLanding(CharacterBase character )
    {
        m_characterLanding = character;
    }

    /// <summary>
    /// Runs either the landing logic or the paged scrolling, then applies the scroll, updates the
    /// photo button and UI positions, and restores slots after a photo.
    /// </summary>
    void FixedUpdate()
    {
        if (m_characterLanding.NotNullOrDespawned())
        {
            // While the character is falling it is aimed at a free node on the centre page. Custom
            // characters aim for their own slot number first. Once attached, or if no node is
            // found, the landing ends.
            if (!m_characterLanding.IsAttached)
            {
                var page = m_pages[m_centerPageIndex];
                GrabNode node = null;
                if(m_characterLanding.Template.IsCustom)
                     node = page.GetSpecificFreeNode((int)m_characterLanding.Template.GetCustomDefinition().Slot);
                else
                    node = page.GetFreeNode();

            if (node.NotNull ())
                m_characterLanding.SetFallTarget (node.Transform.position);
            else
                m_characterLanding = null;
            }
            else
            {
                m_characterLanding = null;
            }
        }
        else
        {
            // Scrolling continues only when no character is landing. During a landing
            // m_scrollSpeed is not recomputed and keeps its last value.
            PagedScrolling();
            m_scrollSpeed = m_scrollSpeed.Clamp(-m_speedMax, m_speedMax);
        }

		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
		float amount = m_scrollSpeed*Time.deltaTime;

		const float MIN_SCROLL = 0.05f;
		const float MIN_MOTION_TOLERANCE = 0.001f;

		// Update scroll flag
		if (m_scrolling && amount.Abs() < MIN_SCROLL)
		{
            // When scrolling settles on a custom or premium page, the photo button stays disabled
            // if that page's first character is in the locked list. Any other page enables it.
            if(GetCurrentPage().IsCustom() || GetCurrentPage().IsPremium())
            {
                if(Game.Inventory.IsCharacterInLockedList(GetCurrentPage().GetFirstCharacter().Template.Id))
                {
                    Game.UI.CharacterSelect.m_photoButton.DisableButton();
                }else
                {
                    Game.UI.CharacterSelect.m_photoButton.EnableButton();
                }
            }else
            {
                Game.UI.CharacterSelect.m_photoButton.EnableButton();
            }
            m_scrolling = false;
            
		}
		else if (!m_scrolling && amount.Abs() >= MIN_SCROLL)
		{
            Game.UI.CharacterSelect.m_photoButton.DisableButton();
            m_scrolling = true;
		}
			
		// Tiny movements are skipped so the page does not creep near its target.
		if (amount.Abs() >= MIN_MOTION_TOLERANCE)
			Scroll(amount);

        for(int i=0;i<m_pages.Length;i++)
        {
            // Reports each page's position in page widths: the centre page reads 0 and its
            // neighbours read about -1 and 1 while settled.
            Game.UI.CharacterSelect.SetPos(i, (m_pages[i].Offset + m_scroll) / PAGE_WIDTH);
            if(m_pages[i].IsPremium())
            {
                Game.UI.CharacterSelect.SetPremiumPanelPos(m_pages[i].Offset + m_scroll);
            }
        }

        SetPagePositions();
        // Runs one fixed step after TakeScreenie, so the hidden slots are restored after the
        // capture has been requested.
        if (m_justTookPicture)
        {
            for (int i = 0; i < m_pages.Length; i++)
            {
                m_pages[i].UnhideSlots();
            }
            m_justTookPicture = false;
        }
    }


    /// <summary>
    /// Number of custom slots that are not locked. With 4 slots and 1 locked this gives 3, which
    /// TakeScreenie uses for camera framing and for hiding slots.
    /// </summary>
    public void UpdateCustomCount()
	{
		m_customCount = Game.CustomCharacters.GetNumCustomSlots() - Game.CustomCharacters.GetNumLockedCustoms();
	}


    /// <summary>
    /// Sets a speed proportional to the remaining distance, with a gain of 10. From scroll 0 to
    /// target page 1 (-9), the speed is -90, which FixedUpdate clamps to -m_speedMax.
    /// </summary>
    void PagedScrolling()
    {
        m_scrollSpeed = 0;

        var targetScroll = (-m_targetPage)*PAGE_WIDTH;

        m_scrollSpeed = targetScroll - m_scroll;
        m_scrollSpeed *= 10;
    }

    internal bool IsMoving()
    {
        return m_scrolling;
    }

    /// <summary>
    /// Acts only when the rounded page changes. It updates the dots and recycles a page in the
    /// direction of travel.
    /// </summary>
    void SetPage(int p)
    {
        if (p != m_page)
        {
            var direction = p - m_page;
            m_page = p;
            SetDotNav();
            ShiftPages(direction);
        }
    }

    private void SetDotNav()
    {
        int thisSetIndex = 0;
        var set = GetCurrentSet(out thisSetIndex);
        Game.UI.CharacterSelect.SetPage(thisSetIndex, set);
    }

    /// <summary>
    /// With direction +1 and centre 1, page 0 trails behind. Its offset grows by 9 * 3 = 27 to put
    /// it beyond page 2, it is loaded with set m_page + 1, and centre becomes 2. Direction -1
    /// mirrors this.
    /// </summary>
    void ShiftPages(int direction)
    {
        int pIndex = (m_centerPageIndex - direction).Wrap(0, m_pages.Length);

        m_pages[pIndex].ShiftOffset(PAGE_WIDTH*m_pages.Length * direction );

        int index = (m_page + (direction)).Wrap(0, m_availableSets.Count);
        // Recycled pages get no free slot, so every character on them is spawned.
        m_pages[pIndex].SetCharacterPage(m_availableSets[index], null);
        Game.UI.CharacterSelect.SetPageTexture(pIndex, m_availableSets[index]);

        m_centerPageIndex += direction;
        m_centerPageIndex = m_centerPageIndex.Wrap(0,m_pages.Length);
    }

    void SetPagePositions()
    {
        for(int i=0;i<m_pages.Length;i++)
        {
            m_pages[i].SetScroll(m_scroll);
        }
    }

    public void OnMouseUp()
    {
    }


    public void OnMouseDrag()
    {
    }

    /// <summary>
    /// Ignored mid-scroll, when the centre page may not be the one being looked at.
    /// </summary>
    internal void RespawnOnEmpty(CharacterTemplate characterTemplate)
    {
        if (m_targetPage == m_page)
        {
            m_pages[m_centerPageIndex].RespawnOnEmpty(characterTemplate);
        }
    }

    internal int GetNumAvailable()
    {
        return m_availableSets.Count;
    }

    CharacterPage GetCurrentPage()
    {
        return m_pages[m_centerPageIndex];
    }

    /// <summary>
    /// Maps the unbounded m_page onto the available set list through Wrap.
    /// </summary>
    CharacterSet GetCurrentSet(out int setIndex)
    {
        setIndex = m_page.Wrap(0, m_availableSets.Count);
        return m_availableSets[setIndex];
    }

    public int? GetNodeNumber(GrabNode node)
    {
        return GetCurrentPage().GetNodeNumber(node);
    }

    /// <summary>
    /// Sets up the captions, camera and canvas for the current set, builds the share text into
    /// shareString and starts the capture. The slots it hides are restored by FixedUpdate.
    /// </summary>
    public void TakeScreenie(ref string shareString, System.Action<RenderTexture> OnComplete)
    {
        var nextPageIndex = 0;
        var set = GetCurrentSet(out nextPageIndex);

        // We need to stop all the animations going nuts to so it texture mats are on the surface
        GetCurrentPage().OnTakePhoto();

        if (m_screenieTextName.NotNull())
        {
            m_screenieTextName.text = set.GetDisplayName();
            m_screenieTextName.color = set.TextColor;
            m_screenieTextName.GetComponent<Outline>().effectColor = set.TextOutlineColor;
        }

        var count = set.NumUnlockedCharacters().ToString();
        var total = set.GetNumCharacters().ToString();

        if (m_screenieTextInfo.NotNull())
        {
            if(set.IsRare)
                m_screenieTextInfo.SetLocalisionTerm(TermDefines.RARE);
            m_screenieTextInfo.SetTextNonLocalised(string.Format("{0} / {1}", count, total));
            m_screenieTextInfo.gameObject.SetActive(!set.IsCustom);
            m_screenieTextInfo.color = set.TextColor;
            m_screenieTextInfo.GetComponent<Outline>().effectColor = set.TextOutlineColor;
        }

        // Custom characters can be hidden depending on your progression, so the camera needs to be adjusted for this
        if (set.IsCustom)
        {
            // Mathf.Lerp clamps its factor to 0..1, so 1 unlocked custom gives -3, 2 gives -2, 3
            // gives -1, and 4 or more gives 0.
            var distToMove = Mathf.Lerp(-3, 0, (m_customCount - 1) / 3f);
            m_screenieCam.transform.SetLocalPosX(distToMove);
            m_canvas.transform.SetLocalPosX(distToMove);

            m_screenieCam.transform.SetLocalPosY(m_customizeScreenshotPosY);
            m_canvas.transform.SetLocalPosY(m_customizeScreenshotPosY);

            // If it's a custom set, we need to hide the other pages
            for (int i = 0; i < m_pages.Length; ++i)
            {
                if (m_pages[i] != GetCurrentPage())
                {
                    m_pages[i].HideAllSlots();
                }
            }

            // Now hide any custom characters that we've not unlocked yet
            for (int i = Game.CustomCharacters.GetNumCustomSlots() - 1; i >= m_customCount; i--)
            {
                GetCurrentPage().HideSlot(i);
            }
        }
        else
        {
            m_screenieCam.transform.SetLocalPosX(0);
            m_canvas.transform.SetLocalPosX(0);

            m_screenieCam.transform.SetLocalPosY(m_normalScreenshotPosY);
            m_canvas.transform.SetLocalPosY(m_normalScreenshotPosY);
        }

        // Get the localised message for sharing
		var text = StringTable.GetString("GAME/SHARE_CHARACTERSET_MSG", false);
		if (text.NotNull())
		{
            m_shareTextBuild.Clear();
            m_shareTextBuild.AppendFormat(text, set.GetDisplayName().ToTitleCase(), count, total);
		}

        m_shareTextBuild.Append(" ");
        m_shareTextBuild.Append("http://share.example/game");
        shareString = m_shareTextBuild.ToString();

        if (m_screenieBGTex.NotNull() && set.BgTex.NotNull())
            m_screenieBGTex.sprite = set.BgTex;

        if (m_screenieDetail.NotNull() && set.BgDetail.NotNull())
        {
            // The camera size and canvas scale change only when both the detail image and the
            // set's detail sprite exist; otherwise the previous values stay. The canvas scale is
            // the orthographic size times 0.003125, so 3 gives 0.009375.
            if (set.IsRare || set.Occurence == CharacterTemplate.OccurenceType.PREMIUM || set.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
            {
                m_screenieDetail.rectTransform.sizeDelta = UIDefines.m_detailSizeRarePhoto;
                var rareOrthographicSize = 3f;
                var rareFloatScreenshotCanvasScale = rareOrthographicSize * m_cameraCanvasRatio;
                m_canvas.SetLocalScale2D(new Vector2(rareFloatScreenshotCanvasScale, rareFloatScreenshotCanvasScale));
                m_screenieCam.Cam.orthographicSize = rareOrthographicSize;
            }
            else if (set.IsCustom)
            {
                m_screenieDetail.rectTransform.sizeDelta = UIDefines.m_detailSizeRegularPhoto;
                var customOrthographicSize = 0f;

                // Custom framing depends on the unlocked count: 4 gives size 4, 3 gives 3.2, and
                // any other count gives 2.8.
                if (m_customCount == 4)
                    customOrthographicSize = 4f;
                else if (m_customCount == 3)
                    customOrthographicSize = 3.2f;
                else
                    customOrthographicSize = 2.8f;

                var customFloatScreenshotCanvasScale = customOrthographicSize * m_cameraCanvasRatio;
                m_canvas.SetLocalScale2D(new Vector2(customFloatScreenshotCanvasScale, customFloatScreenshotCanvasScale));
                m_screenieCam.Cam.orthographicSize = customOrthographicSize;
            }
            else
            {
                m_screenieDetail.rectTransform.sizeDelta = UIDefines.m_detailSizeRegularPhoto;
                var normalOrthographicSize = 4f;
                var normalFloatScreenshotCanvasScale = normalOrthographicSize * m_cameraCanvasRatio;
                m_canvas.SetLocalScale2D(new Vector2(normalFloatScreenshotCanvasScale, normalFloatScreenshotCanvasScale));
                m_screenieCam.Cam.orthographicSize = normalOrthographicSize;
            }
            m_screenieDetail.sprite = set.BgDetail;
            m_screenieDetail.color = set.DetailColor;
        }

        if (m_screenieVignette.NotNull() && set.BgTex.NotNull())
        {
            m_screenieVignette.color = set.VignetteColor;
        }

        m_screenieCam.TakeScreenie(OnComplete);
        // Marks the slots for unhiding in the next FixedUpdate, after the capture has been
        // started.
        m_justTookPicture = true;
    }

    internal void ReleaseScreenShot()
    {
        m_screenieCam.Release();
    }

    public void HideCurrentPageSlots()
    {
        GetCurrentPage().HideAllSlots();
    }

    public void UnhideCurrnetPageSlots()
    {
        GetCurrentPage().UnhideSlots();
    }

    /// <summary>
    /// Makes the current page's first attached character jump, if there is one.
    /// </summary>
    internal void OnPurchasePremiumCharacter()
    {
        var page = GetCurrentPage();
        var character = page.GetFirstCharacter();
        if (character.NotNull())
            character.ForceJumpUp();
    }

    internal void SetSkipToPremium(bool value)
    {
        m_skipToPremium = value;
    }

    internal void SetSkipToEarthBundle(bool value)
    {
        m_skipToEarthBundle = value;
    }

	internal void SetSkipToCustom(bool value)
	{
		m_skipToCustom = value;
	}

    internal GrabNode GetSpecificFreeNode(int number)
    {
        return GetCurrentPage().GetSpecificFreeNode(number);
    }

    /// <summary>
    /// Refreshes the dots and respawns the current page's characters, for example after their
    /// unlocked state changes.
    /// </summary>
    internal void RefreshPage()
    {
        SetDotNav();
        GetCurrentPage().RefreshKongs();
    }
}
