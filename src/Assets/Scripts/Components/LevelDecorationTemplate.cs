/// <summary>
/// Template whose Init reads sprite settings from its own SpriteRenderer, for LevelDecoration to
/// apply.
/// </summary>
public class LevelDecorationTemplate : EntityTemplateBase
{
	private SpriteTemplate m_sprite = new SpriteTemplate();

	public SpriteTemplate SpriteTemplate => m_sprite;

	public override void Init()
	{
		m_sprite.Init(GetComponent<UnityEngine.SpriteRenderer>());
	}
}
