/*
 * Groups the five option lists of the score filter. Each list stays null until something assigns
 * it, since none has an initializer.
 */
namespace DalviTra
{
    using System.Collections.Generic;

    // 乐谱筛选条件
    public class MusicFilterModel
    {
        public List<MusicFilterItem> book_version_list { get; set; }
        public List<MusicFilterItem> grade_list { get; set; }
        public List<MusicFilterItem> volume_list { get; set; }
        public List<MusicFilterItem> music_list { get; set; }
        public List<MusicFilterItem> catalog_list { get; set; }
    }
}
