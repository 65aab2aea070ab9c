/*
 * Holds paging counts, a long refresh time and the top guild name. It also holds the top and self
 * entries as Ranking_Data and a rank_list_data array of Ranking_List_Data.
 */
using static ElneRo.ApiGenerator;

namespace APIClass
{
    public class Player_Ranking_List
    {
        public long refresh_complete_time; 
        public int max_page_count; 
        public string top_one_guild_name; 
        public int self_rank_data_page; 
        public Ranking_Data top_one_rank_data;
        public Ranking_Data self_rank_data;
        public Ranking_List_Data[] rank_list_data;
        
    }

    /// <summary>
    /// Declared at namespace level, so any APIClass code can use it, but classes with their own
    /// nested Nickname hide it inside their bodies.
    /// </summary>
    public class Nickname :  ApiResponseData
    {
        public bool is_default; 
        public string str; 
        public string sn_id; 
    }
    public class Ranking_List_Data :  ApiResponseData
    {
        public string uid; 
        public Nickname nickname; 
        public int level; 
        public string unit_id; 
        public int unit_lv; 
        public int unit_quality_lv; 
        public int unit_star_lv; 
        public int rank; 
        public int score; 
    }
    /// <summary>
    /// Has the same fields as Ranking_List_Data yet is a distinct type, so a value of one cannot be
    /// assigned to the other.
    /// </summary>
    public class Ranking_Data :  ApiResponseData
    {
        public string uid; 
        public Nickname nickname; 
        public int level; 
        public string unit_id; 
        public int unit_lv; 
        public int unit_quality_lv; 
        public int unit_star_lv; 
        public int rank; 
        public int score; 
    }
}
