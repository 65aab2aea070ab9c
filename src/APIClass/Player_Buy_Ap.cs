/*
 * Declares one nested type derived from ApiTemplate that adds no members.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Buy_Ap
    {
        
        public class Dict_Data_Class : ApiTemplate
        {
        }
    }
}
