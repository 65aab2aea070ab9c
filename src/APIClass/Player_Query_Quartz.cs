/*
 * Holds quartz_data, a plain Dictionary mapping string keys to int values.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Query_Quartz
    {
        public Dictionary<string,int> quartz_data;
        
    }
}
