// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): ICommand implementations over delegates.
using System;
using System.Windows.Input;
using Prism.Navigation;

namespace Prism.Commands
{
    /// <summary>Shared part of the delegate commands: the CanExecuteChanged event.</summary>
    public abstract class DelegateCommandBase : ICommand
    {
        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        void ICommand.Execute(object parameter) => ExecuteUntyped(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecuteUntyped(parameter);

        /// <summary>Runs the command with an untyped parameter.</summary>
        protected abstract void ExecuteUntyped(object parameter);

        /// <summary>Asks the command with an untyped parameter.</summary>
        protected abstract bool CanExecuteUntyped(object parameter);
    }

    /// <summary>A command without parameter.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>Creates a command that can always run.</summary>
        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        /// <summary>Creates a command guarded by <paramref name="canExecute"/>.</summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>Runs the command.</summary>
        public void Execute() => _execute();

        /// <summary>Whether the command can run.</summary>
        public bool CanExecute() => _canExecute();

        /// <inheritdoc/>
        protected override void ExecuteUntyped(object parameter) => Execute();

        /// <inheritdoc/>
        protected override bool CanExecuteUntyped(object parameter) => CanExecute();
    }

    /// <summary>A command with a parameter of type <typeparamref name="T"/> (converted from the bound value).</summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>Creates a command that can always run.</summary>
        public DelegateCommand(Action<T> execute)
            : this(execute, _ => true)
        {
        }

        /// <summary>Creates a command guarded by <paramref name="canExecute"/>.</summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>Runs the command.</summary>
        public void Execute(T parameter) => _execute(parameter);

        /// <summary>Whether the command can run with <paramref name="parameter"/>.</summary>
        public bool CanExecute(T parameter) => _canExecute(parameter);

        /// <inheritdoc/>
        protected override void ExecuteUntyped(object parameter) => Execute(Convert(parameter));

        /// <inheritdoc/>
        protected override bool CanExecuteUntyped(object parameter)
            => ValueConverter.TryConvert(parameter, typeof(T), out var converted) && CanExecute((T)converted);

        private static T Convert(object parameter)
        {
            if (ValueConverter.TryConvert(parameter, typeof(T), out var converted))
            {
                return (T)converted;
            }
            throw new InvalidCastException($"Command parameter of type {parameter.GetType().FullName} cannot be converted to {typeof(T).FullName}.");
        }
    }
}
