using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// An action a view invokes, such as a button's click; CanExecute tells whether it may run now.
    /// </summary>
    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    /// <summary>
    /// A command that relays to delegates; with no canExecute it can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            execute();
        }
    }
}
