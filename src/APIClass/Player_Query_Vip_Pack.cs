/*
 * Holds query_vip_pack, a Dictionary mapping string keys to bool flags.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Query_Vip_Pack
    {
        public Dictionary<string,bool> query_vip_pack;
        
    }
}
