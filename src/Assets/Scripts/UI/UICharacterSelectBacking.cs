/*
 * Paints a character-select card background from a CharacterSet: the background sprite, plus a
 * pattern detail whose size, colour and twinkle particles depend on the set's occurrence type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectBacking : MonoBehaviour
{
	[SerializeField]
	private Image m_tex;
	
	[SerializeField]
	private Image m_detail;
	
	[SerializeField]
	private ParticleSystem m_rareTwinkles;
	
	private RectTransform m_trans;

	private CharacterSet m_currentSet;
	
	/// <summary>
	/// Cached in Awake, so it is null until Awake has run.
	/// </summary>
	public RectTransform Transform { get { return m_trans ;} }


	void Awake()
	{
		m_trans = GetComponent<RectTransform>();
	}

	//--------------------------------------------------------------
	public void SetBacking(CharacterSet charSet)
	{
		if(charSet != m_currentSet)
		{
		    if(m_tex.NotNull())
		    {
		        m_tex.sprite = charSet.BgTex;
		    }

		    if(m_detail.NotNull())
		    {
		        // Rare, premium and seasonal sets get the larger detail size and turn the twinkle
		        // particles on; every other occurrence type uses the regular size and hides them.
		        if(charSet.Occurence == CharacterTemplate.OccurenceType.RARE || charSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM || charSet.Occurence == CharacterTemplate.OccurenceType.SEASONAL)
		        {
		           m_detail.rectTransform.sizeDelta = UIDefines.m_detailSizeRare;
		           m_rareTwinkles.gameObject.SetActive(true);
		        }
		        else
		        {
		            m_detail.rectTransform.sizeDelta = UIDefines.m_detailSizeRegular;
		            m_rareTwinkles.gameObject.SetActive(false); 
		        }
		    
		        // The pattern is looked up by set id and tinted with the set's detail colour.
		        m_detail.sprite = UIResourceTextures.GetPatternSprite(charSet.Id);
		        m_detail.color = charSet.DetailColor;
		    }
		}
	}
}
