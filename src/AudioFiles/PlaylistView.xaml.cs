/*
 * Shows one Playlist, taken from DataContext, and pushes the whole playlist to the device whenever
 * its file list changes. It listens to the playlist's Files collection, accepts drops of file
 * entries, and removes the selected rows when the command runs. Batched edits set blockUpdates so
 * the per-item change events skip uploading, and a single UploadPlaylist follows the batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public partial class PlaylistView : UserControl
    {
        /// <summary>
        /// While this is true, collection changes don't trigger uploads; the code that sets it
        /// uploads once itself after resetting it.
        /// </summary>
        private bool blockUpdates;

        public PlaylistView()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            this.DataContextChanged += PlaylistView_DataContextChanged;
            InitializeComponent();
        }

        void PlaylistView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous playlist stops this view from uploading it once it is no
            // longer shown. The Playlist property already reads the new DataContext at this point.
            var oldPlaylist = e.OldValue as Playlist;
            if (oldPlaylist != null)
            {
                ((oldPlaylist.Files as System.Collections.ObjectModel.ObservableCollection<PlaylistFile>)).CollectionChanged -= PlaylistView_CollectionChanged;
            }

            if (Playlist != null)
            {
                ((Playlist.Files as System.Collections.ObjectModel.ObservableCollection<PlaylistFile>)).CollectionChanged += PlaylistView_CollectionChanged;
            }
        }

        void PlaylistView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!blockUpdates)
            {
                PlaylistManager.Singleton.UploadPlaylist(Playlist);
            }
        }

        private bool CanDrop(DragEventArgs e)
        {
            EntryDrag d = e.Data.GetData(DragCommand.Format) as EntryDrag;
            // A drag is accepted if it holds at least one File entry, even an entry that the drop
            // later filters out as not a valid audio file.
            return (d != null && d.Entries.OfType<File>().Count() > 0);
        }

        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            if (CanDrop(e))
            {
                // IsDropTarget is cleared again by DragLeave and by Drop.
                this.IsDropTarget = true;
                e.Effects = DragDropEffects.All;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void UserControl_DragLeave(object sender, DragEventArgs e)
        {
            this.IsDropTarget = false;
            e.Handled = true;
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            if (CanDrop(e))
            {
                e.Effects = DragDropEffects.All;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        public static DependencyProperty IsDropTargetProperty = DependencyProperty.Register("IsDropTarget", typeof(bool),
            typeof(PlaylistView));
        public bool IsDropTarget
        {
            get { return (bool)GetValue(IsDropTargetProperty); }
            set { SetValue(IsDropTargetProperty, value); }
        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            EntryDrag d = e.Data.GetData(DragCommand.Format) as EntryDrag;
            if (Playlist != null && d != null)
            {
                blockUpdates = true;
                // Entries whose path Util.AudioFiles.IsValid rejects are skipped, and the upload
                // after the loop happens even when nothing was added.
                foreach (var f in d.Entries.OfType<File>().Where((file => Util.AudioFiles.IsValid(file.FullPath))))
                {
                    Playlist.Files.Add(new PlaylistFile()
                    {
                        Name = f.Name,
                        Path = f.FullPath,
                    });
                }
                blockUpdates = false;

                PlaylistManager.Singleton.UploadPlaylist(Playlist);

            }
            IsDropTarget = false;
            e.Handled = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            blockUpdates = true;

            // The selection is copied first because removing items from the list changes
            // SelectedItems while it is being enumerated.
            foreach (PlaylistFile file in _List.SelectedItems.OfType<PlaylistFile>().ToList())
            {
                Playlist.Files.Remove(file);
            }
            blockUpdates = false;

            PlaylistManager.Singleton.UploadPlaylist(Playlist);

            e.Handled = true;
        }

        private Playlist Playlist
        {
            get { return DataContext as Playlist; }
        }

        private void OnEditDone(object sender, TALDEZA.Common.EditableTextBlock.EditDoneEventArgs e)
        {
            // After a rename that changed the text, the playlist from the sender's data context is
            // uploaded; an edit that left the text unchanged sends nothing.
            if (PlaylistManager.Singleton != null && e.ValueDidChange)
            {
                // On rename, also upload the playlist.
                PlaylistManager.Singleton.UploadPlaylist(sender.GetDataContext<Playlist>());

            }
        }
    }
}
