/*
 * Holds a Dict of Fate_Data entries. Each entry has a string type, an int property, a float
 * prop_value and its own string-to-int fate_list dictionary.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Query_Fate
    {
        
        public class Fate_Data :  ApiTemplate
        {
            public string type; 
            public int property; 
            public float prop_value; 
            public Dictionary<string,int> fate_list;
        }
        public Dict<Fate_Data> fate_data;
        
    }
}
