/*
 * Declares a single master table whose entries each hold a start_pos and end_pos pair as plain
 * ints, with no behaviour.
 */
using System;
using ElneRo;
using static ElneRo.ApiGenerator;
using CodeStage.AntiCheat.ObscuredTypes;

namespace APIClass
{
    public class Master_Data_Idle
    {
        public Dict< Gacha_Charpos_Data > gacha_charpos_data;
        
        /////////////////// <class> /////////////////// 
        
        public class Gacha_Charpos_Data : ApiTemplate
        {
            public Int32 start_pos;
            public Int32 end_pos;
        }
    }
}
