/*
 * An entity that adds a SpriteRenderer to its GameObject when allocated. It also holds a
 * body-coloured flag that only other code sets.
 */
using UnityEngine;

/// <summary>
/// CharacterSprite adds a SpriteRenderer to the gameObject and expose the underlying SpriteRenderer.
/// </summary>
public class CharacterSprite : EntityBase
{
	#region INSPECTOR

	#endregion

	#region PRIVATE

    private bool                    m_isBodyColoured;

	private SpriteRenderer			m_renderer;

	#endregion

    #region PROPERTIES
    public bool IsBodyColoured
    {
        get { return m_isBodyColoured; }
    }
    #endregion

    #region ENTITYBASE

    public override void OnAllocate()
	{
		// m_renderer stays null until this runs, and each call adds another SpriteRenderer
		// component.
		m_renderer = gameObject.AddComponent<SpriteRenderer>();
	}

	#endregion

	#region PUBLIC
	public SpriteRenderer SpriteRenderer
	{
		get { return m_renderer; }
	}

    public void SetIsBodyColoured(bool col)
    {
        m_isBodyColoured = col;
    }

	#endregion

}
