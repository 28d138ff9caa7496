using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Core
{
    class SingleInstance : IDisposable
    {
        private readonly string Name;
        private EventWaitHandle Handle = null;
        private Task SignalTask = null;
        private bool Actual = true;

        public SingleInstance(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Returns false when another instance already owns the named event, after signalling it so
        /// that instance runs nextStartup.
        /// </summary>
        public bool Startup(Action nextStartup)
        {
            // If we receive this event, it means that the handle
            // is registered with the system since we can open it.            
            try
            {
                // Opening succeeds only if another process created the event, which marks this one
                // as a second instance.
                Handle = EventWaitHandle.OpenExisting(Name);
                // We signal the existing object to inform it that another instance
                // was executed.
                Handle.Set();
                // Release the handle immediately.
                Handle.Dispose();
                Handle = null;
                // We terminate this instance.
                return false;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // First instance, we create the EventWaitHandle.
                Handle = new EventWaitHandle(false, EventResetMode.AutoReset, Name);          
            }

            // Task for waiting on event handle
            SignalTask = Task.Run(() =>
            {
                // Make sure it's the first instance.
                while (Handle.WaitOne() && Actual)
                {
                    // Runs on a pool thread, so nextStartup must marshal any UI work itself.
                    nextStartup?.Invoke();
                }
            });
            return true;
        }

        public void Dispose()
        {
            // End Run SignalTask
            Actual = false;
            // Wakes the waiting loop so it sees Actual is false and exits before the handle is
            // disposed.
            Handle?.Set();
            // The wait is bounded so a slow nextStartup cannot block shutdown for more than a
            // second. A loop still running keeps the handle for its last wait; the finalizer
            // releases it then.
            if (SignalTask?.Wait(TimeSpan.FromSeconds(1)) != false)
                Handle?.Dispose();
            try
            {
                // Disposing a task that did not finish in time throws; that case is ignored.
                SignalTask?.Dispose();
            }
            catch (InvalidOperationException) { }
        }
    }

}
