/*
 * Holds only story_id, an array of strings.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Story_List
    {
        public string[] story_id;
        
    }
}
