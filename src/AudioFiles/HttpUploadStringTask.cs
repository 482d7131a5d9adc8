/*
 * Sends the String property as a UTF-8 file body with HTTP PUT to the same cgi-bin/media_put
 * endpoint, with the remote path in the file query parameter.
 */
using System;
using System.Text;
using System.Net;
using TALDEZA.QSys.Discovery;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpUploadStringTask : HttpTask
    {
        public string String { get; set; }

        public string RemotePath { get; set; }

        protected override void _Go()
        {
            UriBuilder ub = CommMethod.UriBuilder("cgi-bin/media_put");
            AddQuery(ub, "file=" + Uri.EscapeDataString(RemoveBeginSlash(RemotePath)));
            WebClient wc = WebClient;
            // Set before the upload so the string body is encoded as UTF-8.
            wc.Encoding = Encoding.UTF8;
            wc.UploadProgressChanged += wc_UploadProgressChanged;
            wc.UploadStringCompleted += wc_UploadFileCompleted;
            wc.UploadStringAsync(ub.Uri, "PUT", String);
        }

        void wc_UploadFileCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            (sender as WebClient).UploadProgressChanged -= wc_UploadProgressChanged;
            (sender as WebClient).UploadStringCompleted -= wc_UploadFileCompleted;
            // Error is recorded before OnTaskDone so listeners see the outcome; the handlers on
            // this client are unhooked first.
            CheckError(e);
            OnTaskDone();
        }

        void wc_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Fraction of the encoded body sent so far, from 0 to 1.
            Progress = ((double)e.BytesSent) / ((double)e.TotalBytesToSend);
        }
    }
}
