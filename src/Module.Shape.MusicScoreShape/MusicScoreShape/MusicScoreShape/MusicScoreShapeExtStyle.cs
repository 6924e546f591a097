/*
 * Extra style of a score shape: the chosen MusicScoreItem, background colour and image, and the
 * shared default image.
 */
namespace DalviTra
{
    using US.EG;

    public class MusicScoreShapeExtStyle : IShapeBackExtStyle
    {
        public MusicScoreItem MusicScoreData { get; set; }
        public string BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public string DefaultImage { get { return MusicScoreShapeConfig.DefaultImage; } }
    }
}
