/*
 * An ICommand whose Execute does nothing and whose CanExecute always returns true, so bound
 * controls stay enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using erpLinker.Towary;

namespace erpLinker.Command
{
    public class ShowMessageCommand : ICommand
    {
        public void Execute(object parameter)
        {
            
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
