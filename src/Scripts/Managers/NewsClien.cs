/*
 * Keeps the current news item for the game. ApplyNewsUpdate parses a JSON update, keeps it only
 * when it is valid and not filtered out by language, and saves the raw JSON, which Init reloads at
 * the next start. For important news with an image, it starts a WWW download, and Update must be
 * called each frame until the texture is taken. IsNewNews compares the update's seq with the saved
 * NEWS_SEQ, and Acknowledge stores that seq so the item stops counting as new.
 */
using System;
using UnityEngine;
using ExtensionMethods;

[Serializable]
class NewsClient
{
	[Serializable]
	public class NewsUpdate
	{
		[Serializable]
		public class LocalNews
		{
			public String lang;
			public String txt;
			public String url;
            public String url2;
        }

		[Flags]
		enum NewsOptionType
		{
			NONE 					= 0,
			IMPORTANT				= 1,
			IGNORE_IF_NOT_LOCALISED = 2
		};

		public Int32 seq;
		public String imageUrl;
		public String sticker;
		public Int32 options;
		public LocalNews[] local;
	
		/// <summary>
		/// Picks the fallback entry: the first entry with language "en" (ignoring case), or
		/// local[0] if there is none. Entries with an empty url take both url and url2 from that
		/// fallback. Returns true only when seq is above 0 and a fallback exists, so an update with
		/// an empty or null local array is rejected.
		/// </summary>
		public bool Init ()
		{				
			if (local.NotNullOrEmpty ())
			{
				// country not localised so find the en version
				for (int i = 0; i < local.Length; ++i)
				{
					if (local[i].lang.CompareCaseInsensitive ("en"))
					{
						m_default = local[i];
						break;
					}
				}						
				
				// failing that revert to the first version
				if (m_default == null)
				{
					m_default = local[0];
				}

				for (int i = 0; i < local.Length; ++i)
				{
					if (local[i] != m_default && local[i].url.IsNullOrEmpty ())
					{
						local[i].url = m_default.url;
                        // url2 is copied along with url, which replaces whatever url2 the entry
                        // had.
                        local[i].url2 = m_default.url2;
                    }
				}
			}
	
			return seq > 0 && m_default != null;
		}

		internal bool IsImportant()
		{
			// Bit 1 of options marks the item as important.
			return (options & (Int32)NewsOptionType.IMPORTANT) > 0;
		}

		internal bool ShouldIgnore(string languageCode)
		{
			// With bit 2 set, the update is ignored unless some entry matches the language code,
			// ignoring case. Without that bit, it is never ignored.
			if ((options & (Int32)NewsOptionType.IGNORE_IF_NOT_LOCALISED) > 0)
			{
				foreach (LocalNews news in local)
				{
					if (news.lang.CompareCaseInsensitive(languageCode))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The fallback entry chosen in Init. It is null until Init has found one, and GetNews
		/// returns null in that state.
		/// </summary>
		private LocalNews m_default = null;

		/// <summary>
		/// Returns the entry for the current language, or the fallback when no entry matches.
		/// </summary>
		internal LocalNews GetNews()
		{
			if (m_default != null)
			{
				string curLang = StringTable.GetLanguageCode();

				foreach (LocalNews news in local)
				{
					if (news.lang.CompareCaseInsensitive(curLang))
					{
						return news;
					}
				}

				return m_default;
			}
			return null;
		}


	}
	
	[Serializable]
	public class GameUpdate
	{
		public NewsUpdate news;
		public Int32 time;
	}

	NewsUpdate m_update;
	/// <summary>
	/// Non-null only while an image download is in progress. Update sets it back to null once the
	/// download finishes.
	/// </summary>
	WWW m_imageDownloadRequest = null;
	Texture2D m_newsImage = null;

	public NewsClient()
	{		
	}
	
	public Texture2D NewsImage
	{
		get {return m_newsImage ;}
	}
	
	internal string GetSticker()
	{
		if (m_update != null)
		{
			return m_update.sticker;
		}
		return null;
	}

	private const String DATAFIELD_PASSWORD = "password";
	private const String DATAFIELD_LANGUAGE = "language";
	private const String DATAFIELD_SKU = "sku";
	
	public void Init ()
	{
		// Any earlier update is dropped first, so with no saved news the client ends up with no
		// update.
		m_update = null;

		String news = Game.Save.GetStringValue(GameSave.KeyString.NEWS);
		if (String.IsNullOrEmpty(news) == false)
		{
			ApplyNewsUpdate (news);
		}
	}

	public void Update ()
	{
		if (m_imageDownloadRequest == null)
		{
			return;
		}
		
		// Polled rather than awaited: once the download is done, its texture becomes NewsImage and
		// the request is cleared, which also lets IsImportantNewNews return true.
		if (m_imageDownloadRequest.isDone == true)
		{
            m_newsImage = m_imageDownloadRequest.texture;
            
            m_imageDownloadRequest = null;
		}		
	}

	public bool IsNewNews()
	{
		//Dont show news if the player hasn't had a chance to play the game. This is done to avoid showing the
		//same news twice in the menu or on the debrief.
		if (Game.Stats.GetStatPersistent ("sessions") < 5)
		{
			return false;
		}

		// newly created so current seq = 0
		return m_update != null && m_update.seq > Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ);
	}

	public bool IsImportantNewNews()
	{
		if (IsNewNews () && m_update.IsImportant ())
		{
			// Returns false only while an image download is still pending, so important news waits
			// for its image unless it has none.
			if (m_update.imageUrl.IsNullOrEmpty () || m_imageDownloadRequest == null)
			{
				// either way there is important news, just not neccesarily an image related to it!
				return true;
			}
		}

		return false;
	}

	public NewsUpdate.LocalNews GetNews()
	{
		if (m_update != null)
		{
			return m_update.GetNews ();
		}
		return null;
	}

	public void Acknowledge()
	{
		if (m_update != null)
		{
			Game.Save.SetIntValue (GameSave.KeyInt.NEWS_SEQ, m_update.seq);
		}
	}
    
	public void ApplyNewsUpdate(String update)
	{
		NewsUpdate data = JsonUtility.FromJson<NewsUpdate> (update);
		if (data != null && data.Init ())
		{		
			// An update filtered out by language is neither kept nor saved, and the previous
			// m_update stays in place.
			if (data.ShouldIgnore(StringTable.GetLanguageCode()) == false)
			{
				m_update = data;
				// save the news update for next game run
				Game.Save.SetStringValue(GameSave.KeyString.NEWS, update);

				// m_update is already set here, so the check reads the new update. A download
				// still pending from earlier makes it false, and then no new request is started.
				if (IsImportantNewNews() && m_update.imageUrl.NotNullOrEmpty())
				{
					if (m_newsImage.NotNull())
					{
						UnityEngine.Object.Destroy(m_newsImage);
						m_newsImage = null;
					}
					//load up the image if it exists
					m_imageDownloadRequest = new WWW(m_update.imageUrl);                    
				}
			}

			// The text fixes are applied after the raw JSON is saved, so the saved copy stays
			// unconverted and Init applies them again on reload. They run even when the update was
			// ignored.
			if (data.local.NotNullOrEmpty())
			{
				foreach (NewsClient.NewsUpdate.LocalNews localNews in data.local)
				{
					if (I2.Loc.LocalizationManager.IsRTL(localNews.lang))
					{
						localNews.txt = I2.Loc.LocalizationManager.ApplyRTLfix(NativeUtils.ReplaceNewLineInString(localNews.txt));
					}
					else if (localNews.lang == "fa")
					{
						localNews.txt = System.Collections.Fa.faConvert(NativeUtils.ReplaceNewLineInString(localNews.txt));
					}
				}
			}


		}

	}
}
