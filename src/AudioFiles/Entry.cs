/*
 * A list-item model for remote files and directories, where File and Directory subtypes tell the
 * kinds apart. Name changes raise PropertyChanged, which AudioFilesView turns into rename tasks.
 */
using System;
using System.ComponentModel;

namespace TALDEZA.TaldeTro.AudioFiles
{
    public class Entry : INotifyPropertyChanged, IComparable
    {
        public bool IsReadonly { get; set; }
        public bool CantRename { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null until Name is first set. During PropertyChanged handlers it still holds the
        /// previous name, and it takes the new one right after.
        /// </summary>
        public string OldName
        {
            get { return _OldName; }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                // Only a real change notifies, so setting the same name queues no rename.
                if (_Name != value)
                {
                    _Name = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                    }
                    // Must follow the notification, or handlers would see the new name as OldName.
                    _OldName = _Name;
                }
            }
        }
        private string _OldName, _Name;

        public string FullPath
        {
            get { return _FullPath; }
            set { _FullPath = value; }
        }
        private string _FullPath;

        #region IComparable Members

        /// <summary>
        /// Culture-sensitive comparison by Name; any non-Entry sorts as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Entry)
            {
                return Name.CompareTo((obj as Entry).Name);
            }
            return -1;
        }
        #endregion
    }

    public class File : Entry { }

    public class Directory : Entry
    {
        /// <summary>
        /// Checked by EntryDrag.GetDropTarget and by AudioFilesView before any move is queued.
        /// </summary>
        public bool IsDragTarget { get; set; }
    }
}
