// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredString: a plain string
// holder (no in-memory encryption), a class like the original, converting to and from string and
// compared by its text, so it works as a dictionary key and against string literals.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        // A null string gives a null ObscuredString and back, as a string field would hold.
        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString obscured)
        {
            return ReferenceEquals(obscured, null) ? null : obscured.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.value == b.value;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !(a == b);
        }

        public bool Equals(ObscuredString other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObscuredString);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }
    }
}
