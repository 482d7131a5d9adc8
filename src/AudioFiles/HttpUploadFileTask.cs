/*
 * Uploads one local file with HTTP PUT to cgi-bin/media_put, naming the remote path in the file
 * query parameter. It reports progress and ends through OnTaskDone.
 */
using System;
using System.Net;
using TALDEZA.QSys.Discovery;
using Common = TALDEZA.Common;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpUploadFileTask : HttpTask
    {
        public override string Name
        {
            get
            {
                // Row text shown in the Tasks list.
                return string.Format("Uploading file {0}...", LocalPath);
            }
        }

        public string LocalPath { get; set; }

        public string RemotePath { get; set; }

        protected override void _Go()
        {
            UriBuilder ub = CommMethod.UriBuilder("cgi-bin/media_put");
            // EscapeDataString also escapes "/", so "/Audio/a b.wav" becomes
            // "file=Audio%2Fa%20b.wav".
            AddQuery(ub, "file=" + Uri.EscapeDataString(RemoveBeginSlash(RemotePath)));
            WebClient wc = WebClient;
            wc.UploadProgressChanged += wc_UploadProgressChanged;
            wc.UploadFileCompleted += wc_UploadFileCompleted;
            wc.UploadFileAsync(ub.Uri, "PUT", LocalPath);
        }

        void wc_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            (sender as WebClient).UploadProgressChanged -= wc_UploadProgressChanged;
            (sender as WebClient).UploadFileCompleted -= wc_UploadFileCompleted;
            // Error is set before OnTaskDone, so AudioFilesView.TaskDone sees a failure and keeps
            // the row. Both handlers are unhooked first on this task's client.
            CheckError(e);
            OnTaskDone();
        }

        void wc_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Fraction from 0 to 1; for example, 512 of 2048 bytes gives 0.25.
            Progress = ((double)e.BytesSent) / ((double)e.TotalBytesToSend);
        }
    }
}
