/*
 * Holds item_data, a plain Dictionary mapping string keys to int values.
 */
using System.Collections.Generic;
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Item
    {
        public Dictionary<string,int> item_data;
        
    }
}
