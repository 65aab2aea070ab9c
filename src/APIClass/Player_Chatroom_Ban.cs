/*
 * Carries a single bool, is_ban, and nothing else.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Chatroom_Ban
    {
        public bool is_ban; 
    }
}
