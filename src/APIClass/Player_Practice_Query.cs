/*
 * Holds practice_data, a two-level Dictionary mapping string keys to inner string-to-int
 * dictionaries.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Practice_Query
    {
        public Dictionary<string,Dictionary<string,int>> practice_data;
        
    }
}
