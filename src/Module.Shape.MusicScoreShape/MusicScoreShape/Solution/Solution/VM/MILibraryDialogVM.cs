/*
 * View model behind the instrument-library dialog. It fetches the category tree, flattens it to
 * leaf categories and loads the instrument list for a chosen category or a typed search, exposing
 * loading, empty and status values for binding. Show makes the dialog visible and loads categories
 * if none are held. The category response selects a leaf and runs the category command, which
 * clears the search text and requests the list. GetMIList does nothing while the dialog is hidden,
 * so IsShow must be Visible before any list request. A relationship-update message clears both
 * collections so the next Show reloads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DalviTraModel;
using DalviTraTools;
using DalviTra.Mutualization;
using System.Windows;
using DalviTra.MusicEditor;

namespace DalviTra
{
    // 乐器库模型
    public class MILibraryDialogVM : BaseVM, ISolutionVM
    {
        static MILibraryDialogVM instance = null;
        public static MILibraryDialogVM Instance
        {
            get
            {
                // Created on first read only when the field is empty; the constructor also writes
                // this field, so whichever object was constructed last is what Instance returns.
                if (instance == null)
                {
                    instance = new MILibraryDialogVM();
                }
                return instance;
            }
        }
        private Visibility isShow = Visibility.Collapsed;
        private bool _showNext;
        private bool isShowLodingPic = false;
        private bool _isShowEmpty = false;
        private string searchText = "";

        private string _statusText;
        private ObservableCollection<MICategory> mIcategoryDataItem;
        private bool _IsLoadedCategoryData = false;
        private MICategory _mISelectedCategory;
        private ObservableCollection<MIModel> mIDataItem;
        //是否显示弹窗
        public IsShowChangedDelegate IsShowChangedEvent { get; set; }

        //搜索命令
        private RelayCommand _searchCommand;
        //选择分类命令
        private RelayCommand<MICategory> _mISelectedCategoryCommand;
        //关闭搜索
        private RelayCommand _closeSerchCommand;
        //添加乐器命令
        private RelayCommand<MIModel> _addMIShapeCommand;
        public MILibraryDialogVM() : base()
        {
            instance = this;
            // Subscribes to the relationship update that ProcessEvent handles.
            Register(new List<object>()
            {
                LoginEvents.UpdateMyRelationship});
        }

        public override void ProcessEvent(MsgBase msg)
        {
            // Matches by pattern on msgId; only LoginEvents.UpdateMyRelationship does anything,
            // and other messages fall through untouched.
            switch (msg.msgId)
            {
                case LoginEvents eventVal:
                    switch (eventVal)
                    {
                        case LoginEvents.UpdateMyRelationship:
                            //数据全部清空重新加载时避免找不到上次选择的分类
                            MICategoryDataItem = null;
                            // MISelectedCategory is kept, so Show can re-run the category command
                            // for it once the list is null.
                            MIDataItem = null;
                            break;
                    }
                    break;
            }
        }

        public Visibility IsShow
        {
            get
            {
                return isShow;
            }
            set
            {
                isShow = value;
                RaisePropertyChanged("IsShow");
                // Raised on every set, even when the value does not change.
                IsShowChangedEvent?.Invoke();
            }
        }
        /// <summary>
        /// 标记当前是否有更多数据
        /// </summary>
        public bool ShowNext
        {
            get
            {
                return _showNext;
            }
            set
            {
                Set(ref _showNext, value);
            }
        }
        public bool IsShowLodingPic { get => isShowLodingPic; set => Set(ref isShowLodingPic, value); }
        public bool IsShowEmpty { get => _isShowEmpty; set { _isShowEmpty = value; RaisePropertyChanged(() => IsShowEmpty); } }
        public string SearchText
        {
            get => searchText;
            set
            {
                if (searchText == value) return;
                searchText = value;
                RaisePropertyChanged("SearchText");
                // The callback reads SearchText when it fires rather than capturing the typed
                // value, so it searches the latest text; if the text has been cleared by then,
                // nothing is searched.
                TimerHelper.Deley(400, () =>
                {
                    if (SearchText == null || SearchText == "") return;
                    SerchCommand.Execute(null);
                }, "WordSerchCommand");
            }
        }
        //搜索状态文字
        public string StatusText { get => _statusText; set { _statusText = value; RaisePropertyChanged(() => StatusText); } }
        public ObservableCollection<MICategory> MICategoryDataItem { get => mIcategoryDataItem; set { mIcategoryDataItem = value; RaisePropertyChanged("MICategoryDataItem"); } }

        public bool IsLoadedCategoryData
        {
            get => _IsLoadedCategoryData; set
            {
                _IsLoadedCategoryData = value;
                RaisePropertyChanged(() => IsLoadedCategoryData);
            }
        }
        public MICategory MISelectedCategory
        {
            get { return _mISelectedCategory; }
            set
            {
                _mISelectedCategory = value;
                RaisePropertyChanged(() => MISelectedCategory);
            }
        }
        public ObservableCollection<MIModel> MIDataItem
        {
            get
            {
                return mIDataItem;
            }
            set
            {
                mIDataItem = value;
                RaisePropertyChanged("MIDataItem");
            }
        }
        //显示乐器库
        public void Show()
        {
            IsShow = Visibility.Visible;
            // A null category collection means the first Show or one after a relationship update,
            // and only then are categories requested.
            if (MICategoryDataItem == null) InitData();
            //恢复上次查找内容
            if (MIDataItem == null && MISelectedCategory != null)
            {
                // Runs after a relationship update, when the list was cleared but the remembered
                // category survived.
                MISelectedCategoryCommand.Execute(MISelectedCategory);
            }
        }

        public void InitData()
        {
            GetMICategoryList();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public RelayCommand SerchCommand => _searchCommand ?? (_searchCommand = new RelayCommand(() =>
        {
            if (SearchText == null || SearchText.Equals(String.Empty) || SearchText.Equals(""))
            {
                StatusText = "请输入乐器名称进行搜索";
                return;
            }
            if (!HttpHelper.IfNetworkReachable)
            {
                StatusText = "网络已断开...";
                return;
            }
            // GetMIList sends SearchText.Trim() as the query and 0 as the category id, whatever is
            // passed as the second argument.
            GetMIList(0, SearchText);
            //可能选择过分类，清空分类选择项避免搜索时显示选择分类状态，取消选择时则自动清除
            if (MISelectedCategory != null)
            {
                // Only the check mark is cleared; MISelectedCategory still holds the item, so Show
                // can restore it later.
                MISelectedCategory.IsChecked = false;
            }
        }));

        public RelayCommand<MICategory> MISelectedCategoryCommand => _mISelectedCategoryCommand ?? (_mISelectedCategoryCommand = new RelayCommand<MICategory>(data =>
        {
            MISelectedCategory = data;
            // Clearing the text first makes the request send an empty query, and the debounced
            // search sees empty text and skips. A null parameter throws at data.classify_id.
            SearchText = "";
            GetMIList(data.classify_id, SearchText);
        }));

        public RelayCommand CloseSerchCommand => _closeSerchCommand ?? (_closeSerchCommand = new RelayCommand(() =>
        {
            SearchText = "";
        }));
        //添加乐器
        public RelayCommand<MIModel> AddMIShapeCommand => _addMIShapeCommand ?? (_addMIShapeCommand = new RelayCommand<MIModel>(data =>
        {
            try
            {
                // Exceptions from reading the url or thrown synchronously by AppendOutsideQjGuid
                // land in the catch below; later outcomes arrive through the success callback.
                var guid = UrlParameterHelper.GetGuidFromUrl(data.url);
                ShapesEditParams.PrepareEditorVM.AppendOutsideQjGuid(guid, (success) =>
                {
                    if (success)
                    {
                        TipManager.Tips("乐器添加成功");
                    }
                    else
                    {
                        TipManager.Tips("乐器添加失败");
                    }
                }, (pro) =>
                {
                    // The progress value is scaled by 100, so 0.35 becomes 35.
                    data.Percent = (float)pro * 100
                    ;
                });
            }
            catch
            {
                TipManager.Tips("乐器添加失败");
            }

        }));
        //获取乐器分类信息
        public void GetMICategoryList()
        {
            try
            {
                // Set before posting so the spinner shows during the request; every exit path
                // below clears it.
                IsShowLodingPic = true;
                IsShowEmpty = false;
                HttpHelper.Post(HttpParam.GetMICategoryList(), (result, response) =>
                {
                    try
                    {
                        // If GetData returns null, the collection constructor throws
                        // ArgumentNullException, which the inner catch turns into the empty state.
                        var datas = new ObservableCollection<MICategory>(response.GetData<List<MICategory>>());
                        if (datas != null && datas.Count >= 0)
                        {
                            var lastdatas = FindLastLevelMICategory(datas);
                            if (lastdatas.Count >= 0)
                            {
                                MICategoryDataItem = lastdatas;
                                if (MISelectedCategory == null)
                                {
                                    // Keeps a remembered category across reloads; an empty leaf
                                    // list makes index 0 throw, handled by the inner catch.
                                    MISelectedCategory = MICategoryDataItem[0];

                                }
                                MISelectedCategory.IsChecked = true;
                                IsLoadedCategoryData = true;
                                // Requests the instrument list for the selected leaf, which also
                                // clears SearchText.
                                MISelectedCategoryCommand.Execute(MISelectedCategory);
                            }
                        }
                        IsShowLodingPic = false;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        IsShowLodingPic = false;
                        IsShowEmpty = true;
                    }
                }, (err) =>
                {
                    // Request failure reported by HttpHelper: stop the spinner and show the empty
                    // state.
                    IsShowLodingPic = false;
                    IsShowEmpty = true;
                });
            }
            catch (Exception e)
            {
                // Catches exceptions thrown synchronously while building or posting the request.
                Console.WriteLine(e);
                IsShowLodingPic = false;
                IsShowEmpty = true;
            }

        }
        // 递归找到所有的最后一级数据
        public ObservableCollection<MICategory> FindLastLevelMICategory(ObservableCollection<MICategory> allMICategory)
        {
            // Depth-first, keeping input order, and parent nodes are never included. For A with
            // children B and C, C having child D, followed by E, the result is B, D, E.
            ObservableCollection<MICategory> MICategoryDatas = new ObservableCollection<MICategory>();
            foreach (var item in allMICategory)
            {
                // 如果为空或者数量为0，表示已经挖到最后一层
                if (item.child_list == null || item.child_list.Count == 0)
                {
                    MICategoryDatas.Add(item);
                }
                else
                {
                    // 如果不为空则继续向下寻找
                    foreach (var x in FindLastLevelMICategory(item.child_list))
                    {
                        MICategoryDatas.Add(x);
                    }
                }
            }
            return MICategoryDatas;
        }
        //获取乐器库
        public void GetMIList(int categoryId, string context = null)
        {
            StatusText = String.Empty;
            // StatusText is cleared even when the dialog is hidden and no request is made.
            if (IsShow != Visibility.Visible) return;

            if (!HttpHelper.IfNetworkReachable)
            {
                // Checked before the spinner is set, so a disconnected network leaves the loading
                // and empty flags unchanged.
                StatusText = "网络已断开...";
                return;
            }
            IsShowLodingPic = true;
            IsShowEmpty = false;
            // The query is SearchText trimmed; the context argument is not read.
            HttpHelper.Post(HttpParam.GetMIList(categoryId, SearchText.Trim()), (result, response) =>
            {
                IsShowLodingPic = false;
                // The collection is replaced on each response. Zero items blanks the status and
                // shows the empty state; five items produce a status ending in 5.
                MIDataItem = new ObservableCollection<MIModel>(response.GetListData<MIModel>());
                if (MIDataItem.Count == 0)
                {
                    StatusText = string.Empty;
                    IsShowEmpty = true;
                }
                else
                {
                    StatusText = "当前为您搜到相关结果" + MIDataItem.Count + "个";
                }

            }, (errStr) =>
            {
                // An empty collection rather than null, so a later Show does not re-request this
                // category.
                MIDataItem = new ObservableCollection<MIModel>();
                IsShowLodingPic = false;
                IsShowEmpty = true;
            });
        }
    }
}
