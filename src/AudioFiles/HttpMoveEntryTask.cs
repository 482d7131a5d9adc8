/*
 * Moves an entry into another folder on the device by sending a media_rename PUT whose new name is
 * the target folder plus the entry's name, then raises TaskDone.
 */
using System;
using System.Net;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpMoveEntryTask : HttpTask
    {
        public Entry Entry { get; set; }
        public Directory Target { get; set; }

        protected override void _Go()
        {
            UriBuilder oldUri = CommMethod.UriBuilder("cgi-bin/media_rename");

            AddQuery(oldUri, "old_name=" + Uri.EscapeDataString(RemoveBeginSlash(Entry.FullPath)));
            // For example, Entry "Audio/a.wav" named "a.wav" and Target "Music" give new_name
            // "Music/a.wav".
            AddQuery(oldUri, "new_name=" + Uri.EscapeDataString(RemoveBeginSlash(Target.FullPath + "/" + Entry.Name)));

            WebClient wc = WebClient;
            wc.UploadStringCompleted += wc_UploadStringCompleted;
            wc.UploadStringAsync(oldUri.Uri, "PUT", "");
        }

        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            CheckError(e);
            OnTaskDone();
        }
    }
}
