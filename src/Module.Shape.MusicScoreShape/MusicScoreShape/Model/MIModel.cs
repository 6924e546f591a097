/*
 * An instrument entry. Name and url are plain properties, and only Percent raises PropertyChanged
 * when its value changes.
 */
namespace DalviTraModel
{
    using GalaSoft.MvvmLight;

    // 乐器
    public class MIModel : ObservableObject
    {
        public string name { get; set; }
        public string url { get; set; }

        private float _percent;
        public float Percent
        {
            get { return _percent; }
            set { Set(ref _percent, value); }
        }
    }
}
