/*
 * Code-behind for the staff-notation score view. It shows a spinning loading hint while
 * scoreDisplay renders, and keeps the scroll viewer following the playback cursor. It stops
 * playback when the page changes to the selected part and on unload. Mouse moves within 100 ms of
 * a press are swallowed, and the wheel scrolls in fixed 60-unit steps.
 */
namespace DalviTra
{
    using DalviTra.MusicEditor;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Windows.Input;

    public partial class MusicScoreShapeView : UserControl
    {
        private const int PRESSED_SPAN = 100;

        private double last_y;
        /// <summary>
        /// MaxValue makes the span in OnMouseMove negative until the first press, so every move
        /// before any press is marked handled.
        /// </summary>
        private DateTime clickTime = DateTime.MaxValue;

        public MusicScoreShapeView()
        {
            InitializeComponent();

            AnimationHelper.SetRotateAnim(loadingImage, 1d);

            MessengerHelper.Register(this, CommonEvents.PageChangeMessage, msg => {
                if(((PageChangeMessage)msg.data).NewPage == PageType.SelectedPart)
                {
                    scoreDisplay.Stop();
                }
            });

            this.Unloaded += MusicScoreShapeView_Unloaded;
        }

        private void MusicScoreShapeView_Unloaded(object sender, RoutedEventArgs e)
        {
            scoreDisplay.StopOnly();
            HideLoding();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            clickTime = DateTime.Now;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var span = DateTime.Now - clickTime;
            var ifHandled = span.TotalMilliseconds > PRESSED_SPAN;
            // A move 50 ms after a press gives span 50, which is not above 100, so Handled is true
            // and the move is swallowed. At 150 ms it passes through. clickTime is never reset, so
            // all later moves pass.
            e.Handled = !ifHandled;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scroll = mainScroll;
            var oldY = scroll.VerticalOffset;

            if (e.Delta > 0)
            {
                // Each wheel event moves exactly 60 units, whatever the size of Delta; the event
                // is not marked handled.
                scroll.ScrollToVerticalOffset(oldY - 60);
            }
            else
            {
                scroll.ScrollToVerticalOffset(oldY + 60);
            }
        }

        private void ScrollReset()
        {
            var scroll = mainScroll;
            // The reset to the top is queued on the dispatcher, so it runs after the current
            // layout work.
            DispatcherHelper.BeginInvoke(() => {
                scroll.ScrollToVerticalOffset(0);
            });
        }

        private void ScrollTo(double y)
        {
            var scroll = mainScroll;

            // Cursor changes of 0.1 or less are skipped. The Y value is rounded to one decimal
            // first, so 120.04 after 120.0 causes no scroll.
            if (Math.Abs(last_y - y) > 0.1)
            {
                scroll.ScrollToVerticalOffset(y);
                last_y = y;
            }
        }

        private void OnCursorVisibleChanged(bool value)
        {
            ScrollReset();
        }

        private void OnCursorChange(FrameworkElement cursor, Point pos)
        {
            ScrollTo(Math.Round(pos.Y, 1));
        }

        private void ShowLoding()
        {
            loadingHint.Visibility = Visibility.Visible;
            mainScroll.Visibility = Visibility.Hidden;
        }

        private void HideLoding()
        {
            loadingHint.Visibility = Visibility.Hidden;
            mainScroll.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A new render hides the scroll viewer behind the hint and returns it to the top.
        /// </summary>
        private void ScoreDisplay_OnLoading()
        {
            ShowLoding();
            ScrollReset();
        }

        private void ScoreDisplay_OnRendered(Rect rect)
        {
            HideLoding();
        }

        #region 乐谱显示报错
        private void ScoreDisplay_OnErrorHandling(string text)
        {

        }
        #endregion
    }
}
