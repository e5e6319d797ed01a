/*
 * Immutable value that pairs a work delegate with an optional completion delegate and an integer
 * id, all exposed through read-only properties. The shorter constructors chain to the full one,
 * defaulting the id to -1 and the completion delegate to null.
 */
namespace Lotus.Threading
{
    public struct ThreadTask
    {
		private ThreadTaskDelegate task;
		public ThreadTaskDelegate Task
		{
			get
			{
				return task;
			}
		}
        private TaskFinishedDelegate taskFinished;
        public TaskFinishedDelegate TaskFinished
        {
            get
            {
                return taskFinished;
            }
        }

        private int taskId;
        public int TaskId
        {
            get
            {
                return taskId;
            }
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished, int taskId)
        {
            this.task = task;
            this.taskFinished = taskFinished;
            this.taskId = taskId;
        }
        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished)
            : this(task, taskFinished, -1)
        {            
        }
        public ThreadTask(ThreadTaskDelegate task)
            : this(task, null, -1)
        {
        }
    }
}
