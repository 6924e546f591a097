/*
 * DefaultImage is rebuilt from HttpHelper.ServerUrl on every read.
 */
namespace DalviTra
{
    public static class MusicScoreShapeConfig
    {
        // 默认背景图，在乐谱库服务器上
        public static string DefaultImage { get { return HttpHelper.ServerUrl + "files/background.png"; } }
    }
}
