/*
 * Base for the viewer's commands: subclasses supply Execute, CanExecute returns true unless
 * overridden, and OnCanExecutedChanged raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace ViewerUI.ViewModels.Commands
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public abstract void Execute(object parameter);
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        protected void OnCanExecutedChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }
    }
}
