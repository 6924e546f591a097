/*
 * A score row in the library list. It holds the five server fields copied from a MusicScoreModel,
 * two local file names, and check and download state. Only the state properties go through Set, so
 * bindings follow checking and download progress; the other fields raise no change notice.
 */
namespace DalviTra
{
    using GalaSoft.MvvmLight;

    // 乐谱库列表中的一条乐谱：服务器数据，加上本地文件和下载状态
    public class MusicScoreItem : ObservableObject
    {
        public string music_name { get; set; }
        public string composer { get; set; }
        public string type_name { get; set; }
        public string music_score { get; set; }
        public string numbermusic_score { get; set; }
        /// <summary>
        /// The model constructor does not fill the local file names, so they stay null until
        /// assigned.
        /// </summary>
        public string music_score_local { get; set; }
        public string numbermusic_score_local { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { Set(ref _isDownloading, value); }
        }

        private int _downloadTotal;
        public int DownloadTotal
        {
            get { return _downloadTotal; }
            set { Set(ref _downloadTotal, value); }
        }

        private int _downloadCurrent;
        public int DownloadCurrent
        {
            get { return _downloadCurrent; }
            set { Set(ref _downloadCurrent, value); }
        }

        /// <summary>
        /// Leaves every string null, both flags false and both counts zero.
        /// </summary>
        public MusicScoreItem()
        {
        }

        /// <summary>
        /// Copies only the five server fields. A null model throws NullReferenceException.
        /// </summary>
        public MusicScoreItem(MusicScoreModel model)
        {
            music_name = model.music_name;
            composer = model.composer;
            type_name = model.type_name;
            music_score = model.music_score;
            numbermusic_score = model.numbermusic_score;
        }
    }
}
