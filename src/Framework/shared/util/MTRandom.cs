/// <summary>
/// Mersenne Twister (MT19937) random source. The same seed gives the same sequence on every device and run,
/// so a seeded level (the daily challenge) is the same for everyone.
/// </summary>
public class MTRandom
{
    const int N = 624;
    const int M = 397;
    const uint MATRIX_A = 0x9908b0dfU;
    const uint UPPER_MASK = 0x80000000U;
    const uint LOWER_MASK = 0x7fffffffU;
    const uint DEFAULT_SEED = 5489U;

    uint[] m_state = new uint[N];
    int m_index;

    public MTRandom()
    {
        SetSeed((int)DEFAULT_SEED);
    }

    public void SetSeed(int seed)
    {
        m_state[0] = unchecked((uint)seed);
        for (m_index = 1; m_index < N; m_index++)
        {
            m_state[m_index] = unchecked(1812433253U * (m_state[m_index - 1] ^ (m_state[m_index - 1] >> 30)) + (uint)m_index);
        }
    }

    uint NextUInt()
    {
        if (m_index >= N)
        {
            for (int k = 0; k < N; k++)
            {
                uint y = (m_state[k] & UPPER_MASK) | (m_state[(k + 1) % N] & LOWER_MASK);
                m_state[k] = m_state[(k + M) % N] ^ (y >> 1) ^ (((y & 1U) != 0) ? MATRIX_A : 0U);
            }
            m_index = 0;
        }

        uint x = m_state[m_index++];
        x ^= x >> 11;
        x ^= (x << 7) & 0x9d2c5680U;
        x ^= (x << 15) & 0xefc60000U;
        x ^= x >> 18;
        return x;
    }

    // [0, 1] with includeOne, else [0, 1)
    public float value(bool includeOne = true)
    {
        double next = includeOne ? NextUInt() / 4294967295.0 : NextUInt() / 4294967296.0;
        float result = (float)next;
        // a double just under 1 can round up to 1f
        return (!includeOne && result >= 1f) ? 0.99999994f : result;
    }

    // [min, max], like UnityEngine.Random.Range for floats
    public float Range(float min, float max)
    {
        return min + (max - min) * value();
    }
}
