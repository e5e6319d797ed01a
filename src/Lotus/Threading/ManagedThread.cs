using System.Collections.Generic;
using System.Threading;

namespace Lotus.Threading
{
    /// <summary>
    /// The work of a ThreadTask.
    /// </summary>
    public delegate void ThreadTaskDelegate();

    /// <summary>
    /// Called on the worker once a task has run, with that task's TaskId.
    /// </summary>
    public delegate void TaskFinishedDelegate(int taskId);

    /// <summary>
    /// One background worker that runs the tasks it is given one after another, in the order they
    /// were added. It never keeps the process alive on its own.
    /// </summary>
    public class ManagedThread
    {
        private Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        private Thread thread;
        private bool killed = false;

        /// <summary>
        /// The number names the Xbox 360 hardware thread the worker runs on. The PC build has no
        /// call to pin a thread, so it is not used there.
        /// </summary>
        public ManagedThread(int hardwareThread)
        {
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void AddTask(ThreadTask task)
        {
            lock (tasks)
            {
                tasks.Enqueue(task);
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// The worker stops once the task it is on is over; tasks still queued are not run.
        /// </summary>
        public void Kill()
        {
            lock (tasks)
            {
                killed = true;
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// Stops the worker without waiting for it: a task blocked in a wait or a sleep is broken
        /// off, and its TaskFinished is not called.
        /// </summary>
        public void KillImmediately()
        {
            Kill();
            thread.Interrupt();
        }

        private void Run()
        {
            try
            {
                while (true)
                {
                    ThreadTask task;
                    lock (tasks)
                    {
                        while (tasks.Count == 0 && !killed)
                        {
                            Monitor.Wait(tasks);
                        }
                        if (killed)
                        {
                            return;
                        }
                        task = tasks.Dequeue();
                    }

                    task.Task();
                    if (task.TaskFinished != null)
                    {
                        task.TaskFinished(task.TaskId);
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
        }
    }
}
