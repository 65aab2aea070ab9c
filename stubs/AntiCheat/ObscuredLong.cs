// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredLong: a plain long
// holder (no in-memory encryption) that converts to and from long.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong
    {
        private long value;

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong { value = value };
        }

        public static implicit operator long(ObscuredLong obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
