/*
 * Collects every file under RemotePath by running one HttpGetDirectoryTask per folder and starting
 * a child listing for each subfolder it finds. TaskDone is raised once no listing is outstanding.
 * Only Files is filled; folders are not kept.
 */
using System.Collections.Generic;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpGetDirectoryTaskRecursive : HttpTask
    {
        public string RemotePath { get; set; }
        public List<File> Files = new List<File>();
        protected override void _Go()
        {
            Get(RemotePath);
        }

        int _OutstandingRequestCount = 0;
        private void Get(string path)
        {
            ++_OutstandingRequestCount;

            var getDir = new HttpGetDirectoryTask()
            {
                CommMethod = this.CommMethod,
                RemotePath = path,
            };
            getDir.TaskDone += getDir_TaskDone;
            getDir.Go();
        }

        void getDir_TaskDone(Task sender)
        {
            sender.TaskDone -= getDir_TaskDone;
            if (sender.Error != null)
            {
                // An error from a later listing overwrites an earlier one, and the walk goes on
                // either way.
                this.Error = sender.Error;
            }

            var getDir = sender as HttpGetDirectoryTask;

            // Files are at the top listing
            foreach (var f in getDir.Files)
            {
                this.Files.Add(f);
            }

            foreach (var dir in getDir.Directories)
            {
                if(dir.Name != "..")
                    this.Get(dir.FullPath);
            }
            // Children are counted before this decrement. For example, a root with two empty
            // subfolders moves the count 1, 3, 2, 1, 0, so the task finishes only after the last
            // listing.
            _OutstandingRequestCount--;
            if (_OutstandingRequestCount == 0)
                OnTaskDone();
        }
    }
}
