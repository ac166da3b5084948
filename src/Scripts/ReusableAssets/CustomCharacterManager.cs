/*
 * Loads, stores and serves player-made characters in four slots, and manages the accessory
 * catalogue whose unlock count opens those slots. Each CharacterDefinition keeps its name,
 * accessories, colour and photo metadata as JSON in the game save, and its per-expression photo
 * frames and sound clips as files under the persistent data path. It builds body and face
 * materials from the manager's shaders. PreInit must run first: it builds the per-slot accessory
 * lists and the unlock count that Init then compares against thresholds, after Init loads every
 * slot and links custom character templates. Every route that unlocks an accessory writes the
 * save, rebuilds the per-slot lists and then re-checks which custom characters the new count
 * unlocks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using HeavyDutyInspector;
using PlayFab.ClientModels;

/**
 * Load any stored user characters and provide access to those assets.
 * Each custom character will have one of these definitions, containing the face images for each expression, the expression sounds and a colour for the body material.
 * The photos are levels corrected with OptimisePhotoTex and saved as PNG files per expression frame.
 * The sounds are unity audio clips, played through a unique audio source per custom character.
 *
 * The live face is warped to the correct UV boundaries using a rotation and scale transform.
 * By playing around with SetLiveFaceParams you can further manipulate this. Can set either the live texture or a static expression into the face materials.
 */
public class CustomCharacterManager : MonoBehaviour
{
	/// <summary>
	/// Slots 0 to 3 index the definition, template and audio source arrays. TOTAL_SLOTS (4), also
	/// named CUSTOM_DUMMY, is the out-of-range "no slot" value used as a default, and every "slot
	/// &lt; TOTAL_SLOTS" check rejects both it and NOT_CUSTOM (5).
	/// </summary>
	public enum CustomCharacterSlot
	{
		CUSTOM_0 = 0,
		CUSTOM_1 = 1,
		CUSTOM_2 = 2,
		CUSTOM_3 = 3,
		TOTAL_SLOTS = 4,
		CUSTOM_DUMMY = TOTAL_SLOTS,
		NOT_CUSTOM = 5
	}
	/// <summary>
	/// Each expression has NUM_FRAMES_PER_EXPRESSION photo frames; TOTAL sizes the photoMeta array
	/// and bounds every expression loop.
	/// </summary>
	public enum FaceType
	{
		IDLE0 = 0,
		IDLE1,
		VOCAL,
		DIE,
		TOTAL
	}
	/// <summary>
	/// Each sound type maps to one wav file per slot; DIE gets its own pitch rule in GetPitchShift.
	/// </summary>
	public enum SoundType
	{
		VOCAL0 = 0,
		VOCAL1,
		VOCAL2,
		DIE,
		TOTAL
	}
	/// <summary>
	/// The order matches the CustomAccessorySlotPath folders "Top", "Mid" and "Bottom" and the
	/// accessory0, accessory1 and accessory2 fields.
	/// </summary>
	public enum CustomAccessorySlot
	{
		ACCESSORY_TOP,
		ACCESSORY_MIDDLE,
		ACCESSORY_BOTTOM,
		TOTAL
	}

	/// <summary>
	/// JsonUtility writes only the public and SerializeField members (name, accessories, colour,
	/// photoMeta). Photos, sounds, materials and the slot are rebuilt at runtime by Init and
	/// LoadAssets.
	/// </summary>
	[Serializable]
	public class CharacterDefinition
	{
		// Custom Set
		public const string CUSTOM_MATERIAL_COLOUR_LIGHT = "_ColorLight";
		public const string CUSTOM_MATERIAL_COLOUR_MID = "_ColorMid";
		public const string CUSTOM_MATERIAL_COLOUR_DARK = "_ColorDark";
		// Face Matties
		private const string CUSTOM_MATERIAL_ZOOM = "_Zoom";
		private const string CUSTOM_MATERIAL_ASPECT = "_InputAspect";
		private const string CUSTOM_MATERIAL_ROTATION = "_Rotation";
		private const string CUSTOM_MATERIAL_TEXTURE = "_MainTex";
		private const string CUSTOM_MATERIAL_UV_OFFSET = "_UVShift";

		public string name = string.Empty;
		public string accessory0;
		public string accessory1;
		public string accessory2;
		/// <summary>
		/// Holds HSV in x, y and z. A new definition gets a random hue, saturation 0.7 and value 1,
		/// which LoadAssets feeds into SetCustomColour.
		/// </summary>
		public Vector3 colour = new Vector3(UnityEngine.Random.value, 0.7f, 1f);
		[NonSerialized]
		private Material m_bodyMat;
		[NonSerialized]
		private Material m_faceMatStatic;
		[NonSerialized]
		private Material m_faceMatLive;
		[SerializeField]
		private PhotoMeta[] photoMeta = new PhotoMeta[(int)FaceType.TOTAL];
		[NonSerialized]
		private Dictionary<SoundType, AudioClip> m_sounds;
		[NonSerialized]
		private Dictionary<FaceType, Texture2D[]> m_photos;
		[NonSerialized]
		private CustomCharacterSlot m_slot = CustomCharacterSlot.TOTAL_SLOTS;

		/// <summary>
		/// A single ping-pong cursor shared by every expression, advanced by GetExpressionPhoto.
		/// </summary>
		private int m_photoPickIndex;
		private int m_photoPickDirection = 1;
		private string m_basePath;

		public CharacterDefinition(CustomCharacterSlot slot)
		{
			Init(slot);
		}
		public Material MaterialBody { get { return m_bodyMat; } }
		public Material MaterialFaceStatic { get { return m_faceMatStatic; } }
		public Material MaterialFaceLive { get { return m_faceMatLive; } }
		public CustomCharacterSlot Slot { get { return m_slot; } }

		// Save
		public void Save()
		{
			// The save key is the slot's enum name, for example "CUSTOM_2", which is the same key
			// Load reads.
			string json = JsonUtility.ToJson(this);
			Game.Save.SetStringValue(m_slot.ToString(), json);
		}
		// State
		public void Init(CustomCharacterSlot slot)
		{
			// Load calls this again after deserialising, because the slot and both asset
			// dictionaries are NonSerialized and come back empty from JSON.
			m_slot = slot;
			// Init asset buckets
			m_sounds = new Dictionary<SoundType, AudioClip>();
			m_photos = new Dictionary<FaceType, Texture2D[]>();

			// Must run before any photo or sound file is written, since the file paths build on
			// m_basePath.
			CreateDirectory();
		}
		internal bool HasAllExpressionSounds()
		{
			// A sound type counts as present once it has a key, even if the stored clip is null.
			for (int i = 0; i < (int)SoundType.TOTAL; i++)
			{
				if (!m_sounds.ContainsKey((SoundType)i))
				{
					return false;
				}
			}
			return true;
		}
		internal bool HasAllExpressionPhotos()
		{
			for (int i = 0; i < (int)FaceType.TOTAL; i++)
			{
				if (!m_photos.ContainsKey((FaceType)i))
				{
					return false;
				}
			}
			return true;
		}
		internal bool HasExpressionPhoto(FaceType expression)
		{
			// True once frames for the expression were written or loaded, even if some frame
			// entries in its array are still null.
			if (!m_photos.ContainsKey(expression))
			{
				return false;
			}
			return true;
		}
		public static CharacterDefinition Load(CustomCharacterSlot slot)
		{
			// Returns null when the key is missing or empty or the JSON fails to parse; manager
			// Init then creates a blank definition for that slot.
			string json = Game.Save.GetStringValue(slot.ToString());
			if (json.NotNullOrEmpty())
			{
				try
				{
					CharacterDefinition def = JsonUtility.FromJson<CharacterDefinition>(json);
					def.Init(slot);
					return def;
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		internal string GetAccessoryBySlot(CustomAccessorySlot slot)
		{
			// Any value outside the three slots, such as TOTAL, logs an error and yields an empty
			// string rather than null.
			switch (slot)
			{
				case CustomAccessorySlot.ACCESSORY_TOP:
					return accessory0;
				case CustomAccessorySlot.ACCESSORY_MIDDLE:
					return accessory1;
				case CustomAccessorySlot.ACCESSORY_BOTTOM:
					return accessory2;
			}
			Debug.LogError("GetAccessoryBySlot Unknown Slot " + slot.ToString());
			return string.Empty;
		}

		internal void SetAccessoryBySlot(CustomAccessorySlot slot, string accessoryId)
		{
			switch (slot)
			{
				case CustomAccessorySlot.ACCESSORY_TOP:
					accessory0 = accessoryId;
					break;
				case CustomAccessorySlot.ACCESSORY_MIDDLE:
					accessory1 = accessoryId;
					break;
				case CustomAccessorySlot.ACCESSORY_BOTTOM:
					accessory2 = accessoryId;
					break;
				default:
					Debug.LogError("GetAccessoryBySlot Unknown Slot " + slot.ToString());
					break;
			}
		}
		internal Texture2D GetExpressionPhoto(FaceType expressionType, out PhotoMeta meta)
		{
			Texture2D[] texList;
			// Frames are picked in ping-pong order. With 3 frames, the index starting at 0 and the
			// direction at +1, successive calls return frames 1, 2, 1, 0, 1, 2, and the direction
			// flips on reaching the last or first frame.
			if (m_photos.TryGetValue(expressionType, out texList) && expressionType < FaceType.TOTAL)
			{
				meta = photoMeta[(int)expressionType];
				//Do the oscillation thingy
				m_photoPickIndex += m_photoPickDirection;
				if (m_photoPickIndex == texList.Length - 1)
				{
					m_photoPickDirection = -1;
				}
				else if (m_photoPickIndex == 0)
				{
					m_photoPickDirection = 1;
				}
				return texList[m_photoPickIndex];
			}
			// Default
			meta = Game.CustomCharacters.m_defaultMeta;
			return Game.CustomCharacters.m_defaultFace;
		}
		internal AudioClip GetExpressionSound(SoundType expressionType)
		{
			AudioClip ac;
			if (m_sounds.TryGetValue(expressionType, out ac))
			{
				return ac;
			}
			return null;
		}
		internal void SetExpressionSound(SoundType expressionType, AudioClip sound)
		{
			// Any previous clip for the type is destroyed before the new one is stored, and the
			// new clip is written straight to its wav file.
			AudioClip ac = null;
			if (m_sounds.TryGetValue(expressionType, out ac))
			{
				m_sounds[expressionType] = null;
				GameObject.Destroy(ac);
			}
			m_sounds[expressionType] = sound;
			SaveSound(expressionType, sound);
		}
		internal void WriteExpressionPhoto(FaceType expressionType, int frameIndex, Color[] pixels, int size)
		{
			// Only the upper bounds are checked. A reused frame texture keeps its existing size,
			// so pixels must match it, and nothing reaches the GPU until FinalisePhotos calls
			// Apply.
			if (expressionType < FaceType.TOTAL && frameIndex < NUM_FRAMES_PER_EXPRESSION)
			{
				Texture2D[] texList;
				if (!m_photos.TryGetValue(expressionType, out texList))
				{
					texList = new Texture2D[NUM_FRAMES_PER_EXPRESSION];
					m_photos[expressionType] = texList;
				}
				Texture2D tex = texList[frameIndex];
				if(tex.NotNull())
				{
					tex.SetPixels(pixels);
				}
				else
				{
					// New frames are size by size, RGB24, with no mipmaps.
					tex = new Texture2D(size, size, TextureFormat.RGB24, false);
					tex.SetPixels(pixels);
				}
				texList[frameIndex] = tex;
			}
		}
		internal void SetExpressionPhotoMeta(FaceType expressionType, int rotation, bool flipped)
		{
			if(expressionType < FaceType.TOTAL)
			{
				// Changes the in-memory meta only; it is persisted the next time Save runs, as
				// FinalisePhotos does at its end.
				this.photoMeta[(int)expressionType].Set(flipped, rotation);
			}
		}

		internal void FinalisePhotos()
		{
			// Each expression is levels-corrected, applied, written as PNG files and finally saved
			// as JSON, so photoMeta is stored together with the new photos. Every frame in an
			// expression's list is read, so each one must have been written first.
			for (int i = 0; i < (int)FaceType.TOTAL; i++)
			{
				Texture2D[] texList;
				if (m_photos.TryGetValue((FaceType)i, out texList))
				{
					// First tex is sample level
					int maxChannel = 0;
					int minChannel = 255;
					if (texList == null)
					{
						Debug.LogError("Textures is null somehow. Shouldnt be possible!");
						texList = new Texture2D[NUM_FRAMES_PER_EXPRESSION];
					}
					for (int j = 0; j < texList.Length; j++)
					{
						Texture2D tex = texList[j];
						Color32[] pixels = tex.GetPixels32();
						if (j == 0)
						{
							// Levels are sampled from frame 0 only and applied to every frame, so
							// all frames of one expression get the same correction.
							SampleLevels(pixels, tex.width, out minChannel, out maxChannel);
						}
						OptimisePhotoTex(pixels, minChannel, maxChannel);
						tex.SetPixels32(pixels);
						tex.Apply();
					}
					SavePhoto((FaceType)i, texList);
				}
				else
				{
					Debug.LogError("Didnt find expression record! Shouldnt happen");
				}
			}
			Save();
		}

		private void OptimisePhotoTex(Color32[] pixels, int min, int max)
		{
			int minChannel = min;
			// Linear stretch shared by all three channels. For example, with min 40 and max 200,
			// mul is 255/160, about 1.59: a channel of 120 becomes 127, 30 clamps to 0, and 220
			// clamps to 255.
			float mul = 255f / (max - min);
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i].r = (byte)((pixels[i].r - minChannel) * mul).Clamp(0, 255);
				pixels[i].g = (byte)((pixels[i].g - minChannel) * mul).Clamp(0, 255);
				pixels[i].b = (byte)((pixels[i].b - minChannel) * mul).Clamp(0, 255);
			}
		}
		private static void SampleLevels(Color32[] pixels, int width, out int minChannel, out int maxChannel)
		{
			// Samples only a centred disc whose diameter is 60% of the width, treating the image
			// as square. For width 100: circleWidth 60, rows 20 to 79, and the middle row spans x
			// 20 to 79. The top row has xDist 60, giving a half-width of 0 and no pixels.
			const float factor = 0.6f;
			int circleWidth = (int)(width * factor);
			int centreWidth = circleWidth >> 1;
			// The extremes start inverted, so the first sampled pixel replaces both of them.
			Color32 blackPoint = Color.white;
			Color32 whitePoint = Color.black;
			int centreX = width >> 1;
			int yStart = (width - circleWidth) >> 1;
			int circleWidthSQ = circleWidth * circleWidth;
			// Get black and white levels
			for (int y = 0; y < circleWidth; y++)
			{
				int row = y + yStart;
				// xDist is twice the row's distance from the centre and is compared with the full
				// diameter squared, then halved. This equals the usual radius formula for the
				// chord's half-width.
				float xDist = Mathf.Abs((y - centreWidth) << 1);
				int halfCircleX = (int)(Mathf.Sqrt(circleWidthSQ - xDist * xDist) * 0.5f);
				for (int x = centreX - halfCircleX; x < centreX + halfCircleX; x++)
				{
					Color32 threshold = pixels[(row * width) + x];
					if (threshold.r > whitePoint.r)
					{
						whitePoint.r = threshold.r;
					}
					if (threshold.g > whitePoint.g)
					{
						whitePoint.g = threshold.g;
					}
					if (threshold.b > whitePoint.b)
					{
						whitePoint.b = threshold.b;
					}
					if (threshold.r < blackPoint.r)
					{
						blackPoint.r = threshold.r;
					}
					if (threshold.g < blackPoint.g)
					{
						blackPoint.g = threshold.g;
					}
					if (threshold.b < blackPoint.b)
					{
						blackPoint.b = threshold.b;
					}
				}
			}
			// The lowest black channel and the highest white channel are chosen across r, g and b,
			// so one range stretches all channels alike and keeps their balance.
			minChannel = blackPoint.r;
			if (blackPoint.b < minChannel)
			{
				minChannel = blackPoint.b;
			}
			if (blackPoint.g < minChannel)
			{
				minChannel = blackPoint.g;
			}
			maxChannel = whitePoint.r;
			if (whitePoint.b > maxChannel)
			{
				maxChannel = whitePoint.b;
			}
			if (whitePoint.g > maxChannel)
			{
				maxChannel = whitePoint.g;
			}
		}
		private void SaveSound(SoundType expressionType, AudioClip sound)
		{
			string filename = GetFilePathSound(expressionType);
			SavWav.Save(filename, sound);
		}
		internal void SetCustomColour(Vector3 hsv)
		{
			// convert Original HSV to Range of 0 -> 1 for each
			hsv.z = hsv.z + 0.1f + (hsv.y * 0.15f);
			hsv.y = (hsv.y * 0.85f);
			// COLOUR LIGHT
			{	// offset from original
				Color whiteish = Color.HSVToRGB(hsv.x, hsv.y * 0.9f, hsv.z * 0.7f + 0.2f);
				m_bodyMat.SetColor(CUSTOM_MATERIAL_COLOUR_LIGHT, whiteish);
			}
			// COLOUR MID 1
			hsv = UIColorPicker.TweakHue(hsv);
			{
				Color midish = Color.HSVToRGB(hsv.x, hsv.y * 1.125f, hsv.z * 0.6f + 0.08f);
				m_bodyMat.SetColor(CUSTOM_MATERIAL_COLOUR_MID, midish);
			}
			// COLOUR DARK 2
			hsv = UIColorPicker.TweakHue(hsv);
			{
				Color darkish = Color.HSVToRGB(hsv.x, hsv.y * 1.4f, hsv.z * 0.3f);
				m_bodyMat.SetColor(CUSTOM_MATERIAL_COLOUR_DARK, darkish);
			}
		}
		internal Color GetLightColor()
		{
			return m_bodyMat.GetColor(CUSTOM_MATERIAL_COLOUR_LIGHT);
		}
		internal Color GetMidColor()
		{
			return m_bodyMat.GetColor(CUSTOM_MATERIAL_COLOUR_MID);
		}
		internal Color GetDarkColor()
		{
			return m_bodyMat.GetColor(CUSTOM_MATERIAL_COLOUR_DARK);
		}

		// State
		private void CreateDirectory()
		{
			if (m_basePath==null)
			{
				// Built once, with a trailing slash that the photo and sound path formats rely on.
				m_basePath = string.Format("{0}/customChar/", Application.persistentDataPath);
			}
			Directory.CreateDirectory(m_basePath);
		}
		private void SavePhoto(FaceType expressionType, Texture2D[] tex)
		{
			for (int i = 0; i < tex.Length; i++)
			{
				string filename = GetFilePathPhoto(expressionType, i);
				// One PNG is written per frame, overwriting any earlier file of the same name.
				File.WriteAllBytes(filename, tex[i].EncodeToPNG());
			}
		}
		internal void LoadAssets()
		{
			for (int i = 0; i < (int)FaceType.TOTAL; i++)
			{
				// Entries that are null skip photo loading. A list is stored when at least one
				// frame file exists, and missing frames stay null.
				if (i < photoMeta.Length && photoMeta[i] != null)
				{
					Texture2D[] texList = new Texture2D[NUM_FRAMES_PER_EXPRESSION];
					bool wasLoaded = false;
					for (int j = 0; j < NUM_FRAMES_PER_EXPRESSION; j++)
					{
						string filename = GetFilePathPhoto((FaceType)i, j);
						if (File.Exists(filename))
						{
							byte[] pngBytes = File.ReadAllBytes(filename);
							// The 2x2 texture is a placeholder; LoadImage resizes it to the PNG's
							// dimensions.
							Texture2D tex = new Texture2D(2, 2);
							tex.LoadImage(pngBytes);
							texList[j] = tex;
							wasLoaded = true;
						}
					}
					if (wasLoaded)
					{
						m_photos[(FaceType)i] = texList;
					}
				}
			}
			for (int i = 0; i < (int)SoundType.TOTAL; i++)
			{
				string filename = GetFilePathSound((SoundType)i);
				if (File.Exists(filename))
				{
					AudioClip ac = null;
					try
					{
						// A wav that fails to parse is skipped silently, leaving that sound type
						// absent.
						ac = WavUtility.ToAudioClip(filename);
					}
					catch(System.Exception) { }
					if (ac != null)
					{
						m_sounds[(SoundType)i] = ac;
					}
				}
			}
			// Materials are created fresh on each call from the manager's shaders, so
			// Game.CustomCharacters and its shaders must already be set up.
			m_bodyMat = new Material(Game.CustomCharacters.CustomShaderBody);
			m_faceMatStatic = new Material(Game.CustomCharacters.CustomShaderFaceStatic);
			m_faceMatLive = new Material(Game.CustomCharacters.CustomShaderFaceLive);
			SetCustomColour(colour);
			if (photoMeta.IsNull())
			{
				photoMeta = new PhotoMeta[(int)FaceType.TOTAL];
			}
			for (int i = 0; i < photoMeta.Length; i++)
			{
				if (photoMeta[i].IsNull())
				{
					photoMeta[i] = new PhotoMeta();
				}
			}
			// Must come after the photoMeta fill above, because it reads the expression's meta.
			SetStaticFaceExpression(FaceType.IDLE0);
		}
		private string GetFilePathPhoto(FaceType expressionType, int animationFrame)
		{
			// For example, slot CUSTOM_1, expression DIE and frame 2 give "photo1_3_2.png", and
			// slot 0 with VOCAL2 gives "sound0_2.wav" from the method below.
			return string.Format("{0}photo{1}_{2}_{3}.png", m_basePath, (int)m_slot, (int)expressionType, animationFrame);
		}
		private string GetFilePathSound(SoundType expressionType)
		{
			return string.Format("{0}sound{1}_{2}.wav", m_basePath, (int)m_slot, (int)expressionType);
		}

		private Vector4 GetTextureTransform(Vector2 scale, float rotationDegrees)
		{
			// Packs a scaled 2x2 rotation matrix row by row into x, y, z and w. At 0 degrees with
			// scale 2 this gives (2, 0, 0, 2).
			float rot = rotationDegrees.ToRadians();
			return new Vector4(scale.x * Mathf.Cos(rot), scale.x * -Mathf.Sin(rot), scale.y * Mathf.Sin(rot), scale.y * Mathf.Cos(rot));
		}

		internal void SetLiveFaceParams(float aspect, float zoom, float camRotation)
		{
			// The zoom is inverted before it becomes the matrix scale, so a zoom of 2 is written
			// as 0.5.
			zoom = 1f / zoom;
			Vector4 transform = GetTextureTransform(new Vector2(zoom, zoom), camRotation);
			MaterialFaceLive.SetFloat(CUSTOM_MATERIAL_ASPECT, aspect);
			MaterialFaceLive.SetVector(CUSTOM_MATERIAL_ROTATION, transform);
		}

		internal void SetStaticFaceExpression(FaceType expression)
		{
			PhotoMeta meta;
			MaterialFaceStatic.SetTexture(CUSTOM_MATERIAL_TEXTURE, GetExpressionPhoto(expression, out meta));
			Vector4 transform = GetTextureTransform(new Vector2(1f, 1f), meta.Rotation);
			MaterialFaceStatic.SetVector(CUSTOM_MATERIAL_ROTATION, transform);

			// The flip is encoded as a negative value in the same _InputAspect property that the
			// live face uses for its aspect ratio.
			float aspect = meta.Flipped ? -1f : 1f;
			MaterialFaceStatic.SetFloat(CUSTOM_MATERIAL_ASPECT, aspect);
		}
		internal void SetStaticFaceOffset(Vector2 offset)
		{
			MaterialFaceStatic.SetVector(CUSTOM_MATERIAL_UV_OFFSET, new Vector4(offset.x, offset.y));
		}
		internal void SetLiveTexture(Texture liveTex)
		{
			MaterialFaceLive.SetTexture(CUSTOM_MATERIAL_TEXTURE, liveTex);
		}
		public void SetSpecificTexture(Texture tex)
		{
			// Writes the manager's single shared material, not a per-character one.
			Game.CustomCharacters.SetSpecificTexture(tex);
		}
		internal void ClearAndDeleteAssets()
		{
			// Deletes every frame and wav file for this slot and destroys the in-memory textures
			// and clips. The JSON save and photoMeta are left as they are, and later photo lookups
			// fall back to the default face.
			for (int i = 0; i < (int)FaceType.TOTAL; i++)
			{
				for (int j = 0; j < NUM_FRAMES_PER_EXPRESSION; j++)
				{
					string filename = GetFilePathPhoto((FaceType)i, j);
					if (File.Exists(filename))
					{
						File.Delete(filename);
					}
				}
			}
			foreach (KeyValuePair<FaceType, Texture2D[]> texList in m_photos)
			{
				if (texList.Value != null)
				{
					for (int j = 0; j < NUM_FRAMES_PER_EXPRESSION; j++)
					{
						GameObject.Destroy(texList.Value[j]);
					}
				}
			}
			m_photos.Clear();

			for (int i = 0; i < (int)SoundType.TOTAL; i++)
			{
				string filename = GetFilePathSound((SoundType)i);
				if (File.Exists(filename))
				{
					File.Delete(filename);
				}
			}
			foreach (KeyValuePair<SoundType, AudioClip> ac in m_sounds)
			{
				if (ac.Value != null)
				{
					GameObject.Destroy(ac.Value);
				}
			}
			m_sounds.Clear();
		}
		/// <summary>
		/// Returns the clip length in seconds, not adjusted for pitch, or 0 when the type has no
		/// clip.
		/// </summary>
		internal float PlayExpressionSound(SoundType sound)
		{
			AudioClip ac = GetExpressionSound(sound);
			if (ac != null)
			{
				Game.CustomCharacters.PlayCustomCharacterSound(m_slot, ac, Game.CustomCharacters.GetPitchShift(sound));
				return ac.length;
			}
			return 0f;
		}
		/// <summary>
		/// Rotation in degrees (passed to GetTextureTransform) and a mirror flag for one
		/// expression. The fields are private but serialised, and Set is their only writer.
		/// </summary>
		[Serializable]
		public class PhotoMeta
		{
			[SerializeField]
			private bool flipped;
			[SerializeField]
			private int rotation;

			internal PhotoMeta()
			{
				Set(false, 0);
			}
			public bool Flipped
			{
				get
				{
					return flipped;
				}
			}
			public int Rotation
			{
				get
				{
					return rotation;
				}
			}
			internal void Set(bool flip, int rot)
			{
				flipped = flip;
				rotation = rot;
			}
		}
	}

	// Accessories
	public enum AccessorySet
	{
		/// <summary>
		/// InitAccessorySlots walks the sets in this order, so each slot's list is grouped by set
		/// and then follows catalogue order within a set.
		/// </summary>
		ORIGINAL = 0,
		HAIR_AND_GLASSES,
		CULTURES,
		TOTAL
	}

	/// <summary>
	/// A catalogue entry from the inspector list. The unlock state is an int in Game.Save under the
	/// item id (above 0 means unlocked), cached in m_isUnlocked by Init.
	/// </summary>
	[Serializable]
	public class CustomAccessoryItem
	{
		[SerializeField]
		private string m_itemId;
		[SerializeField]
		private CharacterTemplate.OccurenceType m_occurence;
		[SerializeField]
		private AccessorySet m_set;
		[SerializeField]
		private CustomAccessorySlot m_slot;
		/// <summary>
		/// Not serialised by Unity, since it is private without SerializeField; it is filled on the
		/// first Load.
		/// </summary>
		private string m_path;
		[NonSerialized]	// only valid within the same session
		private bool m_isUnlocked;

		public CustomAccessoryItem(string id, CharacterTemplate.OccurenceType occur, CustomAccessorySlot slot, AccessorySet set)
		{
			m_set = set;
			m_itemId = id;
			m_occurence = occur;
			m_slot = slot;
		}
		public CharacterTemplate.OccurenceType Occurence { get { return m_occurence; } }
		public AccessorySet Set { get { return m_set; } }
		public bool IsLoaded()
		{
			return false;
		}
		public string Id { get { return m_itemId; } }
		private string GetPath()
		{
			// For example, a middle-slot item gives "Accessories/Mid/" followed by its id.
			return string.Format("{0}/{1}/{2}", ACCESSORIES_PATH, CustomAccessorySlotPath[(int)m_slot], m_itemId);
		}

		internal CustomAccessory Load()
		{
			if (m_path.IsNullOrEmpty())
			{
				m_path = GetPath();
			}
			// Resources.Load returns null when no asset of that type exists at the path.
			return Resources.Load<CustomAccessory>(m_path);
		}
		public CustomAccessorySlot Slot { get { return m_slot; } }
		internal bool IsUnlocked()
		{
			return m_isUnlocked;
		}
		public void Init()
		{
			m_isUnlocked = Game.Save.GetIntValue(Id) > 0;
		}
		internal void Unlock()
		{
			m_isUnlocked = true;
			Game.Save.SetIntValue(Id, 1);
		}
		internal void ClearSave()
		{
			Game.Save.SetIntValue(Id, 0);
			m_isUnlocked = false;
		}
	}

	/// <summary>
	/// Frame count per expression, used for write bounds, load loops, file names and deletion.
	/// </summary>
	public const int NUM_FRAMES_PER_EXPRESSION = 3;
	[SerializeField]
	private Texture2D m_defaultFace;
	public const string ACCESSORIES_PATH = "Accessories";
	public static string[] CustomAccessorySlotPath = { "Top", "Mid", "Bottom" };
	/// <summary>
	/// Entry i is the unlocked-accessory count needed to unlock custom slot i. Slots beyond the
	/// array's length are never unlocked by accessories.
	/// </summary>
	[SerializeField]
	[Comment("Accessories required to unlock each slot")]
	private int[] m_accessoriesRequired;
	// First N items are the starting items, regardless of set they are in.
	[SerializeField]
	[Comment("The first x accessories will be the ones we start with")]
	private int m_startingAccessoriesPerSlot = 2;
	[NonSerialized]
	private CharacterDefinition[] m_characterDefinitions = new CharacterDefinition[(int)CustomCharacterSlot.TOTAL_SLOTS];
	[NonSerialized]
	private CharacterTemplate[] m_customTemplates = new CharacterTemplate[(int)CustomCharacterSlot.TOTAL_SLOTS];
	[NonSerialized]
	private AudioSource[] m_characterAudioSources;
	[SerializeField]
	private List<CustomAccessoryItem> m_accessoryItems;
	/// <summary>
	/// Rebuilt from the save by InitAccessorySlots. m_accessoriesUnlocked counts unlocked items
	/// across all slots and is bumped by UnlockAccessoryInternal.
	/// </summary>
	[NonSerialized]
	private List<CustomAccessoryItem>[] m_accessoriesBySlot = new List<CustomAccessoryItem>[(int)CustomAccessorySlot.TOTAL];
	[NonSerialized]
	private int m_accessoriesUnlocked;
	[SerializeField]
	private Shader m_customShaderBody;
	[SerializeField]
	private Shader m_customShaderFaceLive;
	[SerializeField]
	private Shader m_customShaderFaceStatic;
	[SerializeField]
	private EntityPool m_customSpritePool;
	[SerializeField]
	private EntityPool m_customLimbPool;
	private const string OBJECT_PREFIX_COLOURED = "col";
	private Material m_materialSpecificTexture;
	private bool m_needToDoCustomIntro;
	[SerializeField]
	private RandomRange m_pitchShiftRange;
	[SerializeField]
	private float m_pitchShiftSuperHigh = 2.4f;
	[SerializeField]
	private RandomRange m_volumeShiftRange;
	/// <summary>
	/// Per-slot bundle size, so GetTotalAccessoriesInBundle gives 3 × 15 = 45.
	/// </summary>
	private int NUM_ACCESSORIES_IN_BUNDLE = 15;
	private const string SPECIFIC_TEX_MATERIAL_TEXTURE = "_MainTex";
	[SerializeField]
	private CharacterDefinition.PhotoMeta m_defaultMeta = new CharacterDefinition.PhotoMeta();

	public CustomCharacterManager()
	{
	}

	public Limb SpawnLimb(Rigidbody2D attachBody, Transform attachTransform, CharacterTemplateLimb limbTemplate)
	{
		// The as-cast gives null if the pool returns nothing or a non-Limb, and null is then
		// returned. Otherwise the limb is parented and jointed before its template is applied.
		Limb limb = m_customLimbPool.Spawn() as Limb;
		if (limb.NotNull())
		{
			limb.InitSimple();
			limb.Transform.SetParent(attachTransform);
			limb.Joint.connectedBody = attachBody;
			limb.InitTemplate(limbTemplate);
			return limb;
		}
		return null;
	}
	public CharacterSprite SpawnSprite(Transform attachPoint, SpriteTemplate template)
	{
		// The sprite takes the attach point's layer and the game's sprite material, and is
		// body-coloured only when its template name starts with "col".
		CharacterSprite cs = m_customSpritePool.Spawn() as CharacterSprite;
		if (cs.NotNull())
		{
			cs.InitSimple();
			cs.Transform.SetParent(attachPoint);
			cs.Transform.SetLayerOnAllChildren(attachPoint.gameObject.layer);
			template.ApplyTo(cs.Transform, false);
			cs.SpriteRenderer.material = Game.Instance.SpriteMaterial;
			cs.SetIsBodyColoured(template.Name.ComparePrefix(OBJECT_PREFIX_COLOURED));
			return cs;
		}
		return null;
	}
	public Shader CustomShaderBody { get { return m_customShaderBody; } }
	public Shader CustomShaderFaceLive { get { return m_customShaderFaceLive; } }
	public Shader CustomShaderFaceStatic { get { return m_customShaderFaceStatic; } }
	/// <summary>
	/// Must precede Init and any accessory query, because InitAccessorySlots clears these lists and
	/// so needs them to exist.
	/// </summary>
	public void PreInit()
	{
		// Set up empty accessory slot lists
		for (int i = 0; i < (int)CustomAccessorySlot.TOTAL; i++)
		{
			m_accessoriesBySlot[i] = new List<CustomAccessoryItem>();
		}
		InitAccessorySlots();
	}
	public void Init()
	{
		// Set up and load the assets from expected places
		m_customSpritePool.Init(new GameObject("spritePool").transform);
		m_customLimbPool.Init(new GameObject("limbPool").transform);
		for (int i = 0; i < (int)CustomCharacterSlot.TOTAL_SLOTS; i++)
		{
			// A slot whose saved JSON is missing or unreadable gets a blank definition, and
			// LoadAssets then builds materials for every slot.
			m_characterDefinitions[i] = CharacterDefinition.Load((CustomCharacterSlot)i);
			if (m_characterDefinitions[i].IsNull())
			{
				m_characterDefinitions[i] = new CharacterDefinition((CustomCharacterSlot)i);
			}
			m_characterDefinitions[i].LoadAssets();
		}
		// Cache custom character templates so they can be unlocked when a certain accessory count is reached
		List<EntityTemplateBase> characterTemplates = Game.Entities.GetTemplateList("characterCustom");
		foreach (EntityTemplateBase characterTemplate in characterTemplates)
		{
			CharacterTemplate ct = characterTemplate as CharacterTemplate;
			// Templates whose slot is below TOTAL_SLOTS get linked and stored by slot, with a
			// later template overwriting an earlier one in the same slot.
			// UnlockCustomCharactersByAccessories and GetNumLockedCustoms read every entry, so
			// each slot is expected to receive one.
			if (ct.GetCustomSlot() < CustomCharacterSlot.TOTAL_SLOTS)
			{
				// Assign-path for custom-looking templates
				ct.SetCustomDefinition(GetDefinitionBySlot(ct.GetCustomSlot()));
				{
					int lifetimeWins = Game.Save.GetIntValue(characterTemplate.Id);
					// Unlock bits are restored from the save under the template's id.
					ct.SetUnlockBits(lifetimeWins);
				}
				m_customTemplates[(int)ct.GetCustomSlot()] = ct;
			}
			else
			{
				ct.SetCustomDefinition(null);
			}
		}

		// account for upgrading by checking costume unlocks
		UnlockCustomCharactersByAccessories(false);

		// Prepare to play sounds back with a source per custom character
		GameObject audioSourceObj = new GameObject("customAudioSources");
		// One source per slot index, so a new sound for a slot replaces only that slot's playing
		// clip.
		m_characterAudioSources = new AudioSource[4];
		for (int i = 0; i < m_characterAudioSources.Length; i++)
		{
			m_characterAudioSources[i] = audioSourceObj.AddComponent<AudioSource>();
		}

		// Prepare to use the camera texture to render our faces
		m_materialSpecificTexture = new Material(CustomShaderFaceStatic);
		SetSpecificTexture(m_defaultFace);
	}
	private void InitAccessorySlots()
	{
		// Recomputes everything from the save. Counts and lists are cleared, then each item
		// reloads its unlock flag and joins its slot's list. Items whose set is not below TOTAL
		// are never listed or counted. For example, Top items A (set 1) and B (set 0) are listed
		// as [B, A].
		m_accessoriesUnlocked = 0;
		for (int i = 0; i < (int)CustomAccessorySlot.TOTAL; i++)
		{
			m_accessoriesBySlot[i].Clear();
		}
		for (int set = 0; set < (int)AccessorySet.TOTAL; set++)
		{
			for (int i = 0; i < m_accessoryItems.Count; i++)
			{
				// Filter by set
				if((int)m_accessoryItems[i].Set == set)
				{
					CustomAccessoryItem acc = m_accessoryItems[i];
					acc.Init();
					m_accessoriesBySlot[(int)acc.Slot].Add(acc);
					if (acc.IsUnlocked())
					{
						m_accessoriesUnlocked++;
					}
				}
			}
		}
	}
	internal void DEBUG_UnlockAllCustomAccessories()
	{
		for (int i = 0; i < m_accessoryItems.Count; i++)
		{
			if (!m_accessoryItems[i].IsUnlocked())
			{
				// Passes fromCloud as true, so no backend report is made per item, and each unlock
				// still rebuilds the lists.
				UnlockAccessory(m_accessoryItems[i].Id, true);
			}
		}
	}
	internal bool UnlockAccessory(string itemId, bool fromCloud = false)
	{
		// Returns false for unknown or already unlocked ids. Only local unlocks are reported to
		// the backend, and each success rebuilds the lists and re-checks custom characters.
		if (UnlockAccessoryInternal(itemId, fromCloud))
		{
			if (!fromCloud)
			{
				Game.Backend.WinItem(itemId, null);
			}
			InitAccessorySlots();
			UnlockCustomCharactersByAccessories(false);
			return true;
		}
		return false;
	}

	private bool UnlockAccessoryInternal(string itemId, bool fromCloud)
	{
		// Saves the unlock and bumps the count but leaves the lists and characters alone, so batch
		// callers rebuild once at the end.
		CustomAccessoryItem itemRef = GetAccessoryItem(itemId);
		if (itemRef.NotNull() && !itemRef.IsUnlocked())
		{
			itemRef.Unlock();
			m_accessoriesUnlocked++;
			return true;
		}
		return false;
	}
	internal CharacterDefinition GetDefinitionBySlot(CustomCharacterSlot slotIndex)
	{
		if (m_characterDefinitions.InRange((int)slotIndex))
		{
			return m_characterDefinitions[(int)slotIndex];
		}
		return null;
	}
	internal int UnlockCustomCharactersByAccessories(bool fromCloud)
	{
		int numUnlocked = 0;
		for (int i = 0; i < m_customTemplates.Length; i++)
		{
			// A template with zero unlock bits counts as locked. For example, with thresholds [6,
			// 15, 30, 45] and 16 unlocked, locked slots 0 and 1 are unlocked; the method returns
			// how many were newly unlocked.
			if ((m_customTemplates[i].GetUnlockBits() == 0) && i < m_accessoriesRequired.Length && m_accessoriesUnlocked >= m_accessoriesRequired[i])
			{
				Game.Inventory.UnlockCharacter(m_customTemplates[i], fromCloud, 1); // the reward for a custom character wint is 1 bit
				++numUnlocked;
			}
		}
		return numUnlocked;
	}
	internal void UnlockStartingAccessories()
	{
		BackendManager.InventorySync inventorySync = new BackendManager.InventorySync();
		 
		// The starting grants are collected into one backend sync instead of one call per item.
		List<CustomAccessoryItem> unlockedItems = new List<CustomAccessoryItem>(m_startingAccessoriesPerSlot * 3);
		int numUnlocked = 0;

		List<CustomAccessoryItem> lockedItems = new List<CustomAccessoryItem>(10);
		// Unlock a set amount for each slot, ignoring type
		for (int slotIndex = 0; slotIndex < m_accessoriesBySlot.Length; slotIndex++)
		{
			// Reset each time
			lockedItems.Clear();
			// Returns the slot's unlocked count and appends that slot's locked items for the
			// random pick.
			int numUnlockedForSlot = CountUnlockedAccessories((CustomAccessorySlot)slotIndex, ref lockedItems);
			Utils.ShuffleList(ref lockedItems);

			// Tops each slot up to the target. For example, with 2 per slot and 1 already unlocked
			// in Top, one random locked Top item is granted; a slot that already meets the target
			// gets none.
			for (int itemIndex = 0; itemIndex < lockedItems.Count && itemIndex < m_startingAccessoriesPerSlot - numUnlockedForSlot; itemIndex++)
			{
				CustomAccessoryItem acc = lockedItems[itemIndex];
				if (UnlockAccessoryInternal(acc.Id, true))
				{
					numUnlocked++;
					inventorySync.newItems.Add(new BackendManager.InventorySync.Item() { id = acc.Id, customData = null });
				}
			}
		}

		InitAccessorySlots();
		UnlockCustomCharactersByAccessories(false);
		Game.UI.Customize.SetNumStartingAccessoriesGiven(numUnlocked);
		Game.Backend.WinItemsMultiple(inventorySync);
	}

	private CustomAccessoryItem GetNextAccessoryItem(CustomAccessorySlot slot, string accessoryId, bool forward)
	{
		if (slot >= 0 && slot < CustomAccessorySlot.TOTAL)
		{
			// Position stack.Count stands for "no accessory", so cycling passes through an empty
			// slot. A null or empty id, or an id not in the list, starts from that position.
			int offset = !forward ? -1 : 1;
			List<CustomAccessoryItem> stack = m_accessoriesBySlot[(int)slot];
			int idx = stack.Count;
			if (accessoryId.NotNullOrEmpty())
			{
				// Find current
				idx = GetAccessoryIndex(stack, accessoryId);

				if (idx >= stack.Count)
				{
					Debug.LogError("Couldn't find current accessory " + accessoryId + ". Might want to UpdateCustomAccessories");
				}
			}
			do
			{
				// Wrapping over Count + 1 positions lets the index land on the "none" position,
				// where the loop stops. For example, with 3 items of which 0 and 2 are unlocked,
				// moving forward from item 2 gives none, and moving forward again gives item 0.
				idx = (idx + offset).Wrap(0, stack.Count + 1);

			} while (idx < stack.Count && !stack[idx].IsUnlocked());

			return idx >= stack.Count ? null : stack[idx];
		}
		return null;
	}

	// Can go into null, indicating no accoutrement is to be in the slot.
	internal CustomAccessory GetAccessoryNext(CustomAccessorySlot slot, string accessoryId, bool forward)
	{
		CustomAccessoryItem it = GetNextAccessoryItem(slot, accessoryId, forward);
		if (it.NotNull())
		{
			return it.Load();
		}
		return null;
	}

	internal void ReleaseUnusedAssets()
	{
		// Prompt unity to release all assets that arent in use anymore.
		// Used when exiting character customisation
		Resources.UnloadUnusedAssets();
	}

	public CustomAccessoryItem GetAccessoryItem(string id)
	{
		for (int i = 0; i < m_accessoryItems.Count; i++)
		{
			if (id == m_accessoryItems[i].Id)
			{
				return m_accessoryItems[i];
			}
		}
		return null;
	}
	public CustomAccessory GetAccessory(string id)
	{
		CustomAccessoryItem item = GetAccessoryItem(id);
		if (item.NotNull())
		{
			return item.Load();
		}
		return null;
	}
	/// <summary>
	/// Returns list.Count when the id is absent, matching the "none" position used by
	/// GetNextAccessoryItem.
	/// </summary>
	public int GetAccessoryIndex(List<CustomAccessoryItem> list, string id)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (id == list[i].Id)
			{
				return i;
			}
		}
		return list.Count;
	}
	public bool NeedToDoCustomIntro()
	{
		// The intro is needed once at least one accessory is unlocked and the DONE_CUSTOMIZE
		// tutorial event isn't registered yet.
		bool needToCheckTut = m_accessoriesUnlocked > 0 && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE);
		return needToCheckTut;
	}
	internal int GetNumLockedAccessories()
	{
		return m_accessoryItems.Count - m_accessoriesUnlocked;
	}
	internal int GetNumUnlockedAccessories()
	{
		return m_accessoriesUnlocked;
	}
	private int CountUnlockedAccessories(CustomAccessorySlot customAccessorySlot, ref List<CustomAccessoryItem> lockedItems)
	{
		int locked = 0;
		List<CustomAccessoryItem> stack = m_accessoriesBySlot[(int)customAccessorySlot];
		for (int i = 0; i < stack.Count; i++)
		{
			if (stack[i].IsUnlocked())
			{
				locked++;
			}
			else
			{
				lockedItems.Add(stack[i]);
			}
		}
		return locked;
	}
	internal int GetNumStartingAccessories()
	{
		// The hard-coded 3 equals the number of accessory slots, which HasGotStartingAccessories
		// reads as m_accessoriesBySlot.Length.
		return m_startingAccessoriesPerSlot * 3;	// 3 being the slot count
	}
	internal bool HasAccessories()
	{
		return m_accessoriesUnlocked > 0;
	}
	internal int GetAccessoriesRequiredForNextCustom(out CustomCharacterSlot nextSlot)
	{
		nextSlot = CustomCharacterSlot.TOTAL_SLOTS;
		// Returns the first threshold above the current count. For example, with [6, 15, 30] and
		// 10 unlocked it returns 15 with CUSTOM_1; when every threshold is met it returns -1 with
		// TOTAL_SLOTS.
		for (int i = 0; i < m_accessoriesRequired.Length; i++)
		{
			if (m_accessoriesUnlocked < m_accessoriesRequired[i])
			{
				nextSlot = (CustomCharacterSlot)i;
				return m_accessoriesRequired[i];
			}
		}
		return -1;
	}
	internal int GetAccessoriesRequiredForSlot(CustomCharacterSlot slot)
	{
		if (m_accessoriesRequired.InRange((int)slot))
		{
			return m_accessoriesRequired[(int)slot];
		}
		return -1;
	}
	internal int GetNumCustomSlots()
	{
		return (int)CustomCharacterSlot.TOTAL_SLOTS;
	}
	internal float GetFractionOfAccessoriesUnlocked()
	{
		return (float)m_accessoriesUnlocked / (float)m_accessoryItems.Count;
	}
	/// <summary>
	/// Appends locked NORMAL-occurrence items without clearing the caller's list first.
	/// </summary>
	internal void GetPrizeWinnableAccessories(List<CustomAccessoryItem> winnable)
	{
		for (int i = 0; i < m_accessoryItems.Count; i++)
		{
			if (!m_accessoryItems[i].IsUnlocked() && m_accessoryItems[i].Occurence == CharacterTemplate.OccurenceType.NORMAL)
			{
				winnable.Add(m_accessoryItems[i]);
			}
		}
	}

	public string GetCustomSetName()
	{
		string name = Game.Save.GetStringValue(GameSave.KeyString.CUSTOM_SET_NAME);
		if (name.NotNullOrEmpty())
		{
			return name;
		}
		// Falls back to the localised default name when no name has been saved.
		return StringTable.Localise("GAME/CUSTOMIZE_DEFAULT_SET_NAME");
	}
	public void SetCustomSetName(string name)
	{
		Game.Save.SetStringValue(GameSave.KeyString.CUSTOM_SET_NAME, name);
	}

	internal bool IsModeUnlocked()
	{
		return HasAccessories() && Game.Inventory.IsCharacterUnlocked("custom0");
	}

	internal void SyncAccessoriesFromCloud(List<ItemInstance> items, BackendManager.InventorySync inventorySync, bool clearExisting)
	{
		// clearExisting wipes local unlocks first so the cloud list wins; otherwise local and
		// cloud unlocks are merged.
		if(clearExisting)
		{
			ClearSaved();
		}
		if (items.NotNull())
		{
			// have to reconsile what has been added
			List<CustomAccessoryItem> notFoundItemsRef = new List<CustomAccessoryItem>(m_accessoryItems.Count);
			for (int i = 0; i < m_accessoryItems.Count; i++)
			{
				if (m_accessoryItems[i].IsUnlocked())
				{
					notFoundItemsRef.Add(m_accessoryItems[i]);
				}
			}
			for (int playfabIterator = 0; playfabIterator < items.Count; playfabIterator++)
			{
				ItemInstance ii = items[playfabIterator];
				// Only items of class "acc" are treated as accessories; other cloud items are
				// ignored.
				if (ii.ItemClass == "acc")
				{
					// does this exist in our record?
					CustomAccessoryItem accRef = GetAccessoryItem(ii.ItemId);
					if (accRef.NotNull())
					{
						if (UnlockAccessoryInternal(accRef.Id, true))
						{
							Debug.Log("CloudSync Local Unlocked Accessory" + accRef.Id);
						}
						// Remove from list of now inconsequential items
						for (int i = 0; i < notFoundItemsRef.Count; i++)
						{
							CustomAccessoryItem cai = notFoundItemsRef[i];
							if (cai == accRef)
							{
								notFoundItemsRef.RemoveAt(i);
								break;
							}
						}
					}
				}
			}
			// Only add leftover records we dont have to save bandwidth
			for (int i = 0; i < notFoundItemsRef.Count; i++)
			{
				inventorySync.newItems.Add(new BackendManager.InventorySync.Item() { id = notFoundItemsRef[i].Id, customData = null });
			}
		}
	}
	private void ClearSaved()
	{
		for(int i = 0; i < m_accessoryItems.Count; i++)
		{
			CustomAccessoryItem acc = m_accessoryItems[i];
			acc.ClearSave();
		}
		m_accessoriesUnlocked = 0;
	}

	internal int ApplyCustomSolleviaBundle()
	{
		// Each slot tries the first NUM_ACCESSORIES_IN_BUNDLE entries of its list in
		// set-then-catalogue order. Owned items fail UnlockAccessoryInternal and are skipped, and
		// only slots below 15 unlocked are visited.
		BackendManager.InventorySync inventorySync = new BackendManager.InventorySync();
		int numUnlocked = 0;
		// Unlock the top N items for each slot we dont already own
		for (int slotIndex = 0; slotIndex < m_accessoriesBySlot.Length; slotIndex++)
		{
			List<CustomAccessoryItem> lockedItems = new List<CustomAccessoryItem>();
			int alreadyUnlockedForSlot = CountUnlockedAccessories((CustomAccessorySlot)slotIndex, ref lockedItems);
			if (alreadyUnlockedForSlot < NUM_ACCESSORIES_IN_BUNDLE)
			{
				// Is there room for more? Since the lists will have been created from catalog order, latest item added to the list is the highest (last in the catalog)
				for (int i = 0; i < m_accessoriesBySlot[slotIndex].Count && i < NUM_ACCESSORIES_IN_BUNDLE; i++)
				{
					if (UnlockAccessoryInternal(m_accessoriesBySlot[slotIndex][i].Id, true))
					{
						inventorySync.newItems.Add(new BackendManager.InventorySync.Item() { id = m_accessoriesBySlot[slotIndex][i].Id, customData = null });
						alreadyUnlockedForSlot++;
						// Stops early when the running total plus this slot's count reaches
						// GetTotalAccessoriesInBundle (45).
						if(numUnlocked + alreadyUnlockedForSlot >= GetTotalAccessoriesInBundle())
						{
							break;
						}
					}
				}
			}
			// Adds the slot's whole unlocked count, including items owned before, so the return
			// value counts owned plus granted items.
			numUnlocked += alreadyUnlockedForSlot;
		}

		InitAccessorySlots();
		UnlockCustomCharactersByAccessories(false);
		Game.Backend.WinItemsMultiple(inventorySync);
		return numUnlocked;
	}

	internal int GetNumLockedCustoms()
	{
		int locked = 0;
		for (int i = 0; i < m_customTemplates.Length; i++)
		{
			// Counts the slots whose template has no unlock bits.
			if ((m_customTemplates[i].GetUnlockBits() == 0))
			{
				locked++;
			}
		}
		return locked;
	}
	internal bool IsCustomUnlocked(string character)
	{
		for (int i = 0; i < m_customTemplates.Length; i++)
		{
			// Matches on the template's m_name; a name not found returns false.
			if (m_customTemplates[i].m_name == character)
			{
				return m_customTemplates[i].GetUnlockBits() != 0;
			}
		}
		return false;
	}
	internal float GetVolumeShift()
	{
		return m_volumeShiftRange.GetValue();
	}

	internal float GetPitchShift(SoundType sound)
	{
		switch (sound)
		{
			case SoundType.VOCAL0:
			case SoundType.VOCAL2:
			default: return m_pitchShiftRange.GetValue();
			// DIE uses the random range 95% of the time and the fixed super-high pitch (2.4 by
			// default) otherwise; every other type uses the range.
			case SoundType.DIE: return UnityEngine.Random.Range(0f,1f) < 0.95f ? m_pitchShiftRange.GetValue() : m_pitchShiftSuperHigh;
		}
	}
	private void PlayCustomCharacterSound(CustomCharacterSlot slot, AudioClip clip, float pitch)
	{
		// Volume is drawn from its range on every call. The sound is skipped when SFX is disabled
		// or the slot is not a real one, and assigning a new clip and playing restarts that slot's
		// source.
		float volume = m_volumeShiftRange.GetValue();
		if (Sound.IsSFXEnabled() && slot < CustomCharacterSlot.TOTAL_SLOTS)
		{
			int index = (int)slot;
			m_characterAudioSources[index].clip = clip;
			m_characterAudioSources[index].pitch = pitch;
			m_characterAudioSources[index].volume = volume;
			m_characterAudioSources[index].Play();
		}
	}

	public Material MaterialSetTexture { get { return m_materialSpecificTexture; } }
	public void SetSpecificTexture(Texture tex)
	{
		m_materialSpecificTexture.SetTexture(SPECIFIC_TEX_MATERIAL_TEXTURE, tex);
	}

	internal int GetTotalAccessories()
	{
		return m_accessoryItems.Count;
	}
	internal bool HasGotStartingAccessories()
	{
		// Compares the total unlocked across all slots with 3 × the per-slot amount, so extra
		// unlocks in one slot can satisfy it.
		return GetNumUnlockedAccessories() >= m_accessoriesBySlot.Length * m_startingAccessoriesPerSlot;
	}
	internal bool IsPrizeUnlocked(string prize)
	{
		for(int i = 0; i < m_accessoryItems.Count; i++)
		{
			// Matches an accessory id only; an unknown prize returns false.
			if(m_accessoryItems[i].Id == prize && m_accessoryItems[i].IsUnlocked())
			{
				return true;
			}
		}
		return false;
	}

	internal int GetTotalAccessoriesInBundle()
	{
		return m_accessoriesBySlot.Length * NUM_ACCESSORIES_IN_BUNDLE;
	}
}
