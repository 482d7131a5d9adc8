/*
 * Lists all playlists on the connected device and lets the user create, fill and delete them. Each
 * view owns a PlaylistManager, and that manager's constructor makes it PlaylistManager.Singleton,
 * the instance used for name validation and by PlaylistView for uploads. Setting CommMethod
 * reloads the list from the device. A popup asks for a new playlist's name, dropping file entries
 * creates a playlist that holds them, and the list reloads after each delete completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac = ActiproSoftware.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using TALDEZA.QSys.Discovery;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public partial class PlaylistsView : UserControl
    {
        public static readonly DependencyProperty CommMethodProperty =
            DependencyProperty.Register("CommMethod", typeof(CommunicationMethod), typeof(PlaylistsView),
            new PropertyMetadata(OnCommMethodChange));

        public CommunicationMethod CommMethod {
            get { return GetValue(CommMethodProperty) as CommunicationMethod; }
            set { SetValue(CommMethodProperty, value); }
        }

        static void OnCommMethodChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as PlaylistsView).OnCommMethodChanged();
        }

        void OnCommMethodChanged()
        {
            // The manager is re-pointed and reloaded only when the method really differs, so
            // setting an equal value again keeps the current list.
            if (_PlaylistManger.CommMethod == null || !_PlaylistManger.CommMethod.Equals(CommMethod))
            {
                _PlaylistManger.CommMethod = CommMethod;
                _PlaylistManger.Init();
            }
        }


        public IEnumerable<Playlist> Playlists
        {
            get
            {
                return _PlaylistManger.Playlists;
            }
        }

        /// <summary>
        /// Escape sets this so the popup's close handler skips creating a playlist; it is reset
        /// each time the popup opens.
        /// </summary>
        bool IsCanceled = false;

        void _PlaylistName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _Popup.IsOpen = false;
                e.Handled = true;
            }
            if (e.Key == Key.Escape)
            {
                IsCanceled = true;
                _Popup.IsOpen = false;
                e.Handled = true;
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            this.IsCanceled = false;
            _PlaylistName.Clear();
            _PlaylistName.Focus();
        }

        void _Popup_Closed(object sender, EventArgs e)
        {
            // Any close not caused by Escape creates a playlist named from Helper.Name, unless the
            // name box shows a validation error.
            if (!IsCanceled && !Validation.GetHasError(_PlaylistName))
            {
                _PlaylistManger.CreateNew(Helper.Name, null);
            }
            _AddButton.Focus();
        }

        /// <summary>
        /// This initializer runs before the constructor body, so Singleton already points at this
        /// manager when InitializeComponent runs.
        /// </summary>
        PlaylistManager _PlaylistManger = new PlaylistManager();

        private PlaylistNameHelper _Helper = new PlaylistNameHelper();

        public PlaylistNameHelper Helper
        {
            get
            {
                return _Helper;
            }
        }

        public PlaylistsView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();

            _PlaylistManger.Dispatcher = this.Dispatcher;
            // Playlists is the manager's own collection, so this sort by Name also applies to
            // playlists added later by loading or by CreateNew.
            var view = CollectionViewSource.GetDefaultView(Playlists) as ListCollectionView;
            if (view != null)
            {
                view.CustomSort = new LogicalStringPropertyComparer() { PropertyName = "Name" };
            }
        }


        bool CanDrop(DragEventArgs e)
        {
            var d = e.Data.GetData(DragCommand.Format) as EntryDrag;
            return (d != null && d.Entries.OfType<File>().Count() > 0);
        }

        private void _TheControl_DragEnter(object sender, DragEventArgs e)
        {
            if (CanDrop(e))
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void _TheControl_DragLeave(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        private void _TheControl_DragOver(object sender, DragEventArgs e)
        {
            if (CanDrop(e))
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void _TheControl_Drop(object sender, DragEventArgs e)
        {
            EntryDrag d = e.Data.GetData(DragCommand.Format) as EntryDrag;

            if (d != null)
            {
                // CreateNew names the playlist "New Playlist" and keeps only entries that pass
                // Util.AudioFiles.IsValid, so dropping only non-audio files gives an empty
                // playlist.
                _PlaylistManger.CreateNew(d.Entries.OfType<File>());
            }

            e.Handled = true;
        }

        private void DeletePlayList(object sender, ExecutedRoutedEventArgs e)
        {
            var list = sender as ListBox;
            if (list != null)
            {
                // The selection is copied before deleting. When each delete completes it calls
                // Init, which clears and reloads every playlist, and the manager's Init counter
                // discards the results of older reloads.
                foreach (Playlist playList in list.SelectedItems.OfType<Playlist>().ToArray())
                {
                    _PlaylistManger.DeletePlaylist(playList);
                }
                e.Handled = true;
            }
        }

    }

    /// <summary>
    /// Holds the name typed into the new-playlist popup and checks it through IDataErrorInfo: the
    /// name must not be empty and must not match any existing playlist name, ignoring case.
    /// </summary>
    public class PlaylistNameHelper : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _Name = "this is a name";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // PropertyChanged is raised only when the value really changes; the comparison is
                // ordinal and case-sensitive.
                if (!String.Equals(_Name, value))
                {
                    _Name = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                    }
                }
            }
        }

        public string Error
        {
            get
            {
                return null;
            }
        }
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
                        // Unlike Playlist's own check, this one excludes no entry, since the
                        // helper itself is not in the list.
                        return (String.Compare(pl.Name, Name, true) == 0);
                    }))
                    {
                        return "Name must be unique";
                    }
                }
                return null;
            }
        }
    }
}
