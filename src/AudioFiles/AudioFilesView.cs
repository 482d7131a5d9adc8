/*
 * A WPF control that browses and manages a remote directory of audio files over HTTP through a
 * CommunicationMethod. Changing CommMethod or CurrentPath calls GetEntries, which runs a
 * directory-listing task. On the dispatcher, that task's completion rebuilds Entries,
 * re-subscribes to each entry's Name changes and reselects names queued in _EntriesToSelect.
 * Uploads, deletes, renames, new directories and moves are wrapped in task objects and passed to
 * AddTask, which shows them in Tasks and runs them one at a time from a queue. Each completion
 * refreshes the listing and starts the next queued task; directory uploads create the remote
 * folder first and then recurse into its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using TALDEZA.QSys.Discovery;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TALDEZA.Common;
using TALDEZA.Common.DragDrop;
using System.Globalization;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public partial class AudioFilesView : UserControl, IHelpItem
    {
        /// <summary>
        /// Refers to the loaded instance: the Loaded handler sets it and the Unloaded handler
        /// resets it to null.
        /// </summary>
        private static AudioFilesView Singleton = null;

        #region Construction
        public AudioFilesView()
        {
            // Merged before InitializeComponent so resources referenced from the XAML can be found
            // while it is parsed.
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
            Loaded +=
                (s, e) =>
                {
                    // Setting CurrentPath to "" fires the change callback only if the value
                    // differs. On first load the string default is null, so null to "" triggers
                    // GetEntries; a reload with CurrentPath already "" does not.
                    IsLocal = DesignSettings.Current.IsLocal;
                    CurrentPath = "";
                    Singleton = this;
                };
            Unloaded += (s, e) => { Singleton = null; };
        }
        #endregion

        #region UI
        #region Free space
        /// <summary>
        /// Free-space text written by gdt_TaskDone after every directory listing.
        /// </summary>
        public string SpaceAvailable
        {
            get { return (string)GetValue(SpaceAvailableProperty); }
            set { SetValue(SpaceAvailableProperty, value); }
        }

        public static DependencyProperty SpaceAvailableProperty =
            DependencyProperty.Register("SpaceAvailable", typeof(string), typeof(AudioFilesView));
        #endregion

        #region Drag/Drop
        /// <summary>
        /// Accepts drops only on a remote device below the root. Dragged files are offered as a
        /// copy, and a DragCommand payload decides its own effect. When local or at the root,
        /// Effects is left as it came, unlike DragOver.
        /// </summary>
        private void ListBox_DragEnter(object sender, DragEventArgs e)
        {
            if (!IsLocal && CurrentPath != "")
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else if (e.Data.GetDataPresent(DragCommand.Format))
                {
                    var drag = e.Data.GetData(DragCommand.Format) as DragCommand;
                    if (drag != null)
                    {
                        drag.DragOver(sender, e);
                    }
                }
            }
            e.Handled = true;
        }

        private void ListBox_DragOver(object sender, DragEventArgs e)
        {
            if (!IsLocal && CurrentPath != "")
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else if (e.Data.GetDataPresent(DragCommand.Format))
                {
                    var drag = e.Data.GetData(DragCommand.Format) as DragCommand;
                    if( drag != null )
                    {
                        drag.DragOver(sender, e);
                    }
                }
            }
            else
            {
                // At the root or on a local design the cursor shows no-drop.
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Dropped files upload into CurrentPath, while a DragCommand payload, such as an EntryDrag
        /// started from this list, handles the drop itself.
        /// </summary>
        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] arr = e.Data.GetData(DataFormats.FileDrop) as string[];
                UploadFiles(CommMethod, arr, CurrentPath);
            }
            else if (e.Data.GetDataPresent(DragCommand.Format))
            {
                var drag = e.Data.GetData(DragCommand.Format) as DragCommand;
                if (drag != null)
                {
                    drag.Drop(sender, e);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds one ListTask for the whole batch, so it takes one row in Tasks and one slot in
        /// the queue. Hidden items are skipped. Each directory becomes an HttpCreateDirectoryTask
        /// whose completion, in cdt_TaskDone, queues its contents. Example: dropping C:\Music\Songs
        /// with a.wav onto "/Audio" first creates "/Audio/Songs" and then queues a batch uploading
        /// "/Audio/Songs/a.wav".
        /// </summary>
        private void UploadFiles(CommunicationMethod commMethod, IEnumerable<string> files, string root)
        {
            var groupTask = new ListTask();
            foreach (var file in files)
            {
                FileAttributes attr = System.IO.File.GetAttributes(file);
                if ((attr & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // Takes the last segment of the local path, so C:\Music\Songs gives
                        // "Songs".
                        string dirName = file.Split(Path.DirectorySeparatorChar).LastOrDefault();
                        var task = new HttpCreateDirectoryTask { LocalPath = file, RemotePath = root + "/" + dirName, CommMethod = commMethod };
                        task.TaskDone += cdt_TaskDone;
                        groupTask.Add(task);
                    }
                    else
                    {
                        HttpUploadFileTask task = new HttpUploadFileTask
                        {
                            CommMethod = commMethod,
                            RemotePath = root + "/" + System.IO.Path.GetFileName(file),
                            LocalPath = file
                        };
                        groupTask.Add(task);
                    }
                }
            }
            // A batch where every item was hidden is not queued, so no empty row appears.
            if (!groupTask.IsEmpty)
            {
                AddTask(groupTask);
            }
        }

        /// <summary>
        /// Runs when a folder created during an upload finishes. It unhooks itself so it runs once
        /// per task. On success it lists the local folder's files, then its subfolders (Union also
        /// drops duplicates), and passes them to UploadFiles under the new remote path. Each
        /// nesting level is therefore queued only after its parent exists, and a failed creation
        /// uploads nothing beneath it.
        /// </summary>
        void cdt_TaskDone(Task sender)
        {
            var task = (sender as HttpCreateDirectoryTask);
            if (task != null)
            {
                task.TaskDone -= cdt_TaskDone;
            }
            if (string.IsNullOrEmpty(task.Error))
            {
               var files = System.IO.Directory.GetFiles(task.LocalPath).Union(System.IO.Directory.GetDirectories(task.LocalPath));
               UploadFiles(task.CommMethod, files, task.RemotePath);
            }
        }

        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Counts ".." as deletable here, but Delete skips it.
            e.CanExecute = _List.SelectedItems.OfType<Entry>().Any(ent => !ent.IsReadonly);
        }

        private void Delete(object sender, ExecutedRoutedEventArgs e)
        {
            // The counts only build the prompt. For example, 2 writable files and 1 directory give
            // "Delete 2 files and 1 directory?". The method returns without setting Handled when
            // nothing is deletable.
            int files = _List.SelectedItems.OfType<File>().Where(f => !f.IsReadonly).Count();
            int dirs = _List.SelectedItems.OfType<Directory>().Where(d => !d.IsReadonly && d.Name != "..").Count();
            if (files == 0 && dirs == 0) return;
            var sb = new System.Text.StringBuilder("Delete ");
            if (files > 0) sb.AppendFormat("{0} {1}", files, files > 1 ? "files" : "file");
            if (files > 0 && dirs > 0) sb.Append(" and ");
            if (dirs > 0) sb.AppendFormat("{0} {1}", dirs, dirs > 1 ? "directories" : "directory");
            sb.Append("?");
            if (MessageBox.Show(sb.ToString(), "Delete?",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Only a Yes answer queues the deletes, all in one batch.
                var groupTask = new ListTask();
                foreach (Entry ent in _List.SelectedItems.OfType<Entry>())
                {
                    if (!ent.IsReadonly && ent.Name != "..")
                    {
                        var task = new HttpDeleteEntryTask { Entry = ent, CommMethod = CommMethod };
                        groupTask.Add(task);
                    }
                }
                if (!groupTask.IsEmpty)
                {
                    AddTask(groupTask);
                }
            }
            e.Handled = true;
        }

        private void AddFiles(object sender, EventArgs e)
        {
            // Files picked in the WinForms dialog, several allowed, upload into CurrentPath.
            if (!IsLocal)
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Multiselect = true;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    UploadFiles(CommMethod, dlg.FileNames, CurrentPath);
                }
            }
        }
        #endregion

        #region Tasks
        private class RefreshTask : Task
        {
            public RefreshTask()
            {
            }
        }

        /// <summary>
        /// Rows bound to the UI and changed only through Invoke or UI handlers. TaskDone removes
        /// successful tasks; failed ones stay until closed with TaskCloseButton.
        /// </summary>
        public IEnumerable<Task> Tasks
        {
            get { return _Tasks; }
        }
        private ObservableCollection<Task> _Tasks = new ObservableCollection<Task>();
        #endregion

        #region Entries
        /// <summary>
        /// Rebuilt wholesale by gdt_TaskDone: directories first, then files, each in listing order.
        /// </summary>
        public IEnumerable<Entry> Entries
        {
            get { return _Entries; }
        }
        private ObservableCollection<Entry> _Entries = new ObservableCollection<Entry>();
        #endregion
        #endregion

        #region UI State
        public TALDEZA.QSys.Discovery.CommunicationMethod CommMethod
        {
            get { return GetValue(CommMethodProperty) as CommunicationMethod; }
            set { SetValue(CommMethodProperty, value); }
        }

        public static DependencyProperty CommMethodProperty = DependencyProperty.Register("CommMethod", typeof(CommunicationMethod),
            typeof(AudioFilesView), new PropertyMetadata(OnCommMethodChanged));

        private static void OnCommMethodChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as AudioFilesView).OnCommMethodChanged();
        }

        /// <summary>
        /// Switching device returns to the root. If already at the root, setting "" raises no
        /// change, so GetEntries is called directly; otherwise the CurrentPath callback does the
        /// listing, giving one listing per switch.
        /// </summary>
        void OnCommMethodChanged()
        {
            if (CurrentPath != "")
            {
                CurrentPath = "";
            }
            else
            {
                GetEntries();
            }
        }

        public string UserName
        {
            get { return GetValue(UserNameProperty) as string; }
            set { SetValue(UserNameProperty, value); }
        }

        public static DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string),
            typeof(AudioFilesView));

        /// <summary>
        /// Copied from DesignSettings on load; while true, drag/drop uploads and AddFiles do
        /// nothing.
        /// </summary>
        public bool IsLocal
        {
            get { return (bool)GetValue(IsLocalProperty); }
            set { SetValue(IsLocalProperty, value); }
        }

        public static DependencyProperty IsLocalProperty = DependencyProperty.Register("IsLocal", typeof(bool),
            typeof(AudioFilesView));

        /// <summary>
        /// "" is the root. Remote paths are built by appending "/" and a name, and uploads, drops
        /// and new directories need a non-empty value.
        /// </summary>
        public string CurrentPath
        {
            get { return GetValue(CurrentPathProperty) as string; }
            set { SetValue(CurrentPathProperty, value); }
        }

        public static DependencyProperty CurrentPathProperty = DependencyProperty.Register("CurrentPath",
            typeof(string), typeof(AudioFilesView), new PropertyMetadata(OnCurrentPathChange));
        private static void OnCurrentPathChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as AudioFilesView).OnCurrentPathChange();
        }

        private void OnCurrentPathChange()
        {
            GetEntries();
        }

        #endregion

        #region Task Management
        /// <summary>
        /// Parameterless delegate type that BeginInvoke can take.
        /// </summary>
        private delegate void Func();
        private void Invoke(Func func)
        {
            // Queues the work on the UI dispatcher and returns before it runs, so task completions
            // on other threads change bound collections only on the UI thread.
            Dispatcher.BeginInvoke(func, null);
        }

        /// <summary>
        /// Guards _CurrentTasks between AddTask and TaskDone, which may run on the thread that
        /// raises a task's completion.
        /// </summary>
        object _Lock = new object();

        /// <summary>
        /// Subscribes TaskDone before queuing, so no completion is missed. The head of the queue is
        /// the running task: a new task starts at once only when it becomes the sole entry.
        /// Example: with A running, adding B makes the count 2 and B waits; when A finishes,
        /// TaskDone dequeues A and starts B.
        /// </summary>
        private void AddTask(Task task)
        {
            task.TaskDone += TaskDone;
            lock (_Lock)
            {
                Invoke(() => _Tasks.Add(task));
                _CurrentTasks.Enqueue(task);
                if (_CurrentTasks.Count == 1)
                {
                    task.Go();
                }
            }
        }

        /// <summary>
        /// Pending tasks; the head is the one started.
        /// </summary>
        Queue<Task> _CurrentTasks = new Queue<Task>();

        /// <summary>
        /// Every finished task triggers a fresh listing. Only error-free tasks leave the Tasks
        /// list. Dequeue removes the head, which is the task that was started, and then the next
        /// one, if any, is started.
        /// </summary>
        private void TaskDone(Task task)
        {
            Invoke(() => GetEntries());

            task.TaskDone -= TaskDone;
            lock (_Lock)
            {
                if (string.IsNullOrEmpty(task.Error))
                {
                    Invoke(() => _Tasks.Remove(task));
                }
                _CurrentTasks.Dequeue();
                if (_CurrentTasks.Count > 0)
                {
                    _CurrentTasks.First().Go();
                }
            }
        }
        #endregion

        #region Web Request
        /// <summary>
        /// Runs the listing directly, outside the queue and the Tasks list, so it can overlap
        /// queued work. It does nothing while CommMethod is null or invalid.
        /// </summary>
        void GetEntries()
        {
            if (CommMethod != null && CommMethod.IsValid)
            {
                HttpGetDirectoryTask gdt = new HttpGetDirectoryTask();
                gdt.RemotePath = CurrentPath;
                gdt.CommMethod = CommMethod;
                gdt.TaskDone += gdt_TaskDone;
                gdt.Go();
            }
        }

        #region Entry Selection
        /// <summary>
        /// Names to select after the next listing, added by rename and new-directory. The set is
        /// cleared after every listing, whether or not the names were found.
        /// </summary>
        HashSet<string> _EntriesToSelect = new HashSet<string>();
        #endregion

        #region Get Directiory Entries
        /// <summary>
        /// All UI changes happen inside one dispatcher call. If several entries match
        /// _EntriesToSelect, the last one assigned stays selected.
        /// </summary>
        void gdt_TaskDone(Task sender)
        {
            sender.TaskDone -= gdt_TaskDone;
            var gdt = sender as HttpGetDirectoryTask;
            if( gdt != null)
            {
                Invoke(() =>
                {
                    SpaceAvailable = string.Format("( {0} available)", Common.Util.SizeInBytes(gdt.BytesAvailable));
                    // A failed listing keeps a row in the task list so its error shows.
                    if (gdt.IsError)
                    {
                        _Tasks.Add(gdt);
                    }
                    foreach (var ent in _Entries)
                    {
                        // Old entries are unhooked first, so they can no longer queue renames.
                        ent.PropertyChanged -= entry_PropertyChanged;
                    }
                    this._Entries.Clear();
                    foreach (var dir in gdt.Directories)
                    {
                        _Entries.Add(dir);
                    }
                    foreach (var file in gdt.Files)
                    {
                        _Entries.Add(file);
                    }
                    foreach (var ent in _Entries)
                    {
                        // Hooking Name changes makes an edit in the list queue an
                        // HttpRenameEntryTask.
                        ent.PropertyChanged += entry_PropertyChanged;
                        if (_EntriesToSelect.Contains(ent.Name))
                        {
                            _List.SelectedItem = ent;
                        }
                    }
                    _EntriesToSelect.Clear();
                });
            }
        }
        #endregion
        #endregion

        #region Rename
        /// <summary>
        /// Entry raises this before updating its old name, so OldName still holds the previous
        /// value. Example: editing "a.wav" to "b.wav" gives Name "b.wav" and OldName "a.wav", and
        /// "b.wav" is reselected after the refresh that follows the rename.
        /// </summary>
        void entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Entry ent = sender as Entry;
            if (ent != null && e.PropertyName == "Name")
            {
                var rename = new HttpRenameEntryTask { Entry = ent, OldName = ent.OldName, CommMethod = CommMethod };
                _EntriesToSelect.Add(ent.Name);
                AddTask(rename);
            }
        }
        #endregion

        #region Switch Directories
        /// <summary>
        /// Setting CurrentPath makes its callback load the new listing. A null from a double-click
        /// on a non-directory is ignored.
        /// </summary>
        void SwitchDir(Directory dir)
        {
            if (dir != null)
            {
                CurrentPath = dir.FullPath;
            }
        }

        private void EntryDoubleClick(object sender, RoutedEventArgs e)
        {
            SwitchDir(Util.GetDataContext<Directory>(e.OriginalSource));
        }
        #endregion

        #region Key Bindings

        /// <summary>
        /// A double-click on the control reloads the current listing.
        /// </summary>
        private void TheControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                GetEntries();
            }
        }

        private void TheControl_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 reloads the listing and stops the key from going further.
            if (e.Key == Key.F5)
            {
                GetEntries();
                e.Handled = true;
            }
        }
        #endregion

        #region New Directory
        public static RoutedUICommand NewDirectory = new RoutedUICommand("New Directory",
    "New Directory", typeof(AudioFilesView), null);

        private void CanCreateNewDirectory(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled at the root.
            e.CanExecute = !string.IsNullOrEmpty(CurrentPath);
        }

        /// <summary>
        /// Picks the first name not in the current listing, compared without case. If "New
        /// Directory" and "new directory 1" exist, it picks "New Directory 2". The task has no
        /// LocalPath and no cdt_TaskDone hook, so nothing is uploaded into it.
        /// </summary>
        private void CreateNewDirectory(object sender, ExecutedRoutedEventArgs e)
        {
            string newDirName = "New Directory";
            int count = 1;
            while (_Entries.Any(entry => string.Compare(entry.Name, newDirName, true) == 0))
            {
                newDirName = string.Format("New Directory {0}", count);
                count++;
            }
            _EntriesToSelect.Add(newDirName);
            var newDir = new HttpCreateDirectoryTask
            {
                RemotePath = CurrentPath + "/" + newDirName,
                CommMethod = CommMethod
            };
            AddTask(newDir);
        }
        #endregion

        #region Drag Drop
        /// <summary>
        /// Press position and entry; a drag starts only if the press hit an entry and the pointer
        /// moves far enough before release.
        /// </summary>
        private Point _DownPoint;
        private Entry _DownEntry;

        private void _List_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _DownPoint = e.GetPosition(this);
            _DownEntry = Util.GetDataContext<Entry>(e.OriginalSource);
        }

        private void _List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _DownEntry = null;
        }

        private void _List_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_DownEntry != null && Common.DragDrop.Utilities.IsMovementBigEnough(_DownPoint, e.GetPosition(this)))
            {
                // The payload carries only the selected File items.
                var drag = new EntryDrag();
                foreach (var file in _List.SelectedItems.OfType<File>())
                {
                    drag.Entries.Add(file);
                }
                drag.EntryDrop += drag_EntryDrop;
                drag.DoDrag(this);
                // Cleared so that one press starts at most one drag.
                _DownEntry = null;
            }
        }

        void drag_EntryDrop(object sender, EntryDragEventArgs e)
        {
            // Moves every writable selected entry, directories included but not the ".." parent
            // link, each as its own queued task.
            if (e.Target != null && e.Target.IsDragTarget)
            {
                // Reads the list's current selection rather than e.Entries.
                foreach (var file in _List.SelectedItems.OfType<Entry>())
                {
                    if (!file.IsReadonly && file.Name != "..")
                    {
                        AddTask(new HttpMoveEntryTask { Entry = file, Target = e.Target, CommMethod = CommMethod });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Cancels the task and drops its row, but leaves _CurrentTasks alone; the queue moves on
        /// only when that task raises TaskDone.
        /// </summary>
        private void TaskCloseButton(object sender, RoutedEventArgs e)
        {
            var task = Util.GetDataContext<Task>(sender);
            if (task != null)
            {
                task.Cancel();
                _Tasks.Remove(task);
            }
        }

        #region Help
        public string HelpLink
        {
            // Help key reported through IHelpItem.
            get { return "Audio_Files"; }
        }
        #endregion
    }

    /// <summary>
    /// Returns true only for exactly two values where the first reads false and the second reads
    /// true, such as (false, true); any other count gives false.
    /// </summary>
    public class IsEditEnabledConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2)
            {
                return !values[0].GetBool() && values[1].GetBool();
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the bound control only for File entries; directories and other values collapse it.
    /// </summary>
    public class CanPlayVis : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value is File ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Prefixes "media/", so "a.wav" gives "media/a.wav" and null gives "media/".
    /// </summary>
    public class AddMediaConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format("media/{0}", value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Directories get the folder icon, and .wav, .mp3 and .flac names, compared without case, get
    /// the music icon. Everything else gets the document icon, including null, other extensions and
    /// any exception thrown by GetExtension.
    /// </summary>
    public class EntryIconConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Entry entry = value as Entry;
                if (entry is Directory)
                {
                    return "/TaldeTro;component/resources/images/folder.png";
                }
                else if (entry != null)
                {
                    if (string.Compare(System.IO.Path.GetExtension(entry.Name), ".wav", true) == 0)
                    {
                        return "/TaldeTro;component/resources/images/music_file.png";
                    }
                    else if (string.Compare(System.IO.Path.GetExtension(entry.Name), ".mp3", true) == 0)
                    {
                        return "/TaldeTro;component/resources/images/music_file.png";
                    }
                    else if (string.Compare(System.IO.Path.GetExtension(entry.Name), ".flac", true) == 0)
                    {
                        return "/TaldeTro;component/resources/images/music_file.png";
                    }
                }
            }
            catch (Exception)
            {
            }
            return "/TaldeTro;component/resources/images/document.png";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
