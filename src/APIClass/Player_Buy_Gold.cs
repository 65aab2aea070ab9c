/*
 * Wraps a single Buy_Gold object with two int fields named CriticalStrike2 and CriticalStrike3 and
 * an int cost.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Buy_Gold
    {
        
        public class Buy_Gold :  ApiResponseData
        {
            public int CriticalStrike2; 
            public int CriticalStrike3; 
            public int cost; 
        }
        public Buy_Gold buy_gold;
        
    }
}
