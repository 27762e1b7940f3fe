// Stand-in for Xamarin.CommunityToolkit.ObjectModel.AsyncCommand<T>: an ICommand running an async delegate with a typed parameter.
using System;
using System.Threading.Tasks;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        readonly Func<T, Task> execute;

        public AsyncCommand(Func<T, Task> execute)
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

        public Task ExecuteAsync(T parameter) => execute(parameter);

        // A null parameter gives default(T); any other must be a T.
        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter == null ? default : (T)parameter);
        }
    }
}
