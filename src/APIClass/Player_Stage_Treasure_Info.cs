/*
 * Holds only treasure_data, an array of strings.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Stage_Treasure_Info
    {
        public string[] treasure_data;
        
    }
}
