// Stand-in for Sharpnado.TaskMonitor (not served here; namespace Sharpnado.Tasks): watches a task and
// calls back when it completes, faults or succeeds, so fire-and-forget work does not lose its errors.
using System;
using System.Threading.Tasks;

namespace Sharpnado.Tasks
{
    /// <summary>A watched task.</summary>
    public interface ITaskMonitor
    {
        /// <summary>The task watched.</summary>
        Task Task { get; }

        /// <summary>Completes after the callbacks have run (faults if a callback threw).</summary>
        Task Completion { get; }

        /// <summary>The task's exception when it faulted.</summary>
        AggregateException Exception { get; }

        bool IsCompleted { get; }

        bool IsFaulted { get; }

        bool IsCanceled { get; }

        bool IsSuccessfullyCompleted { get; }
    }

    /// <summary>Creates task monitors.</summary>
    public sealed class TaskMonitor : ITaskMonitor
    {
        private TaskMonitor(Task task)
        {
            Task = task ?? throw new ArgumentNullException(nameof(task));
        }

        /// <summary>Test hook: raised for each task watched, so a test can wait for the app's background work.</summary>
        public static event EventHandler<ITaskMonitor> Created;

        /// <summary>Test hook: raised when a task faults and no whenFaulted callback was given.</summary>
        public static event EventHandler<AggregateException> UnobservedFault;

        public Task Task { get; }

        public Task Completion { get; private set; }

        public AggregateException Exception => Task.Exception;

        public bool IsCompleted => Task.IsCompleted;

        public bool IsFaulted => Task.IsFaulted;

        public bool IsCanceled => Task.IsCanceled;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        /// <summary>
        /// Starts watching <paramref name="task"/>. When it ends, whenFaulted or whenSuccessfullyCompleted runs
        /// (as it applies), then whenCompleted, on the caller's synchronization context when there is one.
        /// </summary>
        public static ITaskMonitor Create(
            Task task,
            Action<ITaskMonitor> whenCompleted = null,
            Action<ITaskMonitor> whenFaulted = null,
            Action<ITaskMonitor> whenSuccessfullyCompleted = null)
        {
            var monitor = new TaskMonitor(task);
            monitor.Completion = monitor.WatchAsync(whenCompleted, whenFaulted, whenSuccessfullyCompleted);
            Created?.Invoke(null, monitor);
            return monitor;
        }

        private async Task WatchAsync(Action<ITaskMonitor> whenCompleted, Action<ITaskMonitor> whenFaulted, Action<ITaskMonitor> whenSuccessfullyCompleted)
        {
            try
            {
                await Task;
            }
            catch
            {
                // The outcome is read from the task itself below.
            }
            if (Task.IsFaulted)
            {
                if (whenFaulted != null)
                {
                    whenFaulted(this);
                }
                else
                {
                    UnobservedFault?.Invoke(this, Task.Exception);
                }
            }
            else if (IsSuccessfullyCompleted)
            {
                whenSuccessfullyCompleted?.Invoke(this);
            }
            whenCompleted?.Invoke(this);
        }
    }
}
