using System;
using Xamarin.Forms;

namespace Privoto.Xamarin.Mvvm
{
    /// <summary>
    /// An ICommand over an action and its guard; Xamarin.Forms' Command does the work.
    /// </summary>
    public class RelayCommand : Command
    {
        public RelayCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
        }
    }
}
