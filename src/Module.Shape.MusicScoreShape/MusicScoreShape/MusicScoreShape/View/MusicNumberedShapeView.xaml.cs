/*
 * WPF view for the numbered music shape that hosts a CefSharp browser running a local HTML player.
 * Each time the control is loaded, or its bound MusicNumberedFile changes, a fresh browser is
 * built. When the page reports "loaded", the zip URL is passed to the page's zipFileUrl script. A
 * timer from TimerHelper calls UpdateLayout on the browser. Unloading disposes both the browser
 * and the timer.
 */
namespace DalviTra
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class MusicNumberedShapeView : UserControl
    {
        /// <summary>
        /// Every change of MusicNumberedFile reruns the Loaded handler, which rebuilds the browser
        /// so the page receives the new path.
        /// </summary>
        public static readonly DependencyProperty MusicNumberedFileProperty = DependencyProperty.Register("MusicNumberedFile", typeof(string), typeof(MusicNumberedShapeView), new PropertyMetadata("", (d, e) =>
        {
            ((MusicNumberedShapeView)d).MusicNumberedShapeView_Loaded(null, null);
        }));

        public string MusicNumberedFile
        {
            get { return (string)GetValue(MusicNumberedFileProperty); }
            set { SetValue(MusicNumberedFileProperty, value); }
        }

        private string webUrl = ("file://" + System.Windows.Forms.Application.StartupPath + "/Resource/web/musicnumberedshape/xunScorePlayer.html").Replace("\\", "/");

        private System.Timers.Timer timer;
        private CefSharpWeb.ICefBrowser browser = null;
        public MusicNumberedShapeView()
        {
            InitializeComponent();
            this.Loaded += MusicNumberedShapeView_Loaded;
            this.Unloaded += MusicNumberedShapeView_Unloaded;
        }

        private void MusicNumberedShapeView_Loaded(object sender, RoutedEventArgs e)
        {
            // GetBrowser does nothing until the control is loaded, so a binding change before load
            // is handled when the Loaded event fires.
            GetBrowser();
            if(browser != null)
            {
                // TimerHelper.Replay is given 300 and a callback that refreshes the browser's
                // layout while a browser exists.
                timer = TimerHelper.Replay(300, () => {
                    if (browser != null)
                    {
                        (browser as FrameworkElement).UpdateLayout();
                        Console.WriteLine("渲染刷新");
                    }
                });
            }
        }

        private void MusicNumberedShapeView_Unloaded(object sender, RoutedEventArgs e)
        {
            if(browser != null)
            {
                browser.Dispose();
                browser = null;
                // Clearing the grid removes the disposed browser from the visual tree.
                webGrid.Children.Clear();
            }
            if(timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        public void GetBrowser()
        {
            if(IsLoaded)
            {
                // Any earlier browser is removed and disposed first, so only one browser is ever
                // in webGrid.
                webGrid.Children.Clear();
                if(browser != null)
                {
                    browser.Dispose();
                    browser = null;
                }

                browser = WebBrowserHelper.CreateBrowser(webUrl, true, (action, parameter) => {
                    switch (action)
                    {
                        case "loaded":
                            // The file URL is sent only after the page signals "loaded", so the
                            // script function exists when it is called.
                            browser.ExecuteJavaScriptAsync("zipFileUrl(\"" + MusicNumberedFile + "\")");
                            break;
                        default:
                            break;
                    }
                });

                if (browser != null)
                {
                    webGrid.Children.Add(browser as UIElement);
                }
            }
        }

    }
}
