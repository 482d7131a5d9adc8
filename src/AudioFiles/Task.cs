/*
 * Base unit of work that publishes its name, progress and error through PropertyChanged and
 * reports completion through its TaskDone event. Callers start it with Go, which runs the
 * overridable _Go and turns any exception into the Error text. A subclass calls OnTaskDone itself
 * when its work ends, so Go returning does not by itself mean the work is finished. Cancel does
 * nothing unless a subclass overrides it.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class Task : INotifyPropertyChanged
    {
        string _Name;
        public virtual string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        double _Progress;
        public double Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                _Progress = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Progress"));
            }
        }

        string _Error;
        public string Error
        {
            get
            {
                return _Error;
            }
            set
            {
                _Error = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Error"));
                    // IsError is computed from Error, so both names are raised whenever Error is
                    // set.
                    PropertyChanged(this, new PropertyChangedEventArgs("IsError"));
                }
            }
        }

        public bool IsError
        {
            // A null or empty Error counts as no error.
            get { return !String.IsNullOrEmpty(Error); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Go()
        {
            try
            {
                _Go();
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; Go raises no TaskDone on this path.
                Error = ex.Message;
            }
        }

        protected virtual void _Go()
        {
        }

        public delegate void TaskDoneHandler(Task sender);
        public event TaskDoneHandler TaskDone;
        protected void OnTaskDone()
        {
            if (TaskDone != null)
                TaskDone(this);
        }

        public virtual void Cancel()
        {
        }
    }
}
