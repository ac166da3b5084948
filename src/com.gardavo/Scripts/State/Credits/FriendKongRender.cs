/*
 * Spawns a grab node and a character attached to it at two set positions, then makes that
 * character cheer or die after a delay. Show clears any earlier pair before spawning new ones, and
 * Drop builds the character. Update counts down the two timers, and Release despawns both and
 * hides the object.
 */
using UnityEngine;

public class FriendKongRender : MonoBehaviour {
	public Transform m_nodePos;
	public Transform m_charPos;

	CharacterBase m_char;
	GrabNode m_node;
	string m_kongId;
	HatDefines.HatId m_hat;

	/// <summary>
	/// A negative value means nothing is pending, and Update only counts down while it is zero or
	/// more.
	/// </summary>
	float m_cheerTimer = -1f;
	float m_explodeTimer = -1f;

	public void Awake() {
	}

	public void Show(string kongId, HatDefines.HatId hat=HatDefines.HatId.NONE) {
		m_kongId = kongId;
		m_hat = hat;

		if (m_node!=null || m_char!=null) {
			// Release also deactivates this object, which is why the next line turns it back on.
			Release();
		}

		gameObject.SetActive(true);

		// With a null id nothing is spawned, so the object stays active but empty.
		if (m_kongId!=null) {
			m_node = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos.position) as GrabNode;
			m_cheerTimer = -1;
			m_explodeTimer = -1;

			Drop(m_node);
		}
	}

	public void Drop(GrabNode node) {
		if (node!=null) {
			m_char = Game.Entities.Spawn("character", m_kongId, m_charPos.position) as CharacterBase;
			if (m_char.NotNullOrDespawned()) {
				m_char.ForceAttach(m_node);
				m_char.EquipHat(m_hat);
				m_char.SetForceOnScreen();
				m_char.SetVelocity(new Vector2(0, -10f));
				m_char.SpecialMode = CharacterBase.SpecialModeType.NON_INTERACTIVE;
			}
		}
	}

	public void ExplodeKong() {
		// The cheer fires after 0.6 s and the kill after 1.6 s, so the character cheers about a
		// second before it dies.
		m_cheerTimer = 0.6f;
		m_explodeTimer = 1.6f;
	}

	public void CheerKong() {
		m_cheerTimer = 0.6f;
	}

	void Update() {
		if (m_explodeTimer >= 0) {
			m_explodeTimer -= Time.deltaTime;
			if (m_explodeTimer < 0 && m_char!=null) {
				m_char.ForceKill(true);
				// Clearing the reference keeps a later cheer or Release away from the killed
				// character.
				m_char = null;
			}
		}
		if (m_cheerTimer >= 0) {
			m_cheerTimer -= Time.deltaTime;
			if (m_cheerTimer < 0 && m_char!=null) {
				m_char.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);
			}
		}
	}
	
	public void Release() {
		if (m_char.NotNullOrDespawned()) {
			m_char.Despawn();
			m_char = null;
		}
		
		if (m_node.NotNullOrDespawned()) {
			m_node.Despawn();
			m_node = null;
		}

		gameObject.SetActive(false);
	}
}
