using System;
using System.ComponentModel;
using System.Windows.Input;

namespace KeyLibrary {
  /// <summary>
  /// An ICommand over delegates; without canExecute it is always executable. Given an owner, it
  /// raises CanExecuteChanged whenever the owner raises PropertyChanged, so a view re-queries
  /// CanExecute as the owner's state moves.
  /// </summary>
  public class DelegateCommand : ICommand {
    private readonly Action<object> execute;
    private readonly Func<object, bool> canExecute;

    public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null, INotifyPropertyChanged owner = null) {
      this.execute = execute;
      this.canExecute = canExecute;
      if (owner != null) {
        owner.PropertyChanged += (sender, e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) {
      return canExecute == null || canExecute(parameter);
    }

    public void Execute(object parameter) {
      execute(parameter);
    }
  }
}
