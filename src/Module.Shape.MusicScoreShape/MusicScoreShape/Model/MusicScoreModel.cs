/*
 * Plain data with no change notice. MusicScoreItem copies all five of its fields.
 */
namespace DalviTra
{
    // 乐谱库的一条乐谱，字段同服务器返回
    public class MusicScoreModel
    {
        public string music_name { get; set; }
        public string composer { get; set; }
        public string type_name { get; set; }
        public string music_score { get; set; }
        public string numbermusic_score { get; set; }
    }
}
