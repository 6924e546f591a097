/*
 * A node of the instrument category tree: an id, a name and child categories of the same type, so
 * categories can nest to any depth. Only IsChecked tells bindings when it changes.
 */
namespace DalviTraModel
{
    using GalaSoft.MvvmLight;
    using System.Collections.ObjectModel;

    // 乐器分类
    public class MICategory : ObservableObject
    {
        public int classify_id { get; set; }
        public string classify_name { get; set; }
        public ObservableCollection<MICategory> child_list { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }
    }
}
