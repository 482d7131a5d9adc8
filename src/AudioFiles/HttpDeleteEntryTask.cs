using System;
using System.Net;

namespace TALDEZA.TaldeTro.AudioFiles
{
    /// <summary>
    /// Deletes a file or directory on the device with a PUT to media_delete, passing the path in
    /// the file query parameter.
    /// </summary>
    public class HttpDeleteEntryTask : HttpTask
    {
        public override string Name
        {
            // This name property will appear in the progress dialog when the task is running.
            get { return string.Format("Deleting directory {0}...", this.Entry.FullPath); }
        }

        // This contains the Path to be deleted
        public Entry Entry { get; set; }

        protected override void _Go()
        {
            System.UriBuilder b = CommMethod.UriBuilder("cgi-bin/media_delete");

            // The path is URL-escaped so spaces or '&' in names do not split the query.
            this.AddQuery(b, "file=" + Uri.EscapeDataString(RemoveBeginSlash(this.Entry.FullPath)));
            
            WebClient wc = WebClient;
            wc.UploadStringCompleted += wc_UploadStringCompleted;
            wc.UploadStringAsync(b.Uri, "PUT", "");
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // CheckError records any failure and the task still completes, so waiting code is
            // released.
            CheckError(e);
            OnTaskDone();
        }

    }
}
