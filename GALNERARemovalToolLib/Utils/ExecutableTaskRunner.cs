using System;
using System.Threading;
using System.Threading.Tasks;
using GALNERARemovalToolLib.Commons;

namespace GALNERARemovalToolLib.Utils
{
    /// <summary>
    /// Runs one task that can be paused, resumed and cancelled at the points where it calls
    /// CheckPauseAndCancellation.
    /// </summary>
    public class ExecutableTaskRunner
    {
        private readonly Func<Task> _taskMethod;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly ManualResetEventSlim _resumed = new ManualResetEventSlim(true);

        public ExecutableTaskRunner(Func<Task> taskMethod)
        {
            _taskMethod = taskMethod;
        }

        public event Action<ProcessStatus>? StatusChanged;

        public ProcessStatus CurrentStatus { get; private set; }

        public async Task RunAsync()
        {
            SetStatus(ProcessStatus.Running);
            try
            {
                await _taskMethod();
                SetStatus(ProcessStatus.Completed);
            }
            catch (OperationCanceledException)
            {
                SetStatus(ProcessStatus.Cancelled);
            }
        }

        /// <summary>
        /// Asks the task to stop at its next check; it is Paused once it gets there.
        /// </summary>
        public void Pause()
        {
            _resumed.Reset();
            SetStatus(ProcessStatus.Pausing);
        }

        /// <summary>
        /// Waits here while a pause is asked for, until Resume or Cancel; throws
        /// OperationCanceledException once cancelled.
        /// </summary>
        public void CheckPauseAndCancellation()
        {
            if (CurrentStatus == ProcessStatus.Pausing)
            {
                SetStatus(ProcessStatus.Paused);
                _resumed.Wait();
            }
            _cancellation.Token.ThrowIfCancellationRequested();
        }

        public void Resume()
        {
            SetStatus(ProcessStatus.Running);
            _resumed.Set();
        }

        public void Cancel()
        {
            _cancellation.Cancel();
            _resumed.Set();
        }

        private void SetStatus(ProcessStatus status)
        {
            CurrentStatus = status;
            StatusChanged?.Invoke(status);
        }
    }
}
