using System;
using System.Net;
using System.IO;

namespace TALDEZA.TaldeTro.AudioFiles
{
    /// <summary>
    /// Renames an entry in place through media_rename. Only the last path segment changes.
    /// </summary>
    public class HttpRenameEntryTask : HttpTask
    {
        public override string Name
        {
            get { return string.Format("Renaming directory {0}...", this.OldName); }
        }

        public Entry Entry { get; set; }

        /// <summary>
        /// The entry's name before the change, taken when the task is queued; Entry.OldName
        /// already holds the new name when the task runs.
        /// </summary>
        public string OldName { get; set; }

        protected override void _Go()
        {
            System.UriBuilder builder = CommMethod.UriBuilder("cgi-bin/media_rename");

            // Get the directory path from the complete old path.
            string dir = Path.GetDirectoryName(this.Entry.FullPath).Replace('\\', '/') + "/";

            // Q-Sys DSP is expecting an absolute url, relative to the Media folder.
            AddQuery(builder, "old_name=" + Uri.EscapeDataString(dir + this.OldName));
            // Old and new names share the same directory, so this never moves an entry.
            AddQuery(builder, "new_name=" + Uri.EscapeDataString(dir + this.Entry.Name));

            WebClient wc = WebClient;
            wc.UploadStringCompleted += wc_UploadStringCompleted;
            wc.UploadStringAsync(builder.Uri, "PUT", "");
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            CheckError(e);
            OnTaskDone();
        }
    }
}
