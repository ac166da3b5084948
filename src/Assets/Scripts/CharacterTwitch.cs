/*
 * Sampled, alternating physics nudges for a body: CharacterTwitch holds the random ranges for one
 * kind of twitch, and CharacterTwitchControl turns them into a single force and torque.
 * StartTwitch samples all values and resets the timer, then ApplyTwitch is called once per frame
 * to push a Rigidbody2D until the play time runs out. The flip flags live on the control, so
 * alternation carries over between successive StartTwitch calls on the same instance.
 */
using UnityEngine;
using System;
using Heavy.Entity;
using HeavyDutyInspector;

/// <summary>
/// Basic low brain reaction to events, mainly intended for physics adjustments.
/// </summary>
public class CharacterTwitch : MonoBehaviour {

    [SerializeField]public RandomRange m_forceDirection;
    [SerializeField]public bool m_flipAlternateTwitches = false;
    [SerializeField]public RandomRange m_forceStrength;
    [SerializeField]public RandomRange m_forcePeriod;
    [SerializeField]public RandomRange m_torque;
    [SerializeField]public bool m_flipAlternateTorque;
    [SerializeField, Comment("use the same timing for torque", CommentType.None)]public bool m_syncTorque;
    [SerializeField]public RandomRange m_torquePeriod;
    [SerializeField]public RandomRange m_playTime;

    [SerializeField]public RegrowthSelectionParams m_chance;

    public bool m_triggerRandom = false;

}

/// <summary>
/// Keeps the state of one running twitch; reuse the same instance for every twitch on a body so the
/// alternate-flip flags keep toggling.
/// </summary>
public class CharacterTwitchControl{

    private Vector2 m_force = Vector2.zero;
    private float m_forcePeriod = 0;
    private float m_torque = 0;
    private float m_torquePeriod = 0;
    private float m_timer = 0;
    private float m_playTime = 0;
    private bool m_lastWasFlipped = false;
    private bool m_lastTorqueFlipped = false;

    public CharacterTwitchControl(){
    }

    public bool StartTwitch(CharacterTwitch twitch){

        if(twitch.NotNull()){

            // Direction in degrees and strength are sampled separately and multiplied, so strength
            // scales the unit direction vector.
            m_force = ExtensionsFloat.DegreesToVector(twitch.m_forceDirection.GetValue())*twitch.m_forceStrength.GetValue();

            // With flipping on, the first twitch mirrors x, the second does not, the third does
            // again, and so on.
            if(twitch.m_flipAlternateTwitches){
                if(!m_lastWasFlipped){
                    m_force.x *= -1;
                    m_lastWasFlipped = true;
                }else{
                    m_lastWasFlipped = false;
                }
            }
            m_forcePeriod = twitch.m_forcePeriod.GetValue();
            m_torque = twitch.m_torque.GetValue();

            if(twitch.m_flipAlternateTorque){
                if(!m_lastTorqueFlipped){
                    m_torque *= -1;
                    m_lastTorqueFlipped = true;
                }else{
                    m_lastTorqueFlipped = false;
                }
            }else{
                // Without alternation the torque sign is a coin toss for each twitch.
                m_torque *= UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f ?  1 : -1;
            }
            if(twitch.m_syncTorque){
                m_torquePeriod = m_forcePeriod;
            }else{
                m_torquePeriod = twitch.m_torquePeriod.GetValue();
            }
            // Play time is the total length; force and torque stop at their own periods, and
            // nothing is applied between the end of a period and the end of play time.
            m_playTime = twitch.m_playTime.GetValue();
            m_timer = 0.0f;

            return true;
        }

        return false;
    }

    /// <summary>
    /// The timer advances before the checks, so even the first call counts one frame; force is
    /// added in full every call and not scaled by deltaTime. Example: force period 0.2 and play
    /// time 0.5 push for about 0.2 s, then idle until complete.
    /// </summary>
    public void ApplyTwitch(Rigidbody2D body){
        if(!IsComplete()){
            m_timer += Time.deltaTime;

            if(m_timer < m_forcePeriod){
                body.AddForce(m_force);
            }

            if(m_timer < m_torquePeriod){
                body.AddTorque(m_torque);    
            }
        }
    }

    public bool IsComplete(){
        return m_timer >= m_playTime;
    }

    /// <summary>
    /// Ends the twitch at once by moving the timer to the play time, so IsComplete turns true and
    /// ApplyTwitch stops acting.
    /// </summary>
    public void Cancel(){
        m_timer = m_playTime;
    }
}
