// Stand-in for Xamarin.CommunityToolkit.ObjectModel.AsyncCommand: an ICommand running an async delegate.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : ICommand
    {
        readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute)
        {
            this.execute = execute;
        }

        // Always executable; the app never passes a canExecute.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        // Fire and forget, as the toolkit does: an exception from the delegate is rethrown on the
        // caller's synchronization context (the UI thread).
        public async void Execute(object parameter)
        {
            await execute();
        }
    }
}
