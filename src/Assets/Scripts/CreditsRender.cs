/*
 * Shows the credits scene: on Awake it spawns two grab nodes and drops two characters toward them
 * at a downward speed of 10. Release despawns whatever is still live, clears the references and
 * hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsRender : MonoBehaviour {

	public Transform m_nodePos;
	public Transform m_charPos;
	public Transform m_nodePos2;
	public Transform m_charPos2;

	CharacterBase m_char = null;
	GrabNode m_node = null;
	CharacterBase m_char2 = null;
	GrabNode m_node2 = null;

	public void Awake(){
		Show();
	}

	public void Show(){

		gameObject.SetActive(true);

		m_node = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos.position) as GrabNode;
		m_node2 = Game.Entities.Spawn("grabNode", "tplCredits", m_nodePos2.position) as GrabNode;

		// Nodes are spawned before the characters, so they are in place when the characters fall.
		Drop();
	}

	public void Drop(){

		m_char = Game.Entities.Spawn("character", "alex", m_charPos.position) as CharacterBase;
		if(m_char.NotNullOrDespawned()){
			m_char.SetVelocity(new Vector2(0,-10));
		}


		m_char2 = Game.Entities.Spawn("character", "jordan", m_charPos2.position) as CharacterBase;
		if(m_char2.NotNullOrDespawned()){
			m_char2.SetVelocity(new Vector2(0,-10));
		}
	}
	void Update(){
	}

	/// <summary>
	/// Each entity is despawned only if still live, so calling this more than once is harmless.
	/// </summary>
	public void Release(){
		if(m_char.NotNullOrDespawned()){
			m_char.Despawn();
			m_char = null;
		}
		if(m_node.NotNullOrDespawned()){
			m_node.Despawn();
			m_node = null;
		}
		if(m_char2.NotNullOrDespawned()){
			m_char2.Despawn();
			m_char2 = null;
		}
		if(m_node2.NotNullOrDespawned()){
			m_node2.Despawn();
			m_node2 = null;
		}
		gameObject.SetActive(false);
	}
}
