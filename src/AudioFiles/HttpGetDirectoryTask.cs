/*
 * Lists one folder of the device's media area over HTTP and parses the XML reply into Files,
 * Directories and BytesAvailable. _Go builds the media URL from RemotePath and starts an async
 * download. The completion handler fills the lists, sorts them and then raises TaskDone, so
 * callers should read the public fields from a TaskDone handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Linq;
using System.Net;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class HttpGetDirectoryTask : HttpTask
    {
        public List<File> Files = new List<File>();
        public List<Directory> Directories = new List<Directory>();
        public string RemotePath { get; set; }
        public UInt64 BytesAvailable { get; set; }
        protected override void _Go()
        {
            string path = "media/" + RemoveBeginSlash(RemotePath);
            // Doubled slashes are folded and a trailing slash is dropped, so for example
            // "media//Playlists/" becomes "media/Playlists".
            path = path.Replace("//", "/").TrimEnd('/');
            

            WebClient wc = WebClient;
            wc.Encoding = Encoding.UTF8;
            wc.DownloadStringCompleted += wc_DownloadStringCompleted;
            wc.DownloadStringAsync(CommMethod.MakeUri(path));
        }

        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                (sender as WebClient).DownloadStringCompleted -= wc_DownloadStringCompleted;
                // CheckError runs first in every case, and parsing happens only if the download
                // reported no error.
                CheckError(e);
                if (e.Error == null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(e.Result);
                    // The free space is an attribute named bytes_available on the filelist
                    // element; if that element is missing, BytesAvailable keeps its earlier value.
                    XmlElement root = xmlDoc.SelectSingleNode("HTML/BODY/filelist") as XmlElement;
                    if (root != null)
                    {
                        this.BytesAvailable = root.GetAttributeUlong("bytes_available");
                    }

                    var nodes = xmlDoc.SelectNodes("HTML/BODY/filelist/*").OfType<XmlElement>();

                    foreach (XmlElement element in nodes)
                    {
                        // filter out hidden elements
                        if (element.GetAttributeBool("hidden"))
                            continue;

                        if (element.Name == "file")
                        {
                            Files.Add(new File()
                            {
                                IsReadonly = element.GetAttributeBool("read_only"),
                                Name = GetElementText(element, "name"),
                                FullPath = GetElementText(element, "media_path"),
                            });
                        }
                        else if (element.Name == "directory")
                        {
                            // A directory with no media_path can't take drops, and a directory
                            // that is read-only or named ".." can't be renamed.
                            var dir = new Directory()
                            {
                                IsReadonly = element.GetAttributeBool("read_only"),
                                IsDragTarget = !string.IsNullOrEmpty(GetElementText(element, "media_path")),
                                Name = GetElementText(element, "name"),
                                FullPath = GetElementText(element, "media_path"),
                            };
                            dir.CantRename = dir.IsReadonly  || dir.Name == "..";

                            Directories.Add(dir);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse failure is stored as the task's Error. The lists keep whatever was added
                // before the failure, and TaskDone still fires.
                Error = ex.Message;
            }
            
            // Sorting uses the default comparison of Directory and File, and it runs on the error
            // path too.
            Directories.Sort();
            Files.Sort();

            OnTaskDone();
        }
    }
}
