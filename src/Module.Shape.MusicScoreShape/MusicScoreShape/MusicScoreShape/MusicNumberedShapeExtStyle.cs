/*
 * Extra style of a numbered-score shape: a local file path, background colour and image, and the
 * shared default image.
 */
namespace DalviTra
{
    using US.EG;

    public class MusicNumberedShapeExtStyle : IShapeBackExtStyle
    {
        public string file_local_path { get; set; }
        public string BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public string DefaultImage { get { return MusicScoreShapeConfig.DefaultImage; } }
    }
}
