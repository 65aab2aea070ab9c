// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a plain float holder
// (no in-memory encryption) that converts to and from float, so it reads and writes like a float.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat
    {
        private float value;

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat { value = value };
        }

        public static implicit operator float(ObscuredFloat obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
