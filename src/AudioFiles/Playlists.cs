using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Linq;
using System.IO;

namespace TALDEZA.TaldeTro.AudioFiles
{
    /// <summary>
    /// One playlist track. Name is the display name and Path is the device path written to the
    /// playlist file.
    /// </summary>
    public class PlaylistFile
    {
        public String Name { get; set; }
        public String Path { get; set; }
    }
    //
    // Each Playlist contains a collection of PlaylistFiles (Name, Path)
    //
    public class Playlist : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<PlaylistFile> _Files = new ObservableCollection<PlaylistFile>();

        public Playlist()
        {
            // Any add or remove raises PropertyChanged with a null name, which WPF treats as all
            // properties changed, so bound values and validation are re-read.
            _Files.CollectionChanged += (object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(null));
                }
            };
        }

        /// <summary>
        /// Device path of the playlist file, e.g. "Playlists/" plus a GUID. It is independent of
        /// Name, so renaming never moves the file.
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Header prefixes of the playlist text. The trailing space belongs to the prefix, so "#QPL
        /// NAME Mix" yields the name "Mix".
        /// </summary>
        static string Title = "#QPL NAME ";
        static string Expanded = "#QPL EXPANDED ";


        string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public ICollection<PlaylistFile> Files
        {
            get
            {
                return _Files;
            }
        }

        /// <summary>
        /// Parses playlist text. Header lines set Name and IsExpanded, other "#" lines are ignored,
        /// and every remaining line is a track path. Tracks are appended, not replaced, so this is
        /// meant for a fresh Playlist. Any exception silently stops parsing and keeps what was read
        /// so far.
        /// </summary>
        public void FromString(string str)
        {
            try
            {
                StringReader reader = new StringReader(str);
                string line = reader.ReadLine();
                while (line != null)
                {
                    if (line.StartsWith(Title))
                    {
                        Name = line.Substring(Title.Length);
                    }
                    else if (line.StartsWith(Expanded))
                    {
                        // Only the exact text "True" expands the playlist; "true" or anything else
                        // gives false.
                        IsExpanded = line.Substring(Expanded.Length).Equals(Boolean.TrueString);
                    }
                    else if (!line.StartsWith("#"))
                    {
                        // Empty lines do not start with "#", so they are added as tracks with an
                        // empty name.
                        Files.Add(new PlaylistFile()
                        {
                            Name = System.IO.Path.GetFileName(line),
                            Path = line,
                        });
                    }
                    line = reader.ReadLine();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the format FromString reads: "# Q-Sys playlist file", "#QPL NAME Mix", "#QPL
        /// EXPANDED False", then one path per line. The first line is skipped when read back.
        /// </summary>
        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            sw.WriteLine("# Q-Sys playlist file");
            sw.WriteLine(String.Format("{0}{1}", Title, Name));
            // bool.ToString gives "True" or "False", which matches the Boolean.TrueString check in
            // FromString.
            sw.WriteLine(String.Format("{0}{1}", Expanded, IsExpanded.ToString()));

            foreach (var b in Files)
                sw.WriteLine(b.Path);

            return sw.ToString();
        }

        private bool _IsExpanded = false;
        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
            set
            {
                _IsExpanded = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
                }
            }
        }


        // Validation
        public string Error
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Name must be non-empty and must differ, ignoring case, from every other playlist in the
        /// singleton manager, so "Mix" and "MIX" clash.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (name == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        return "Playlist name required";
                    }
                    else if (PlaylistManager.Singleton != null && PlaylistManager.Singleton.Playlists.Any((pl) =>
                    {
                        // pl != this leaves out the playlist itself; without it every name would
                        // clash with its own entry.
                        return (pl != this && String.Compare(pl.Name, Name, true) == 0);
                    }))
                    {
                        return "Playlist name must be unique";
                    }
                }

                return null;
            }
        }

    }

    // This is the collection of all the Playlists on the Q-SYS DSP target.

    public class PlaylistManager
    {
        TALDEZA.QSys.Discovery.CommunicationMethod _CommMethod;

        private ObservableCollection<Playlist> _Playlists = new ObservableCollection<Playlist>();
        public IEnumerable<Playlist> Playlists { get { return _Playlists; } }

        private HashSet<string> _ExpandedPlaylists = new HashSet<string>();

        // This is the singleton instance of the playlist manager.
        // There should only be one manager for the entire UI.
        // The constructor sets the Singleton so creating a new instance of PlaylistManager
        // should always update the Singleton to the full GUI.
        public static PlaylistManager Singleton { get; set; }

        /// <summary>
        /// Each new instance replaces Singleton, so the most recently created manager is the one
        /// views and validators use.
        /// </summary>
        public PlaylistManager()
        {
            PlaylistManager.Singleton = this;
        }

        /// <summary>
        /// Folder under the device media root that holds the playlist files.
        /// </summary>
        private static string PlaylistUrl = "Playlists/";

        // Delete the playlists
        private void RemovePlaylist(Playlist playlist)
        {
            HttpDeleteEntryTask task = new HttpDeleteEntryTask();
            task.Entry = new File()
            {
                FullPath = playlist.FullPath,
                Name = playlist.Name,
            };
            task.Go();
        }

        // Create or update playlists.
        public void UploadPlaylist(Playlist playlist)
        {
            // A null playlist is ignored. The whole text is rewritten to FullPath every time, so
            // create and update are the same request.
            if (playlist != null)
            {
                HttpUploadStringTask uploadString = new HttpUploadStringTask()
                {
                    String = playlist.ToString(),
                    CommMethod = this.CommMethod,
                    RemotePath = playlist.FullPath,
                };
                // After a failure the local list may disagree with the device, so everything is
                // reloaded with Init.
                uploadString.TaskDone += (Task task) =>
                {
                    if (!String.IsNullOrEmpty(task.Error))
                    {
                        MessageBox.Show(task.Error, "Playlist Upload Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // If the task completes with an error, it is probably because there is something wrong 
                        // with the upload data, such as existing playlist names.
                        // We need to do another Init() to reload all the playlists from the server in order to 
                        // properly resolve the potential conflict with naming.  This is the best option to avoid 
                        // trying to rename playlists without knowing the "real" online valid name of the playlist.
                        this.Init();
                    }
                };
                uploadString.Go();
            }
        }

        public TALDEZA.QSys.Discovery.CommunicationMethod CommMethod {
            get { return _CommMethod; }
            set { _CommMethod = value; }
        }

        /// <summary>
        /// As an async void method, no exception can reach a caller, so all are caught here. Each
        /// file is added when its own download finishes, so the order in _Playlists follows
        /// completion order, not the listing.
        /// </summary>
        private async void LoadPlaylist(string name, string path)
        {
            int initCount = _InitCount;
            WebClient wc = MainControl.GetWebClient(true);

            // Example: "/Playlists/x" becomes "media/Playlists/x" with a single slash.
            string actualPath = path.TrimStart('/');

            Uri uri = CommMethod.MakeUri("media/" + actualPath);
            try
            {
                wc.Encoding = Encoding.UTF8;
                string dataString = await wc.DownloadStringTaskAsync(uri);
                Playlist newPlaylist = new Playlist()
                {
                    FullPath = path,
                };
                newPlaylist.FromString(dataString);
                // Files that have no "#QPL NAME" line, or an empty name, are not listed, nor
                // are those of an earlier Init, whose list was cleared since.
                if (!String.IsNullOrEmpty(newPlaylist.Name) && initCount == _InitCount)
                {
                    _Playlists.Add(newPlaylist);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Counts the calls of Init, so that a listing or download of an earlier call adds nothing.
        /// </summary>
        int _InitCount;

        /// <summary>
        /// Clears the list, then reloads every playlist in the Playlists folder. Nothing is loaded
        /// while CommMethod is not valid.
        /// </summary>
        public void Init()
        {
            _Playlists.Clear();
            int initCount = ++_InitCount;
            if (CommMethod != null && CommMethod.IsValid)
            {
                var getDirectory = new HttpGetDirectoryTask()
                {
                    CommMethod = CommMethod,
                    RemotePath = PlaylistUrl,
                };
                getDirectory.TaskDone += (Task t) =>
                {
                    // A failed listing leaves the list empty and shows no message.
                    if (getDirectory.Error == null && initCount == _InitCount)
                    {
                        foreach (var f in getDirectory.Files)
                        {
                            LoadPlaylist(f.Name, f.FullPath);
                        }
                    }
                };
                getDirectory.Go();
            }
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get;
            set;
        }

        public void CreateNew(string name, IEnumerable<File> files)
        {
            Playlist pl = new Playlist()
            {
                IsExpanded = true,
                Name = name,

                // The FullPath is not based on the name.
                // The FullPath within the media folder must be unique, and since we already support 
                // renaming playlists, we must decouple the path from the user name.
                FullPath = PlaylistUrl + Guid.NewGuid().ToString(),
            };
            if (files != null)
            {
                // Only files accepted by Util.AudioFiles.IsValid are added; others are dropped
                // without notice.
                foreach (var f in files.Where((f) => Util.AudioFiles.IsValid(f.FullPath)))
                {
                    pl.Files.Add(new PlaylistFile()
                    {
                        Name = f.Name,
                        Path = f.FullPath,
                    });
                }
            }
            // The playlist is added locally before the upload. If the upload fails, Init reloads
            // from the device.
            _Playlists.Add(pl);
            UploadPlaylist(pl);
        }
        /// <summary>
        /// Repeated calls create several playlists all named "New Playlist"; only their FullPath
        /// differs.
        /// </summary>
        public void CreateNew(IEnumerable<File> files)
        {
            CreateNew("New Playlist", files);
        }


        /// <summary>
        /// Once the delete completes, whether or not it succeeded, the list is reloaded from the
        /// device instead of removing the entry locally.
        /// </summary>
        public void DeletePlaylist(Playlist playlist)
        {
            HttpDeleteEntryTask deletePlaylist = new HttpDeleteEntryTask()
            {
                CommMethod = this.CommMethod,
            };

            // Only FullPath is set, and it is what the delete request sends.
            deletePlaylist.Entry = new Entry()
            {
                FullPath = playlist.FullPath,
            };
            deletePlaylist.TaskDone += (Task t) =>
            {
                this.Init();
            };
            deletePlaylist.Go();
        }

    }
}
