// Stand-in for the Unity engine's Hash128: a 128-bit value (four 32-bit parts) naming a cached
// asset bundle version. Its text form is 32 hex digits, each part's bytes low byte first, as
// Unity writes it ("01000000010000000100000001000000" for (1, 1, 1, 1)).
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        uint m_u32_0;
        uint m_u32_1;
        uint m_u32_2;
        uint m_u32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            m_u32_0 = u32_0;
            m_u32_1 = u32_1;
            m_u32_2 = u32_2;
            m_u32_3 = u32_3;
        }

        public bool isValid { get { return m_u32_0 != 0 || m_u32_1 != 0 || m_u32_2 != 0 || m_u32_3 != 0; } }

        /// <summary>Reads the 32-hex-digit form; text that is shorter is read as far as it goes, a bad digit gives the all-zero hash.</summary>
        public static Hash128 Parse(string hashString)
        {
            var parts = new uint[4];
            if (string.IsNullOrEmpty(hashString)) return new Hash128();
            for (int i = 0; i < 16 && i * 2 + 1 < hashString.Length; i++)
            {
                byte b;
                if (!byte.TryParse(hashString.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b)) return new Hash128();
                parts[i / 4] |= (uint)b << (8 * (i % 4));
            }
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            var text = new StringBuilder(32);
            foreach (uint part in new[] { m_u32_0, m_u32_1, m_u32_2, m_u32_3 })
                for (int i = 0; i < 4; i++) text.Append(((part >> (8 * i)) & 0xFF).ToString("x2", CultureInfo.InvariantCulture));
            return text.ToString();
        }

        public bool Equals(Hash128 other)
        {
            return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3;
        }

        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return (int)(m_u32_0 ^ (m_u32_1 * 31) ^ (m_u32_2 * 961) ^ (m_u32_3 * 29791)); }
    }
}
