/*
 * A drag payload for moving entries onto a directory row in the list. GetDropTarget offers only
 * ListBoxItems bound to a Directory marked IsDragTarget. Drop finds the directory under the
 * pointer and raises EntryDrop, and AudioFilesView queues the moves.
 */
using System;
using System.Collections.Generic;
using TALDEZA.Common;
using System.Windows;
using System.Windows.Controls;
namespace TALDEZA.TaldeTro.AudioFiles
{
    class EntryDragEventArgs : EventArgs
    {
        public List<Entry> Entries { get; set; }
        public Directory Target { get; set; }
    }
    class EntryDrag : DragCommand
    {
        public List<Entry> Entries = new List<Entry>();

        public override FrameworkElement GetDropTarget(object sender, DragEventArgs e)
        {
            // Walks up from the element under the pointer to its list row; anything that is not a
            // directory drag target gives null.
            ListBoxItem item = Util.GetParent<ListBoxItem>(e.OriginalSource);
            Directory dir = Util.GetDataContext<Directory>(item);
            if (item != null && dir != null && dir.IsDragTarget)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Base handling runs first. EntryDrop fires for any directory row, whether or not it is a
        /// drag target, and the subscriber checks IsDragTarget. Handled is set only over a
        /// directory row.
        /// </summary>
        public override void Drop(object sender, DragEventArgs e)
        {
            base.Drop(sender, e);
            ListBoxItem item = Util.GetParent<ListBoxItem>(e.OriginalSource);
            Directory dir = Util.GetDataContext<Directory>(item);
            if (item != null && dir != null)
            {
                if (EntryDrop != null)
                {
                    EntryDrop(this,
                        new EntryDragEventArgs
                        {
                            Entries = Entries,
                            Target = dir
                        });
                }
                e.Handled = true;
            }
        }

        public delegate void EntryDropHandler(object sender, EntryDragEventArgs e);
        public event EntryDropHandler EntryDrop;
    }
}
