/*
 * View model for the staff-notation score shape. It reads a MusicScoreShapeExtStyle and exposes
 * the score file URI, title and composer for display. Play and stop commands act on the score
 * display control. Like the numbered shape's view model, OnDataLoaded pulls the background colour
 * and image from the extension style, downloading the default image when needed. OnUnUsed pushes
 * both back so they are saved with the shape.
 */
namespace DalviTra
{
    using GalaSoft.MvvmLight.Command;
    using DalviTra.MusicEditor;
    using System;
    using System.Windows;
    using US.EG;

    public class MusicScoreShapeVM : ShapeBaseVM, IShapeWithBack
    {
        public IShapeBackExtStyle ExtStyle
        {
            get
            {
                // This is null when no Shape is attached; OnDataLoaded and OnUnUsed dereference
                // it, so they need a shape to be set first.
                return (MusicScoreShapeExtStyle)Shape?.extensionStyle;
            }
        }

        private string _musicName;
        public string MusicName
        {
            get
            {
                return _musicName;
            }
            set
            {
                Set(ref _musicName, value);
            }
        }

        private string _composer;
        public string Composer
        {
            get
            {
                return _composer;
            }
            set
            {
                Set(ref _composer, value);
            }
        }

        private Uri _uriPath;
        public Uri UriPath
        {
            get
            {
                return _uriPath;
            }
            set
            {
                Set(ref _uriPath, value);
            }
        }

        private bool _isPlay;
        /// <summary>
        /// Toggled only by PlayClick; nothing here starts or pauses playback directly, so whatever
        /// binds to this property must act on the change.
        /// </summary>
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

        public MusicScoreShapeVM()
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

        private RelayCommand<MusicScoreDisplay> _playClick;
        public RelayCommand<MusicScoreDisplay> PlayClick
        {
            get
            {
                // The command is created on first access and cached, so every later read returns
                // the same instance. Its parameter is ignored; it only flips IsPlay.
                return _playClick ?? (_playClick = new RelayCommand<MusicScoreDisplay>(
                    display =>
                    {
                        IsPlay = !IsPlay;
                    }
                    ));
            }
        }

        private RelayCommand<MusicScoreDisplay> _stopClick;
        public RelayCommand<MusicScoreDisplay> StopClick
        {
            get
            {
                return _stopClick ?? (_stopClick = new RelayCommand<MusicScoreDisplay>(
                      display =>
                      {
                          // The display is passed as the command parameter; a null parameter
                          // throws here.
                          display.Stop();
                      }
                      ));
            }
        }

        public void GetBackgroundFilePath(string url, Action<string> finish, Action fail = null)
        {
            // The file is requested as a png. On failure only the optional fail callback runs, and
            // finish is not called.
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

            // The cast assumes a MusicScoreShapeExtStyle with non-null MusicScoreData.
            var extStyle = (MusicScoreShapeExtStyle)ExtStyle;
            var data = extStyle.MusicScoreData;
            // Loading order: first the score file URI and text fields from MusicScoreData, then
            // the background settings.
            UriPath = MusicScoreShapeHelper.GetUri(data.music_score_local);
            MusicName = data.music_name;
            Composer = data.composer;

            var bgColor = ExtStyle.BackgroundColor;
            // A non-empty colour is kept only if it starts with "#"; anything else becomes null.
            BackgroundColor = !string.IsNullOrEmpty(bgColor) && bgColor.StartsWith("#") ?
                bgColor : null;

            var defaultImage = ExtStyle.DefaultImage;
            // The default image URL is fetched to a local file asynchronously, and BackgroundImage
            // is set only on success. A stored non-default value is used as it is.
            if (extStyle.BackgroundImage == defaultImage)
            {
                GetBackgroundFilePath(defaultImage, (path) => { BackgroundImage = path; });
            }
            else
            {
                BackgroundImage = extStyle.BackgroundImage;
            }
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            // This write-back keeps the shape's saved background in step with edits made through
            // the two properties.
            ExtStyle.BackgroundColor = BackgroundColor;
            ExtStyle.BackgroundImage = BackgroundImage;
        }
    }
}
