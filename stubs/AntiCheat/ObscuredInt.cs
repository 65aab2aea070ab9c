// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: a plain int holder
// (no in-memory encryption) that converts to and from int, so it reads and writes like an int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
    {
        private int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public static ObscuredInt operator ++(ObscuredInt obscured)
        {
            return new ObscuredInt(obscured.value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt obscured)
        {
            return new ObscuredInt(obscured.value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && value == other.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public int CompareTo(ObscuredInt other)
        {
            return value.CompareTo(other.value);
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (obj is ObscuredInt other) return value.CompareTo(other.value);
            if (obj is int plain) return value.CompareTo(plain);
            throw new ArgumentException("Argument must be ObscuredInt");
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public string ToString(string format)
        {
            return value.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return value.ToString(format, provider);
        }
    }
}
