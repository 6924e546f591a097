// Stand-ins for the editor's shared tools (namespaces DalviTra, DalviTraTools, DalviTra.Mutualization), which
// are not here: the members the module calls, doing their work in the plainest way. Timer callbacks come back
// on the caller's SynchronizationContext (the WPF dispatcher when an Application runs), else on the pool.
namespace DalviTra
{
    using DalviTra.Mutualization;
    using GalaSoft.MvvmLight;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public delegate void IsShowChangedDelegate();

    public interface ISolutionVM
    {
        Visibility IsShow { get; set; }
        IsShowChangedDelegate IsShowChangedEvent { get; set; }
        void Show();
    }

    public class Singleton<T> : ObservableObject where T : class, new()
    {
        private static T _instance;
        public static T Instance
        {
            get { return _instance ?? (_instance = new T()); }
            protected set { _instance = value; }
        }
    }

    public static class TipManager
    {
        public static void Tips(string text)
        {
            Console.WriteLine(text);
        }
    }

    public static class TimerHelper
    {
        private static readonly Dictionary<string, object> lastCalls = new Dictionary<string, object>();

        // runs the action once, ms after the last call with the same key
        public static async void Deley(int ms, Action action, string key)
        {
            var call = new object();
            lock (lastCalls)
            {
                lastCalls[key] = call;
            }
            await Task.Delay(ms);
            lock (lastCalls)
            {
                if (lastCalls[key] != call)
                {
                    return;
                }
            }
            action();
        }

        public static System.Timers.Timer Replay(int ms, Action action)
        {
            var context = SynchronizationContext.Current;
            var timer = new System.Timers.Timer(ms);
            timer.Elapsed += (sender, e) =>
            {
                if (context == null)
                {
                    action();
                }
                else
                {
                    context.Post(state => action(), null);
                }
            };
            timer.Start();
            return timer;
        }
    }

    public static class DispatcherHelper
    {
        public static void BeginInvoke(Action action)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(action);
        }
    }

    public static class AnimationHelper
    {
        public static void SetRotateAnim(UIElement element, double seconds)
        {
            var rotate = new RotateTransform();
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = rotate;
            rotate.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, TimeSpan.FromSeconds(seconds)) { RepeatBehavior = RepeatBehavior.Forever });
        }
    }

    public static class ColorHelper
    {
        public static Brush StringToBrush(string color)
        {
            return (Brush)new BrushConverter().ConvertFromString(color);
        }
    }

    public enum CommonEvents
    {
        PageChangeMessage
    }

    public enum PageType
    {
        SelectedPart
    }

    public class PageChangeMessage
    {
        public PageType NewPage;
    }

    // the editor's message bus: the host sends, the registered actions receive
    public static class MessengerHelper
    {
        private static readonly Dictionary<object, Action<MsgBase>> handlers = new Dictionary<object, Action<MsgBase>>();

        public static void Register(object recipient, object msgId, Action<MsgBase> action)
        {
            Action<MsgBase> registered;
            handlers.TryGetValue(msgId, out registered);
            handlers[msgId] = registered + action;
        }

        public static void Send(object msgId, object data)
        {
            Action<MsgBase> registered;
            if (handlers.TryGetValue(msgId, out registered))
            {
                registered(new MsgBase { msgId = msgId, data = data });
            }
        }
    }

    public static class FileManager
    {
        // the folder of the open presentation
        public static string PresentationFolder = Path.Combine(Path.GetTempPath(), "MusicScoreShape");

        public static string GetPresentationPath(string fileName)
        {
            return Path.Combine(PresentationFolder, fileName);
        }
    }

    public class ButtonWithIcon : Button
    {
    }
}

namespace DalviTra.Mutualization
{
    using GalaSoft.MvvmLight;
    using System.Collections.Generic;

    public enum LoginEvents
    {
        UpdateMyRelationship
    }

    public class MsgBase
    {
        public object msgId;
        public object data;
    }

    public class BaseVM : ObservableObject
    {
        protected void Register(List<object> msgIds)
        {
            foreach (var msgId in msgIds)
            {
                MessengerHelper.Register(this, msgId, ProcessEvent);
            }
        }

        public virtual void ProcessEvent(MsgBase msg)
        {
        }
    }
}

namespace DalviTraTools
{
    using System;

    public static class UrlParameterHelper
    {
        // the value of the url's "guid" parameter
        public static string GetGuidFromUrl(string url)
        {
            foreach (var pair in new Uri(url).Query.TrimStart('?').Split('&'))
            {
                var parts = pair.Split('=');
                if (parts[0] == "guid" && parts.Length == 2)
                {
                    return Uri.UnescapeDataString(parts[1]);
                }
            }
            return null;
        }
    }
}
