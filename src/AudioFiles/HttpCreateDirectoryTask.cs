using System;
using System.Net;

namespace TALDEZA.TaldeTro.AudioFiles
{
    /// <summary>
    /// Creates a directory on the device with a PUT to media_mkdir. LocalPath only feeds the
    /// progress text.
    /// </summary>
    public class HttpCreateDirectoryTask : HttpTask
    {
        public override string Name
        {
            // This name property will appear in the progress dialog when the task is running.
            get { return string.Format("Creating directory {0}...", LocalPath); }
        }

        public string LocalPath { get; set; }  // Path on the local file system
        public string RemotePath { get; set; }  // Path on the connected Q-Sys DSP

        protected override void _Go()
        {
            System.UriBuilder b = CommMethod.UriBuilder("cgi-bin/media_mkdir");
            // the Q-Sys target is expecting an absolute path for the remote path.
            AddQuery(b, "path=" + Uri.EscapeDataString(RemoveBeginSlash(RemotePath)));

            WebClient wc = WebClient;
            wc.UploadStringCompleted += wc_UploadStringCompleted;
            wc.UploadStringAsync(b.Uri, "PUT", "");
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            (sender as WebClient).UploadStringCompleted -= wc_UploadStringCompleted;

            // OnTaskDone runs even after an error, so callers always get a completion.
            CheckError(e);
            OnTaskDone();
        }

    }
}
