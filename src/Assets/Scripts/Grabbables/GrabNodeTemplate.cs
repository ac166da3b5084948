/*
 * Per-template settings that GrabNode reads through its Template property. The defaults give a 3 s
 * hang time, retracting after use and auto-extending after a retract.
 */
using UnityEngine;

public class GrabNodeTemplate : EntityTemplateBase
{
	public float m_hangTime = 3f;

	public Sprite m_sprite;

	public Sprite m_lightSprite;

	public Sprite m_backingSprite;

	public string m_explodeParticle = "explosion";

	public bool m_retracts = true;

	public bool m_isPrizeNode;

	public string m_soundWarning = "gameNodeBeep";

	public bool m_autoExtends = true;

	public bool m_onlyMovesWhenGrabbed;

	public bool m_stopsOnGrab;

	public float m_moveTimeLimit;

	public bool m_characterCannotDetach;

	public bool m_notGrabbable;

	public bool m_isCharSelectNode;

	public bool m_preventCharacterFromVocalising;

	/// <summary>
	/// GrabNode.IsDetachable lets AllowGrab override this value.
	/// </summary>
	internal bool IsNotDetachable()
	{
		return this.m_characterCannotDetach;
	}
}
