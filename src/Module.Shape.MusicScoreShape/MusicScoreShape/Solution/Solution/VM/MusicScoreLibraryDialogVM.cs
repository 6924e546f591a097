/*
 * Backs a dialog that browses a remote library of music scores, filters and pages it, previews one
 * score and inserts a chosen score into the editor as a shape. Show loads the filter lists once,
 * picks the first edition and runs a search. After that, each filter setter reloads the lists
 * below it in the chain of edition, grade, volume and tune, resets the selections below it and
 * searches again. Every search goes through the instance GetAudioMusicList, which sends the
 * current text, page and filter ids to the static request method and copies the reply into the
 * list, counts and status text.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using US.EG;

namespace DalviTra
{
    /// <summary>
    /// The constructor assigns Instance, so Instance refers to the most recently constructed
    /// object. The state shared by the methods here is the current query: SearchText, PageIndex,
    /// PageSize and the five filter selections.
    /// </summary>
    public class MusicScoreLibraryDialogVM : Singleton<MusicScoreLibraryDialogVM>, ISolutionVM
    {
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }
        private Visibility _isShow = Visibility.Collapsed;

        public MusicScoreLibraryDialogVM()
        {
            Instance = this;
        }

        public Visibility IsShow
        {
            get { return _isShow; }
            set
            {
                Set(ref _isShow, value);
                // Raised after every assignment, including one that leaves the value unchanged, so
                // listeners hear about each Show call.
                IsShowChangedEvent?.Invoke();
            }
        }
        private bool _showNext;
        public bool ShowNext
        {
            get { return _showNext; }
            set { Set(ref _showNext, value); }
        }
        private bool _isShowLoadingPic;
        public bool IsShowLoadingPic
        {
            get { return _isShowLoadingPic; }
            set { Set(ref _isShowLoadingPic, value); }
        }
        private bool _isShowEmpty;
        public bool IsShowEmpty
        {
            get { return _isShowEmpty; }
            set { Set(ref _isShowEmpty, value); }
        }
        private int _pageIndex;
        /// <summary>
        /// Holds the last page index that triggered a fetch. Starting at -1 means the first
        /// assignment, even of 0, loads a page.
        /// </summary>
        private int lastPageIndex = -1;
        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                Set(ref _pageIndex, value);
                // The setter always stores the value, but PageIndexChange fetches only when the
                // value differs from lastPageIndex. Setting 2 and then 2 again loads page 2 once.
                // Search touches neither field, so a new search reloads whichever page is current.
                PageIndexChange(value);
            }
        }
        private void PageIndexChange(int value)
        {
            if (lastPageIndex != value)
            {
                lastPageIndex = value;
                GetAudioMusicList();
            }
        }

        private int _totalCount;
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                Set(ref _totalCount, value);
            }
        }
        /// <summary>
        /// Number of items requested per page, 16 by default. It is sent with every list request.
        /// </summary>
        private int _pageSize = 16;
        public int PageSize
        {
            get { return _pageSize; }
            set { Set(ref _pageSize, value); }
        }
        private int totalpages;
        public int TotalPages
        {
            get
            {
                return totalpages;
            }
            set
            {
                Set(ref totalpages, value);
            }
        }

        private string searchText = "";
        public string SearchText
        {
            get { return searchText; }
            set
            {
                // Returning before Set skips both the notification and the scheduled search when
                // the text is unchanged.
                if (searchText == value)
                {
                    return;
                }
                Set(ref searchText, value);
                // The search is not run here. It is handed to TimerHelper with a 400 delay under
                // the key "Search".
                TimerHelper.Deley(400, Search, "Search");
            }
        }
        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                Set(ref _statusText, value);
            }
        }
        private ObservableCollection<MusicScoreItem> _musicScoreList = new ObservableCollection<MusicScoreItem>();
        public ObservableCollection<MusicScoreItem> MusicScoreList
        {
            get { return _musicScoreList; }
            set
            {
                Set(ref _musicScoreList, value);
            }
        }
        /// <summary>
        /// The score being previewed. SelectedScore replaces it, and UriPath then points at that
        /// score's local file once one is known.
        /// </summary>
        private MusicScoreItem _musicScore = new MusicScoreItem();
        public MusicScoreItem MusicScore
        {
            get { return _musicScore; }
            set
            {
                Set(ref _musicScore, value);
            }
        }
        private Uri _uriPath;
        public Uri UriPath
        {
            get { return _uriPath; }
            set
            {
                Set(ref _uriPath, value);
            }
        }
        private bool _isPlay;
        public bool IsPlay
        {
            get
            {
                return _isPlay;
            }
            set
            {
                Set(ref _isPlay, value);
            }
        }
        private const string 五线谱 = "五线谱";
        private const string 简谱 = "简谱";
        private ObservableCollection<MusicFilterItem> _editionList;
        public ObservableCollection<MusicFilterItem> EditionList
        {
            get { return _editionList; }
            set
            {
                Set(ref _editionList, value);
            }
        }

        private ObservableCollection<MusicFilterItem> _gradeList;
        public ObservableCollection<MusicFilterItem> GradeList
        {
            get { return _gradeList; }
            set
            {
                Set(ref _gradeList, value);
            }
        }

        private ObservableCollection<MusicFilterItem> _volumeList;
        public ObservableCollection<MusicFilterItem> VolumeList
        {
            get { return _volumeList; }
            set
            {
                Set(ref _volumeList, value);
            }
        }

        private ObservableCollection<MusicFilterItem> _tuneList;
        public ObservableCollection<MusicFilterItem> TuneList
        {
            get { return _tuneList; }
            set
            {
                Set(ref _tuneList, value);
            }
        }

        private ObservableCollection<MusicFilterItem> _catalogList;
        public ObservableCollection<MusicFilterItem> CatalogList
        {
            get { return _catalogList; }
            set
            {
                Set(ref _catalogList, value);
            }
        }
        /// <summary>
        /// Each placeholder getter builds a new item with id 0 and a label on every read. A
        /// selection reset to a placeholder therefore sends id 0 for that filter in the next
        /// request.
        /// </summary>
        private static MusicFilterItem EditionNull { get { return new MusicFilterItem(0, "版本"); } }
        private MusicFilterItem _edition = EditionNull;
        private static MusicFilterItem GradeNull { get { return new MusicFilterItem(0, "年级"); } }
        private MusicFilterItem _grade = GradeNull;
        private static MusicFilterItem VolumeNull { get { return new MusicFilterItem(0, "上下册"); } }
        private MusicFilterItem _volume = VolumeNull;
        private static MusicFilterItem TuneNull { get { return new MusicFilterItem(0, "乐谱类型"); } }
        private MusicFilterItem _tune = TuneNull;
        private static MusicFilterItem CatalogNull { get { return new MusicFilterItem(0, "目录"); } }
        private MusicFilterItem _catalog = CatalogNull;
        public MusicFilterItem Edition
        {
            get
            {
                return _edition;
            }
            set
            {
                // Null is replaced by the placeholder, so the setters never leave a selection
                // null.
                var e = value ?? EditionNull;
                Set(ref _edition, e);
                if (value != EditionNull)
                {
                    // Reloads the filter lists, then resets Grade, Volume and Tune by calling Set
                    // on their backing fields with the property names. This skips those setters,
                    // so no further reload starts. The catalog request then carries the edition id
                    // with grade and volume at 0; for an edition with id 2 it is (2, 0, 0). Search
                    // runs once that request finishes.
                    GetMusicFilter((data) =>
                    {
                        GradeList = new ObservableCollection<MusicFilterItem>(data.grade_list);
                        VolumeList = new ObservableCollection<MusicFilterItem>(data.volume_list);
                        TuneList = new ObservableCollection<MusicFilterItem>(data.music_list);
                        Set(ref _grade, GradeNull, "Grade");
                        Set(ref _volume, VolumeNull, "Volume");
                        Set(ref _tune, TuneNull, "Tune");
                        GetMusicFilterDetail(Edition == null ? 0 : Edition.id, Grade == null ? 0 : Grade.id, Volume == null ? 0 : Volume.id, () =>
                        {
                            Search();
                        });
                    });
                }
            }
        }

        public MusicFilterItem Grade
        {
            get
            {
                return _grade;
            }
            set
            {
                var e = value ?? GradeNull;
                Set(ref _grade, e);
                if (value != GradeNull)
                {
                    // Edition and its list stay as they are; only the volume and tune lists are
                    // replaced and those two selections reset. With edition 2 and grade 3, the
                    // catalog request is (2, 3, 0).
                    GetMusicFilter((data) =>
                    {
                        VolumeList = new ObservableCollection<MusicFilterItem>(data.volume_list);
                        TuneList = new ObservableCollection<MusicFilterItem>(data.music_list);
                        Set(ref _volume, VolumeNull, "Volume");
                        Set(ref _tune, TuneNull, "Tune");
                        GetMusicFilterDetail(Edition == null ? 0 : Edition.id, Grade == null ? 0 : Grade.id, Volume == null ? 0 : Volume.id, () =>
                        {
                            Search();
                        });
                    });
                }
            }
        }

        public MusicFilterItem Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                var e = value ?? VolumeNull;
                Set(ref _volume, e);
                if (value != VolumeNull)
                {
                    // Only the tune list and selection are reset. With edition 2, grade 3 and
                    // volume 1, the catalog request is (2, 3, 1).
                    GetMusicFilter((data) =>
                    {
                        TuneList = new ObservableCollection<MusicFilterItem>(data.music_list);
                        Set(ref _tune, TuneNull, "Tune");
                        GetMusicFilterDetail(Edition == null ? 0 : Edition.id, Grade == null ? 0 : Grade.id, Volume == null ? 0 : Volume.id, () =>
                        {
                            Search();
                        });
                    });
                }
            }
        }

        public MusicFilterItem Tune
        {
            get
            {
                return _tune;
            }
            set
            {
                var e = value ?? TuneNull;
                Set(ref _tune, e);
                // Tune and Catalog sit at the end of the chain: they reload no lists and only
                // search with the new selection.
                if (value != TuneNull)
                {
                    Search();
                }
            }
        }

        public MusicFilterItem Catalog
        {
            get
            {
                return _catalog;
            }
            set
            {
                var e = value ?? CatalogNull;
                Set(ref _catalog, e);
                if (value != CatalogNull)
                {
                    Search();
                }
            }
        }

        private RelayCommand _searchButton;
        public RelayCommand SearchButton
        {
            get
            {
                // Each command is created on first read, and the same instance is returned on
                // later reads.
                return _searchButton ?? (_searchButton = new RelayCommand(Search));
            }
        }

        private RelayCommand _closeSearchCommand;
        public RelayCommand CloseSearchCommand
        {
            get
            {
                return _closeSearchCommand ?? (_closeSearchCommand = new RelayCommand(ClearSearch));
            }
        }

        private RelayCommand<MusicScoreItem> _openScore;
        public RelayCommand<MusicScoreItem> OpenScore
        {
            get
            {
                return _openScore ?? (_openScore = new RelayCommand<MusicScoreItem>(score =>
                {
                    SelectedScore(score);
                }));
            }
        }

        private RelayCommand<MusicScoreItem> _addNotationScore;
        public RelayCommand<MusicScoreItem> AddNotationScore
        {
            get
            {
                return _addNotationScore ?? (_addNotationScore = new RelayCommand<MusicScoreItem>(AddNotationScoreCmd));
            }
        }

        private RelayCommand<MusicScoreItem> _addStaffScore;
        public RelayCommand<MusicScoreItem> AddStaffScore
        {
            get
            {
                return _addStaffScore ?? (_addStaffScore = new RelayCommand<MusicScoreItem>(AddStaffScoreCmd));
            }
        }

        /// <summary>
        /// Clears list highlighting, then asks MusicNumberedShapeManager to build a shape from the
        /// score. The progress callback marks the item as downloading and stores current and total
        /// counts for the view. The completion callback clears that flag and adds the shape to the
        /// editor VM.
        /// </summary>
        private void AddNotationScoreCmd(MusicScoreItem score)
        {
            HideDetail();
            MusicNumberedShapeManager.MusicNotationShape(score, (Shape shape) =>
            {
                score.IsDownloading = false;
                ShapesEditParams.PrepareEditorVM.AddNewShape(shape, -1, true);
            }, (int current, int total) => {
                score.IsDownloading = true;
                score.DownloadTotal = total;
                score.DownloadCurrent = current;
            });
        }
        /// <summary>
        /// Same flow as AddNotationScoreCmd, but the shape is built by MusicScoreShapeManager.
        /// </summary>
        private void AddStaffScoreCmd(MusicScoreItem score)
        {
            HideDetail();
            MusicScoreShapeManager.MusicScoreShape(score, (Shape shape) =>
            {
                score.IsDownloading = false;
                ShapesEditParams.PrepareEditorVM.AddNewShape(shape, -1, true);
            }, (int current, int total) => {
                score.IsDownloading = true;
                score.DownloadTotal = total;
                score.DownloadCurrent = current;
            });
        }
        private void ShowLog(string str)
        {
            TipManager.Tips(str);
        }
        /// <summary>
        /// An item without a music_score address only shows a tip and changes nothing else.
        /// Otherwise a cached local file is used if one exists. If not, the file is downloaded and
        /// its local name is stored on the item, so a later selection skips the download, and
        /// UriPath is set from that name.
        /// </summary>
        private void SelectedScore(MusicScoreItem score)
        {
            if (string.IsNullOrEmpty(score.music_score))
            {
                ShowLog("没有" + score.type_name + "文件");
                return;
            }
            HideDetail();

            MusicScore = score;
            if (MusicScoreShapeHelper.HasFilePath(score.music_score_local))
            {
                UriPath = MusicScoreShapeHelper.GetUri(score.music_score_local);
            }
            else
            {
                var path = score.music_score;
                DownloadMusicxml(path, (fileName) =>
                {
                    score.music_score_local = fileName;
                    UriPath = MusicScoreShapeHelper.GetUri(fileName);
                }, () =>
                {
                    ShowLog("下载乐谱["+ path + "]失败");
                });
            }
            // Highlighting runs at once, before any download finishes. It compares by music_name,
            // so every item sharing that name is checked.
            foreach (var item in MusicScoreList)
            {
                item.IsChecked = item.music_name == score.music_name;
            }
        }

        private void CancelScore()
        {
            foreach (var e in MusicScoreList)
            {
                e.IsChecked = false;
            }
        }
        /// <summary>
        /// Runs one list request from the current query. On success the list is replaced by a new
        /// collection rather than edited in place, IsShowEmpty is set when the count is 0, and the
        /// status text, TotalCount and TotalPages come from the reply. On failure the error is
        /// shown and the status text emptied, while the previous list stays.
        /// </summary>
        private void GetAudioMusicList()
        {
            GetAudioMusicList(SearchText, PageIndex, PageSize, Edition, Grade, Volume, Tune, Catalog, (List<MusicScoreItem> res, int count, int pagescount) =>
            {
                IsShowEmpty = count == 0;
                MusicScoreList = new ObservableCollection<MusicScoreItem>(res);

                StatusText = string.Format("当前为您搜索到{0}个结果", count);
                TotalCount = count;

                TotalPages = pagescount;
            }, (string err) =>
            {
                TipManager.Tips(err);
                StatusText = "";
            });
        }

        private void Search()
        {
            // Highlighting is cleared before the null check, so it is cleared even when no request
            // is sent. PageIndex is not reset, so searching while on page 3 asks for page 3 of the
            // new results.
            CancelScore();
            if(Edition == null)
            {
                return;
            }
            GetAudioMusicList();
            return;
        }

        private void ClearSearch()
        {
            // If SearchText was not empty, this assignment also schedules a delayed search.
            // Clearing a query then leads to the immediate Search below and a later one.
            SearchText = "";
            StatusText = "";
            Search();
        }

        private void HideDetail()
        {
            CancelScore();
        }

        private RelayCommand _playCommand;
        public RelayCommand PlayCommand
        {
            get
            {
                return _playCommand ?? (_playCommand = new RelayCommand(PlayScore));
            }
        }

        private RelayCommand _stopCommand;
        public RelayCommand StopCommand
        {
            get
            {
                return _stopCommand ?? (_stopCommand = new RelayCommand(StopScore));
            }
        }
        /// <summary>
        /// Play and stop only flip IsPlay; nothing else in this class starts or stops playback.
        /// </summary>
        private void PlayScore()
        {
            IsPlay = true;
        }

        private void StopScore()
        {
            IsPlay = false;
        }

        /// <summary>
        /// Downloads through HttpDownloadHelper with the extra arguments null and "musicxml". It
        /// passes the resulting file name to finish on success and calls fail otherwise; either
        /// callback may be null.
        /// </summary>
        public static void DownloadMusicxml(string url,Action<string> finish,Action fail = null)
        {
            HttpDownloadHelper.DownloadFileToPresentation(url, (string fileName, bool ifSuccess) =>
            {
                if (ifSuccess)
                {
                    finish?.Invoke(fileName);
                }
                else
                {
                    fail?.Invoke();
                }
            },null,"musicxml");
        }

        /// <summary>
        /// Each filter item is dereferenced for its id, so none may be null. The instance caller
        /// passes the property values, which the setters and field initialisers never leave null.
        /// </summary>
        public static void GetAudioMusicList(string content, int index, int size, MusicFilterItem edition, MusicFilterItem grade, MusicFilterItem volume, MusicFilterItem tune, MusicFilterItem catalog, Action<List<MusicScoreItem>, int, int> success, Action<string> fail = null)
        {
            var param = HttpParam.GetAudioMusicList(content ,index ,  size , edition.id , grade .id , volume .id , tune .id , catalog.id );
            HttpHelper.Post(param, (string msg, ResponseModel res) =>
            {
                // Converts each returned model into a view item, keeping the order of the reply.
                List<MusicScoreModel> list = res.GetListData<MusicScoreModel>();
                List<MusicScoreItem> dlist = new List<MusicScoreItem>();
                foreach (var e in list)
                {
                    dlist.Add(new MusicScoreItem(e));
                }

                int count = res.GetDataCount();
                int paginatorCount = 0;
                // The page total comes from the paginator's "total_pages" entry via
                // Convert.ToInt32, and a null or empty paginator gives 0. The result count is read
                // separately through GetDataCount.
                if (res.paginator != null && res.paginator.Count > 0)
                {
                    paginatorCount = Convert.ToInt32(res.paginator["total_pages"]);
                }
                success?.Invoke(dlist, count, paginatorCount);
            }, (string msg, ResponseModel res) =>
            {
                fail?.Invoke(msg);
            });
        }

        /// <summary>
        /// Loads the catalog list for the given edition, grade and volume ids. It resets Catalog to
        /// its placeholder directly, so Catalog's setter does not search. finish runs on both
        /// success and failure, so the Search chained by the filter setters still happens when this
        /// request fails, with the old catalog list and selection kept.
        /// </summary>
        public void GetMusicFilterDetail(int edition_id, int gradeid, int volume, Action finish = null)
        {
            var param = HttpParam.GetMusicFilter(edition_id  , gradeid , volume );
            HttpHelper.Post(param, (string msg, ResponseModel res) =>
            {
                MusicFilterModel data = res.GetData<MusicFilterModel>();
                CatalogList = new ObservableCollection<MusicFilterItem>(data.catalog_list);
                Set(ref _catalog, CatalogNull, "Catalog");
                finish?.Invoke();

            }, (string msg, ResponseModel res) =>
            {
                finish?.Invoke();
            });
        }
       
        /// <summary>
        /// Always asks with ids 0, 0, 0, so the request is the same whatever is selected. Callers
        /// in this class pass no fail callback. A failed request therefore leaves the dependent
        /// lists and selections unchanged and runs no search, even though the setter has already
        /// stored the new selection.
        /// </summary>
        public static void GetMusicFilter(Action<MusicFilterModel> success, Action<string> fail = null)
        {
            var param = HttpParam.GetMusicFilter(0, 0, 0);
            HttpHelper.Post(param, (string msg, ResponseModel res) =>
            {
                MusicFilterModel data = res.GetData<MusicFilterModel>();
                success?.Invoke(data);
            }, (string msg, ResponseModel res) =>
            {
                fail?.Invoke(msg);
            });
        }

        public void Show()
        {
            // Filters load only while EditionList is null or empty, so later calls reuse the lists
            // and the current selections.
            if(EditionList == null || EditionList.Count == 0)
            {
                GetMusicFilter((res) =>
                {
                    EditionList = new ObservableCollection<MusicFilterItem>(res.book_version_list);
                    GradeList = new ObservableCollection<MusicFilterItem>(res.grade_list);
                    VolumeList = new ObservableCollection<MusicFilterItem>(res.volume_list);
                    TuneList = new ObservableCollection<MusicFilterItem>(res.music_list);

                    // Assigning Edition goes through its setter, which can start its own reload
                    // and search; the lines after it then reset the lower selections and search
                    // again. An empty edition list yields null, which the setter turns into the
                    // placeholder.
                    Edition = EditionList.FirstOrDefault();
                    Set(ref _grade, GradeNull, "Grade");
                    Set(ref _volume, VolumeNull, "Volume");
                    Set(ref _tune, TuneNull, "Tune");
                    Search();
                });
            }
            // The dialog is made visible at once, without waiting for the filter request.
            IsShow = Visibility.Visible;
        }
    }
}
