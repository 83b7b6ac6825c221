namespace App.CryptoboxService {
    using System;
    class BackgroundTask : IExtendedTaskState, ITaskState
    {
        private System.Threading.Tasks.Task task;
        private System.Threading.CancellationTokenSource tokenSource;
        internal BackgroundTask(Action action)
            : base()
        {
            tokenSource = new System.Threading.CancellationTokenSource();
            // The token only stops the action if it has not started yet; a running action is not
            // interrupted by it.
            task = System.Threading.Tasks.Task.Factory.StartNew(action, tokenSource.Token);
        }
        public void Finish()
        {
            ReleaseResources(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Passing false still cancels the token (Reset) but keeps the token source and task alive.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            if (tokenSource != null)
            {
                Reset();
                if (disposing != false)
                {
                    tokenSource.Dispose();
                    // Clearing these makes a second release a no-op, but later use of Code,
                    // Status, Reset or Complete throws NullReferenceException.
                    tokenSource = null;
                    task = null;
                }
            }
        }
        public uint Code
        {
            get
            {
                return (uint)task.Id;
            }
        }
        public Exception Error
        {
            get
            {
                return null;
            }
        }
        public System.Threading.Tasks.TaskStatus Status
        {
            get
            {
                return task.Status;
            }
        }
        public void Reset()
        {
            tokenSource.Cancel();
        }
        public void Release()
        {
            ReleaseResources(true);
        }
        public void Complete()
        {
            // Blocks until the action ends and rethrows its exception unwrapped rather than as
            // AggregateException. A task that Reset cancelled before its action started has
            // nothing to wait for.
            try
            {
                task.GetAwaiter().GetResult();
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
            }
        }
    }
}
