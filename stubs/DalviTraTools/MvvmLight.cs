// Stand-in for MvvmLight (GalaSoft.MvvmLight), which is not served here: ObservableObject and the two
// RelayCommands, with the members the module calls. Property change is handed on to CommunityToolkit.Mvvm.
namespace GalaSoft.MvvmLight
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    public class ObservableObject : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, newValue, propertyName);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}

namespace GalaSoft.MvvmLight.Command
{
    using System;
    using System.Windows.Input;

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// This stub discards subscribers, so the event never fires; MvvmLight's RelayCommand keeps
        /// them and raises them through RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute) : base(parameter => execute())
        {
        }
    }
}
