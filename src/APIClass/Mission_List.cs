/*
 * Nests two keyed collections. refresh_type maps keys to Refresh_Type entries, and each entry's
 * mission_data maps keys to Mission_Data holding an int mission_value and an int status.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Mission_List
    {
        
        public class Refresh_Type :  ApiTemplate
        {
            public Dict<Mission_Data> mission_data; 
            
            public class Mission_Data : ApiTemplate
            {
                public int mission_value; 
                public int status; 
            }
        }
        public Dict<Refresh_Type> refresh_type;
        
    }
}
