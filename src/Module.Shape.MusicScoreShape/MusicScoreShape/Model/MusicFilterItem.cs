/*
 * One id and name option in a score filter list, usually filled through the constructor.
 */
namespace DalviTra
{
    // 乐谱筛选项：版本、年级、上下册、乐谱类型、目录
    public class MusicFilterItem
    {
        public int id { get; set; }
        public string name { get; set; }

        public MusicFilterItem(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
