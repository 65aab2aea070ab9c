// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble: a plain double
// holder (no in-memory encryption) that converts to and from double.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredDouble
    {
        private double value;

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble { value = value };
        }

        public static implicit operator double(ObscuredDouble obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
