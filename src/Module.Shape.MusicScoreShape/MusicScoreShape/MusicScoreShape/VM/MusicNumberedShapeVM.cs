namespace DalviTra
{
    using System;
    using System.Windows;
    using US.EG;

    public class MusicNumberedShapeVM : ShapeBaseVM, IShapeWithBack
    {
        public IShapeBackExtStyle ExtStyle
        {
            get
            {
                // This is null when no Shape is attached, and the members below dereference it
                // without a check. So they must only run after a shape is assigned.
                return (MusicNumberedShapeExtStyle)Shape?.extensionStyle;
            }
        }

        public string MusicNumberedFile
        {
            get
            {
                if (!String.IsNullOrEmpty(((MusicNumberedShapeExtStyle)ExtStyle).file_local_path))
                {
                    var path = FileManager.GetPresentationPath(((MusicNumberedShapeExtStyle)ExtStyle).file_local_path);
                    if(!string.IsNullOrEmpty(path))
                    {
                        return "file://" + path.Replace("\\", "/");
                    }
                    else
                    {
                        return path;
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        public MusicNumberedShapeVM()
        {
            ThumbVisibilities[2] = Visibility.Hidden;
            ThumbVisibilities[4] = Visibility.Hidden;
            ThumbVisibilities[6] = Visibility.Hidden;
            ThumbVisibilities[8] = Visibility.Hidden;
        }

        private string _backgroundColor;
        public string BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                Set(ref _backgroundColor, value);
            }
        }

        private string _backgroundImage;
        public string BackgroundImage
        {
            get
            {
                return _backgroundImage;
            }
            set
            {
                Set(ref _backgroundImage, value);
            }
        }

        public void GetBackgroundFilePath(string url, Action<string> finish, Action fail = null)
        {
            HttpDownloadHelper.DownloadFileToPresentation(url, (fileName, ifSuccess) => {
                if (ifSuccess)
                {
                    finish?.Invoke(fileName);
                }
                else
                {
                    fail?.Invoke();
                }
            }, null, "png");
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            // This raise lets the view's MusicNumberedFile binding pick up the path now that shape
            // data is present.
            RaisePropertyChanged("MusicNumberedFile");

            var bgColor = ExtStyle.BackgroundColor;
            // Only colours starting with "#" are kept; any other non-empty string becomes null.
            BackgroundColor = !string.IsNullOrEmpty(bgColor) && bgColor.StartsWith("#") ?
                bgColor : null;

            var defaultImage = ExtStyle.DefaultImage;
            // While the stored image still equals the default, it is downloaded as a png, and
            // BackgroundImage is set only when the download succeeds. Once OnUnUsed has stored a
            // different value, later loads take that value directly.
            if (ExtStyle.BackgroundImage == defaultImage)
            {
                GetBackgroundFilePath(defaultImage, (path) => { BackgroundImage = path; });
            }
            else
            {
                BackgroundImage = ExtStyle.BackgroundImage;
            }
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            // If the default-image download has not finished or has failed, the current
            // BackgroundImage value is what gets written back.
            ExtStyle.BackgroundColor = BackgroundColor;
            ExtStyle.BackgroundImage = BackgroundImage;
        }
    }
}
