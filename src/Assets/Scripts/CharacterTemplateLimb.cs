using UnityEngine;
using System.Collections.Generic;
using HeavyDutyInspector;

/// <summary>
/// A limb of a character template. Init captures the sprites under it, and the gizmos show the
/// PHYSICS length or the STIFF target in the editor.
/// </summary>
public class CharacterTemplateLimb : MonoBehaviour {

    public enum MotionType{
        PHYSICS,
        STIFF
    }

    public Vector2 PositionJoint{ get{
        return transform.localPosition;
    }}

    //hat bool
    public bool m_isHat = false;
    public bool m_isGrabbing = false;
    public CharacterTemplateLimb m_replaceLimb = null; // limb to use when the character uses hat sprites
    /// <summary>
    /// The STIFF fields below are tied to value 1 of this field, which is STIFF. Reordering
    /// MotionType would tie them to a different type.
    /// </summary>
    public MotionType m_motionType = 0;

    //-----------PHYSICS---------------------

    public float m_length = 0.4f;

    //----------STIFF--------------
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessPositionOffsetMag;//offset the limbs as if thry were joints
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessTargetDistance = 1.5f;//desired distance from body
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessTargetRadius = 1.3f;//cirle cast radius to find wall distance
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessTargetAccel = 800f;//acceleration towards desired position
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessTargetDampening = 0.95f;//amounmt of speed lost when not overiding
    [HideConditional("m_motionType", 1)]
    public float m_stiffnessRotationMult = 1.0f;//acceleration towards desired rotation

    SpriteTemplate[] m_sprites;

    public SpriteTemplate[] Sprites{
        get{return m_sprites;}
    }

    /// <summary>
    /// Sprites stays null when no SpriteRenderer is found, so callers must check it before use.
    /// </summary>
    public void Init(){

        List<SpriteRenderer> sr = new List<SpriteRenderer>();
        transform.GetComponentsInChildrenPrefab<SpriteRenderer>(sr);

        // Cleared first so a second Init with no renderers does not keep the old array.
        m_sprites = null;

        if(sr.Count > 0){
            m_sprites = new SpriteTemplate[sr.Count];

            for(int i = 0; i < sr.Count; i++){
                m_sprites[i] = new SpriteTemplate();
                m_sprites[i].Init(sr[i]);
            }

        }
    }

    public void OnDrawGizmos(){
        if (m_motionType == MotionType.PHYSICS){
            Gizmos.color = new Color32(200, 200, 255, 255);
            // The PHYSICS gizmo always points straight down in world space and ignores the limb's
            // rotation.
            Gizmos.DrawLine(transform.position, transform.position + new Vector3(0,-m_length));
        }else if (m_motionType == MotionType.STIFF){
            Gizmos.color = new Color32(200, 200, 255, 255);
            // The STIFF target is m_stiffnessTargetDistance along the limb's rotated down axis.
            // The sphere shows the circle cast radius around it.
            Gizmos.DrawLine(transform.position, transform.position + transform.rotation*new Vector2(0,-m_stiffnessTargetDistance));
            Gizmos.DrawWireSphere(transform.position + transform.rotation*new Vector2(0,-m_stiffnessTargetDistance), m_stiffnessTargetRadius);

        }
    }
}
