using System.Globalization;

namespace LockStep
{
    /// <summary>
    /// A signed fixed-point number with 32 integer and 32 fractional bits, as the lock-step battle
    /// counts time: the same sums give the same bits on every machine.
    /// </summary>
    public struct Fix64
    {
        const int FractionalBits = 32;
        const long OneRaw = 1L << FractionalBits;

        readonly long m_rawValue;

        public static readonly Fix64 Zero = new Fix64(0L);

        Fix64(long rawValue)
        {
            m_rawValue = rawValue;
        }

        /// <summary>The whole number; the integer part must fit in 32 bits.</summary>
        public static explicit operator Fix64(long value)
        {
            return new Fix64(value * OneRaw);
        }

        /// <summary>Wraps around on overflow, as the raw 64-bit sum does.</summary>
        public static Fix64 operator +(Fix64 x, Fix64 y)
        {
            return new Fix64(unchecked(x.m_rawValue + y.m_rawValue));
        }

        public override string ToString()
        {
            return ((decimal)m_rawValue / OneRaw).ToString(CultureInfo.InvariantCulture);
        }
    }
}
