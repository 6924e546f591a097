// Stand-in for the score renderer (DalviTra.MusicEditor.MusicScoreDisplay), which is not here: a plain
// control with the renderer's events and its two ways to stop.
namespace DalviTra.MusicEditor
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class MusicScoreDisplay : UserControl
    {
        public event Action Loading;
        public event Action<Rect> Rendered;
        public event Action<bool> CursorVisibleChanged;
        public event Action<FrameworkElement, Point> CursorChange;
        public event Action<string> ErrorHandling;

        public void Stop()
        {
        }

        public void StopOnly()
        {
        }
    }
}
