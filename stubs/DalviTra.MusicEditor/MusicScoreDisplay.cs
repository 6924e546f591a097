// Stand-in for the score renderer (DalviTra.MusicEditor.MusicScoreDisplay), which is not here: a plain control
// that shows the title and part names of the MusicXML at Source, with the renderer's events and play state.
namespace DalviTra.MusicEditor
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using System.Xml.Linq;

    public class MusicScoreDisplay : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MusicScoreDisplay),
            new PropertyMetadata(null, (d, e) => ((MusicScoreDisplay)d).Render()));

        public static readonly DependencyProperty IsPlayProperty = DependencyProperty.Register("IsPlay", typeof(bool), typeof(MusicScoreDisplay),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((MusicScoreDisplay)d).Play((bool)e.NewValue)));

        private readonly TextBlock score = new TextBlock();

        public event Action Loading;
        public event Action<Rect> Rendered;
        public event Action<bool> CursorVisibleChanged;
        public event Action<FrameworkElement, Point> CursorChange;
        public event Action<string> ErrorHandling;

        public MusicScoreDisplay()
        {
            Content = score;
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool IsPlay
        {
            get { return (bool)GetValue(IsPlayProperty); }
            set { SetValue(IsPlayProperty, value); }
        }

        private void Render()
        {
            Loading?.Invoke();
            try
            {
                XDocument xml;
                using (var reader = XmlReader.Create(Source.AbsoluteUri, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    xml = XDocument.Load(reader);
                }
                var title = xml.Descendants("work-title").Concat(xml.Descendants("movement-title")).Take(1);
                score.Text = string.Join("\n", title.Concat(xml.Descendants("part-name")).Select(e => e.Value));
            }
            catch (Exception e)
            {
                score.Text = "";
                ErrorHandling?.Invoke(e.Message);
                return;
            }
            Rendered?.Invoke(new Rect(0, 0, ActualWidth, ActualHeight));
        }

        private void Play(bool play)
        {
            if (play)
            {
                CursorVisibleChanged?.Invoke(true);
                CursorChange?.Invoke(score, new Point(0, 0));
            }
        }

        // ends play, the cursor stays where it is
        public void StopOnly()
        {
            SetCurrentValue(IsPlayProperty, false);
        }

        // ends play and hides the cursor
        public void Stop()
        {
            StopOnly();
            CursorVisibleChanged?.Invoke(false);
        }
    }
}
