// Stand-in for the CefSharp browser (CefSharpWeb.ICefBrowser, WebBrowserHelper), which is not to be had here:
// a plain control that shows its url and the last script it was given, and reports "loaded" once it is shown.
namespace CefSharpWeb
{
    using System;

    public interface ICefBrowser : IDisposable
    {
        void ExecuteJavaScriptAsync(string script);
    }
}

namespace DalviTra
{
    using CefSharpWeb;
    using System;
    using System.Windows.Controls;

    public static class WebBrowserHelper
    {
        public static ICefBrowser CreateBrowser(string url, bool allowFileAccess, Action<string, object> callback)
        {
            return new StandInBrowser(url, callback);
        }
    }

    public class StandInBrowser : TextBlock, ICefBrowser
    {
        private readonly string _url;

        public StandInBrowser(string url, Action<string, object> callback)
        {
            _url = url;
            Text = url;
            Loaded += (sender, e) => callback("loaded", null);
        }

        public void ExecuteJavaScriptAsync(string script)
        {
            Text = _url + "\n" + script;
        }

        public void Dispose()
        {
        }
    }
}
