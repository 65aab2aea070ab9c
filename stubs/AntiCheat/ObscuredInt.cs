// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: a plain int holder
// (no in-memory encryption) that converts to and from int, so it reads and writes like an int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        private int value;

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt { value = value };
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
