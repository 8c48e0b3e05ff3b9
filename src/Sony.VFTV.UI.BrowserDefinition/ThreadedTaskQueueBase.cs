using System;
using System.Collections.Generic;
using System.Threading;
using Sony.VFTV.Common;

namespace Sony.VFTV.UI.BrowserDefinition
{
    /// <summary>
    /// One background worker that runs the queued commands in order.
    /// </summary>
    public class ThreadedTaskQueueBase : IDisposable
    {
        private Queue<ThreadCommand> _Commands = new Queue<ThreadCommand>();
        private Thread _Worker;
        private bool _IsDisposed;

        /// <summary>
        /// A queue whose worker runs at normal priority.
        /// </summary>
        public ThreadedTaskQueueBase() : this(ThreadPriority.Normal)
        {
        }

        /// <summary>
        /// A queue whose worker runs at the priority.
        /// </summary>
        public ThreadedTaskQueueBase(ThreadPriority priority)
        {
            _Worker = new Thread(new ThreadStart(Run));
            _Worker.IsBackground = true;
            _Worker.Priority = priority;
            _Worker.Start();
        }

        /// <summary>
        /// Queues a command; false once the queue is disposed.
        /// </summary>
        public bool Enqueue(ThreadCommand command)
        {
            lock (_Commands)
            {
                if (_IsDisposed)
                {
                    return false;
                }
                _Commands.Enqueue(command);
                Monitor.Pulse(_Commands);
                return true;
            }
        }

        /// <summary>
        /// Takes no more commands, drops the waiting ones and waits for the running one.
        /// </summary>
        public void Dispose()
        {
            lock (_Commands)
            {
                _IsDisposed = true;
                _Commands.Clear();
                Monitor.Pulse(_Commands);
            }
            if (Thread.CurrentThread != _Worker)
            {
                _Worker.Join();
            }
        }

        private void Run()
        {
            while (true)
            {
                ThreadCommand command;
                lock (_Commands)
                {
                    while (!_IsDisposed && _Commands.Count == 0)
                    {
                        Monitor.Wait(_Commands);
                    }
                    if (_IsDisposed)
                    {
                        return;
                    }
                    command = _Commands.Dequeue();
                }
                try
                {
                    if (null != command.Executed)
                    {
                        command.Executed(command.Parameter);
                    }
                    if (null != command.Complete)
                    {
                        command.Complete(command.Parameter);
                    }
                }
                catch (Exception ex)
                {
                    ReleaseTrace.Output("ThreadedTaskQueueBase command exception: " + ex.ToString());
                }
            }
        }
    }
}
