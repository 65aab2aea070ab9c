// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a plain float holder
// (no in-memory encryption) that converts to and from float, so it reads and writes like a float.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable, IFormattable
    {
        private float value;

        private ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat obscured)
        {
            return obscured.value;
        }

        public static ObscuredFloat operator ++(ObscuredFloat obscured)
        {
            return new ObscuredFloat(obscured.value + 1);
        }

        public static ObscuredFloat operator --(ObscuredFloat obscured)
        {
            return new ObscuredFloat(obscured.value - 1);
        }

        public bool Equals(ObscuredFloat other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat other && value.Equals(other.value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public int CompareTo(ObscuredFloat other)
        {
            return value.CompareTo(other.value);
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (obj is ObscuredFloat other) return value.CompareTo(other.value);
            if (obj is float plain) return value.CompareTo(plain);
            throw new ArgumentException("Argument must be ObscuredFloat");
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
