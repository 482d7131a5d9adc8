using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

namespace TALDEZA.TaldeTro.AudioFiles
{
    /// <summary>
    /// Runs queued tasks one at a time. Each next task is started from the previous task's TaskDone
    /// handler, and the running child's progress and error are mirrored onto this task.
    /// </summary>
    public class ListTask : Task
    {
        private Queue<Task> _Tasks = new Queue<Task>();
        public void Add(Task task)
        {
            _Tasks.Enqueue(task);
        }

        Task _CurrentTask;
        int _TaskCount;

        protected override void _Go()
        {
            // The total is captured once, so the "[n/total]" prefix stays fixed while the queue
            // drains. For example, with 3 queued, the first dequeue leaves 2 and the name shows
            // "[1/3] ...".
            _TaskCount = _Tasks.Count;
            if (_Tasks.Count > 0)
            {
                _CurrentTask = _Tasks.Dequeue();
                _CurrentTask.PropertyChanged += new PropertyChangedEventHandler(task_PropertyChanged);
                _CurrentTask.TaskDone += new TaskDoneHandler(task_TaskDone);
                this.Name = String.Format("[{0}/{1}] {2}", _TaskCount - _Tasks.Count, _TaskCount, _CurrentTask.Name);
                _CurrentTask.Go();
            }
            else
            {
                // Done! Nothing to do!
                _CurrentTask = null;
                OnTaskDone();
            }
        }

        public override void Cancel()
        {
            // Terminate the current tasks
            if (_CurrentTask != null)
                _CurrentTask.Cancel();
            // With the queue emptied, the done handler finds no next task once the current one
            // reports done, so the list raises TaskDone.
            _Tasks.Clear();
        }

        void task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Task task = sender as Task;
            if (task != null)
            {
                // Any property change on the child copies its progress; its error is taken when
                // it is done, so a later child does not wipe an earlier one's error.
                Progress = task.Progress;
            }
        }

        public bool IsEmpty
        {
            get { return _Tasks.Count == 0; }
        }

        void task_TaskDone(Task sender)
        {
            // Remove this listener and see if we have more tasks left to go
            sender.TaskDone -= new TaskDoneHandler(task_TaskDone);
            // Unhooking before moving on stops a finished task from driving this list's progress
            // or advancing it a second time.
            sender.PropertyChanged -= new PropertyChangedEventHandler(task_PropertyChanged);

            // Get error
            if (!String.IsNullOrEmpty(sender.Error))
                this.Error = sender.Error;

            // Move to the next task
            if (_Tasks.Count > 0)
            {
                Task nextTask = _Tasks.Dequeue();
                _CurrentTask = nextTask;
                nextTask.TaskDone += new TaskDoneHandler(task_TaskDone);
                nextTask.PropertyChanged += new PropertyChangedEventHandler(task_PropertyChanged);
                this.Name = String.Format("[{0}/{1}] {2}", _TaskCount - _Tasks.Count, _TaskCount, nextTask.Name);
                nextTask.Go();
            }
            else
            {
                // Done, send off to the line
                _CurrentTask = null;
                OnTaskDone();
            }
        }
    }
}
