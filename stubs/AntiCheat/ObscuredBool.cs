// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredBool: a plain bool
// holder (no in-memory encryption) that converts to and from bool.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool
    {
        private bool value;

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool { value = value };
        }

        public static implicit operator bool(ObscuredBool obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
