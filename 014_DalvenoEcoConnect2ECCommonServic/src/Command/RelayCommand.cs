/*
 * Wraps a delegate as a WPF ICommand, with an optional predicate that decides whether the command
 * can run.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Dalveno.EcoConnect2.ECCommonServices.Command
{
	public class RelayCommand : ICommand 
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		public RelayCommand(Action<object> execute)
			: this(execute, null) 
		{
		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			// Without a predicate, the command is always enabled.
			return _canExecute == null || _canExecute(parameter);
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			// Only execute is required; a null predicate is allowed.
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			// Tied to CommandManager.RequerySuggested, so WPF asks CanExecute again on its own
			// requery events and nothing here needs to raise the event.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}
