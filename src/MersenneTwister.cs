/// <summary>
/// The MT19937 Mersenne Twister, so that a seed always gives the same sequence; same call shapes as System.Random
/// </summary>
public class MersenneTwister
{
    private const int N = 624;
    private const int M = 397;
    private readonly uint[] state = new uint[N];
    private int index = N + 1;

    public MersenneTwister(int Seed)
    {
        state[0] = (uint)Seed;
        // The loop leaves index at N, so the first NextUInt call regenerates the whole state
        // before anything is read.
        for (index = 1; index < N; index++)
            state[index] = (uint)(1812433253 * (state[index - 1] ^ (state[index - 1] >> 30)) + index);
    }

    private uint NextUInt()
    {
        if (index >= N)
        {
            for (int k = 0; k < N; k++)
            {
                uint y = (state[k] & 0x80000000u) | (state[(k + 1) % N] & 0x7fffffffu);
                state[k] = state[(k + M) % N] ^ (y >> 1) ^ ((y & 1u) != 0 ? 0x9908b0dfu : 0u);
            }
            index = 0;
        }
        uint result = state[index++];
        result ^= result >> 11;
        result ^= (result << 7) & 0x9d2c5680u;
        result ^= (result << 15) & 0xefc60000u;
        result ^= result >> 18;
        return result;
    }

    /// <summary>A non-negative number below int.MaxValue</summary>
    public int Next()
    {
        // The shift leaves 31 bits, 0..int.MaxValue. The modulo maps int.MaxValue to 0, so the
        // result stays below int.MaxValue.
        return (int)(NextUInt() >> 1) % int.MaxValue;
    }

    /// <summary>A number from 0 up to, but not including, MaxValue</summary>
    public int Next(int MaxValue)
    {
        return Next(0, MaxValue);
    }

    /// <summary>A number from MinValue up to, but not including, MaxValue</summary>
    public int Next(int MinValue, int MaxValue)
    {
        // An empty or reversed range returns MinValue and draws no number.
        if (MaxValue <= MinValue)
            return MinValue;
        // Multiply-and-shift scales a 32-bit draw into the range. For example, range 10 and draw
        // 0x80000000 give 5. The long subtraction keeps wide ranges from overflowing.
        return MinValue + (int)((NextUInt() * (ulong)((long)MaxValue - MinValue)) >> 32);
    }

    public bool NextBool()
    {
        return (NextUInt() & 0x80000000u) != 0;
    }
}
