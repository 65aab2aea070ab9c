/*
 * Maps string keys to int arrays in party_data, beside an int use_party.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Party
    {
        public Dictionary<string,int[]> party_data;
        public int use_party; 
    }
}
