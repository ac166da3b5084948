/*
 * Describes looping motion as a list of serializable waves, each turning elapsed time into a
 * repeating progress value and then into a 2D offset. Wave.GetFinalProg maps time onto the period,
 * can split it into eased steps, folds it into an out-and-back triangle and recentres it around
 * zero. Wave.GetOffset scales that value onto a Cartesian vector or a polar radius and angle.
 * PeriodicMovement sums the offsets of all position waves into one vector and passes the summed x
 * of the rotation waves out through a ref parameter, so both come from one time value.
 */
using HeavyDutyInspector;
using UnityEngine;

[System.Serializable]
public class PeriodicMovement
{
    [System.Serializable]
    public class Wave
    {
        public enum ApplyToType
        {
            POSITION,
            ROTATION
        }

        public enum CoordinateSystem
        {
            CARTESIAN,
            POLAR
        }
        
        [SerializeField]
        ApplyToType m_applyTo;
        [SerializeField]
        float m_periodOffset;
        [SerializeField]
        CoordinateSystem m_coordinates;
        /// <summary>
        /// Number of discrete levels in one cycle. GetFinalProg raises values below 1 to 1 and
        /// writes that back to this field.
        /// </summary>
        [SerializeField]
        int m_steps = 1;
        /// <summary>
        /// Fraction of each step spent easing toward the next level, after which the output holds
        /// at the next level. A value of zero or less skips easing.
        /// </summary>
        [SerializeField]
        float m_stepTransition = 1;
        [SerializeField]
        LeanTweenType m_stepEase = LeanTweenType.linear;
        [SerializeField]
        float m_period = 4;
        [SerializeField]
        [Comment("x,y for cartesian r,theta for polar")]
        Vector2 m_offset = new Vector2(6, 0);
        [SerializeField]
        bool m_centered = true;
        [SerializeField]
        bool m_flipFlopped = true;

        public ApplyToType ApplyTo => m_applyTo;

        public Vector2 Offset => m_offset;

        public CoordinateSystem Coordinates => m_coordinates;

        public bool Centered => m_centered;

        public float GetFinalProg(float time)
        {
            if (m_period != 0)
            {
                // Progress wraps only when it is above 1. For example, time 5 with period 4 gives
                // 1.25, which becomes 0.25, while exactly 1 is kept and negative values stay
                // negative.
                float prog = ((time) / m_period) + m_periodOffset;
                if (prog > 1)
                {
                    prog %= 1;
                }
                float output = prog;
                if (m_steps < 1){
                    m_steps = 1;
                }
                // Example with 4 steps, transition 0.25 and prog 0.3: lastStep is 1 and stepProg
                // is 0.2, so the value eases from 1 toward 2 and a linear ease gives 1.8/4 = 0.45.
                // At prog 0.4, stepProg is 0.6, so the output holds at 2/4 = 0.5.
                int lastStep = (int)(prog * m_steps);
                float stepProg = (prog - (float)lastStep / (float)m_steps) * m_steps;
                int nextStep = lastStep + 1;
                if (nextStep > m_steps)
                {
                    nextStep = 0;
                }
                if (m_stepTransition > 0 && stepProg < m_stepTransition)
                {
                    float hack = LeanTween.EvaluateTween(m_stepEase, (float)lastStep, (float)nextStep, stepProg / m_stepTransition);
                    output = hack / m_steps;
                }
                else
                {
                    output = ((float)nextStep / (float)m_steps);
                }
                if (m_flipFlopped)
                {
                    // Folds 0..1 into a triangle: 0 and 1 map to 0, 0.25 maps to 0.5, and 0.5 maps
                    // to 1.
                    output = (-(output - 0.5f).Abs() + 0.5f) * 2;
                }
                if (m_centered)
                {
                    // With the defaults (1 step, transition 1, linear ease, period 4,
                    // flip-flopped, centered), times 0, 1, 2 and 3 give -0.5, 0, 0.5 and 0.
                    output -= 0.5f;
                }
                return output;
            }
            // A zero period gives a fixed 0 for any time and avoids dividing by zero.
            return 0;
        }

        public Vector2 GetOffset(float time)
        {
            float prog = GetFinalProg(time);

            if (m_coordinates == CoordinateSystem.CARTESIAN)
            {
                return m_offset * prog;
            }

            // In polar mode, prog times theta (y) in degrees goes through DegreesToVector and is
            // scaled by the radius (x). For example, offset (6, 90) with the centered defaults
            // swings between -45 and 45 degrees at radius 6.
            return (prog * m_offset.y).DegreesToVector() * m_offset.x;
        }

        internal float GetOffsetMag()
        {
            return m_offset.magnitude;
        }

        internal bool IsCircularMoving()
        {
            return m_applyTo == ApplyToType.POSITION && m_coordinates == CoordinateSystem.POLAR;
        }

        internal bool IsLinearMoving()
        {
            return m_applyTo == ApplyToType.POSITION && m_coordinates == CoordinateSystem.CARTESIAN;
        }

        internal float GetPolarRot(float time)
        {
            if (m_coordinates == CoordinateSystem.POLAR)
            {
                float prog = GetFinalProg(time);
                return prog * m_offset.y;
            }
            return 0;
        }
    }

    [SerializeField]
    Wave[] m_waves;

    public bool HasMovement()
    {
        return m_waves != null && m_waves.Length > 0;
    }

    /// <summary>
    /// Counts any polar wave, rotation waves included, whereas Wave.IsCircularMoving also requires
    /// a position wave.
    /// </summary>
    public bool HasCircularMovement()
    {
        if (m_waves != null)
        {
            for (int i = 0; i < m_waves.Length; i++)
            {
                if (m_waves[i].Coordinates == Wave.CoordinateSystem.POLAR)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool HasPositionalMovement()
    {
        if (m_waves != null)
        {
            for (int i = 0; i < m_waves.Length; i++)
            {
                if (m_waves[i].ApplyTo == Wave.ApplyToType.POSITION)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// m_waves must not be null here, which HasMovement checks. Only the x of the summed rotation
    /// offsets is reported, so a Cartesian rotation wave contributes its offset.x times its
    /// progress.
    /// </summary>
    public Vector2 GetOffset(float time, ref float rotation)
    {
        Vector2 offset = Vector2.zero;
        Vector2 rot = Vector2.zero;
        for (int i = 0; i < m_waves.Length; i++)
        {
            if (m_waves[i].ApplyTo == Wave.ApplyToType.POSITION)
            {
                offset += m_waves[i].GetOffset(time);
            }
            else if (m_waves[i].ApplyTo == Wave.ApplyToType.ROTATION)
            {
                rot += m_waves[i].GetOffset(time);
            }
        }
        rotation = rot.x;
        return offset;
    }

    public Wave GetMovement(int movementIndex)
    {
        if (m_waves.InRange(movementIndex))
        {
            return m_waves[movementIndex];
        }
        return null;
    }
}
