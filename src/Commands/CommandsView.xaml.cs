/*
 * Code-behind for the list of non-ad-hoc commands in the current design. It lets the user create,
 * edit, delete and untag commands, and it holds the converters and template selector that the
 * list's XAML bindings use. New and existing commands both go through Edit, which wraps them in an
 * IMultiEdit from MultiEditCommand and writes changes back only when the dialog is confirmed. A
 * delete first settles any schedule events that point at the selected commands. After any change
 * that can alter cell text, ResetColumns makes the auto-width columns fit their content again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Scheduling;

namespace TALDEZA.TaldeTro.Commands
{
    using Itenso.Windows.Controls.ListViewLayout;

    /// <summary>
    /// Interaction logic for CommandsView.xaml
    /// </summary>
    public partial class CommandsView : UserControl, IHelpItem
    {
        public CommandsView()
        {
            // The shared dictionary is merged before InitializeComponent so that resources named
            // in the XAML can already be found while the markup loads.
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
            // The view binds to itself, so XAML bindings resolve against this control's own
            // members.
            DataContext = this;
            // Command.CommandTagsChanged is raised on the Command type rather than on one
            // instance, so a tag change on any command resizes this view's columns.
            Command.CommandTagsChanged += Command_CommandTagsChanged;
        }

        void Command_CommandTagsChanged(Command sender)
        {
            ResetColumns();
        }

        #region Create/Add/Update Commands
        /// <summary>
        /// Builds a command of type T, shows it in the edit dialog, and adds it to the design only
        /// if the user confirms. If the dialog is cancelled the new object is dropped. IsAdHoc is
        /// set to false so that CollectionViewSource_Filter shows it in the list.
        /// </summary>
        void CreateCommand<T>()
            where T : Command, new()
        {
            Command newCommand = new T();
            newCommand.IsAdHoc = false;
            if (Edit(new Command[] { newCommand }))
            {
                // Inserting at index 0 puts the new command at the top of the design's command
                // collection.
                DesignSettings.Current.Commands.Insert(0, newCommand);
            }
        }

        /// <summary>
        /// Builds a drop-down menu that offers only the command kinds the design can support. The
        /// two PA entries appear when paging is enabled, the control entry when at least one
        /// external control exists, and the snapshot entry when at least one snapshot exists. If
        /// none of these apply, the menu still opens but has no items.
        /// </summary>
        void AddCommand(object sender, RoutedEventArgs e)
        {

            var menu = new ContextMenu();

            if (DesignSettings.Current.HasPaging)
            {
                var pages = new MenuItem {Header = "Add PA Page Command"};
                pages.Click += (s, a) =>
                {
                    CreateCommand<PagingRequest>();
                    e.Handled = true;
                };
                menu.Items.Add(pages);

                var play = new MenuItem { Header = "Add PA Play Message Command" };
                play.Click += (s, a) =>
                {
                    CreateCommand<PagingMessage>();
                    e.Handled = true;
                };
                menu.Items.Add(play);
            }
            if (DesignSettings.Current.ExternalControls.Controls.Count > 0)
            {
                var ctrl = new MenuItem { Header = "Add Control Change Command" };
                ctrl.Click += (s,a) =>
                {
                    CreateCommand<ControlCommand>();
                    e.Handled = true;
                };
                menu.Items.Add(ctrl);
            }
            if (DesignSettings.Current.ExternalControls.Snapshots.Count > 0)
            {
                var ctrl = new MenuItem { Header = "Add Snapshot Load Command" };
                ctrl.Click += (s, a) =>
                {
                    CreateCommand<SnapshotCommand>();
                    e.Handled = true;
                };
                menu.Items.Add(ctrl);
            }

            // The menu is anchored under the button that raised the click.
            menu.PlacementTarget = sender as FrameworkElement;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.IsOpen = true;
            e.Handled = true;
        }

        #endregion Create/Add/Update Commands

        #region Edit Commands

        /// <summary>
        /// The mouse handler passes nulls because EditSelected ignores both of its arguments and
        /// edits whatever is currently selected.
        /// </summary>
        void EditCommand(object sender, MouseButtonEventArgs e)
        {
            EditSelected(null, null);
        }

        #endregion Edit Commands

        #region Delete Command

        /// <summary>
        /// Delete is enabled only while the list has a selection.
        /// </summary>
        void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _List.SelectedValue != null;
        }

        void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A HashSet is used so that each Contains check is a quick hash lookup while every
            // schedule event is scanned.
            var selCommands = new HashSet<Command>(_List.SelectedItems.OfType<Command>().ToArray());
            var linkedEvents = DesignSettings.Current.Schedule.Events.Where(evt => selCommands.Contains(evt.Command)).ToArray();

            // The user is asked only when at least one schedule event uses a selected command. The
            // dialog's command buttons come back as indexes 0, 1 and 2, in the order they are
            // listed below.
            if (linkedEvents.Count() > 0)
            {
                var result =
                    TaskDialogInterop.TaskDialog.Show(new TaskDialogInterop.TaskDialogOptions()
                        {
                            Owner = this.GetParent<Window>(),
                            Title = "Delete Commands",
                            MainInstruction = "Delete selected commands?",
                            Content =
                                string.Format("The selected Commands are referenced by {0} Schedule Events",
                                              linkedEvents.Count()),
                            CommandButtons = new string[] {"&Cancel\nNo action taken",
                            "&Delete Commands\nScheduled Events referencing Commands will persist but will not trigger",
                            "Delete Commands and &Events\nScheduled events referencing Commands will be removed from the Schedule"
                        }
                        });
                // A null result (the dialog closed without a button) and index 0 (Cancel) both
                // abort the delete, so no commands are removed.
                if (result.CommandButtonResult == null || result.CommandButtonResult == 0)
                {
                    return;
                }
                if (result.CommandButtonResult == 1)
                {
                    // Option 1 keeps the events in the schedule but clears their Command, so they
                    // remain and trigger nothing.
                    foreach (var evt in linkedEvents)
                    {
                        evt.Command = null;
                    }
                }
                else if (result.CommandButtonResult == 2)
                {
                    // Option 2 removes each linked event from the schedule. linkedEvents is an
                    // array taken earlier, so removing events does not change the sequence being
                    // looped over.
                    foreach (var evt in linkedEvents)
                    {
                        DesignSettings.Current.Schedule.RemoveEvent(evt);
                    }
                }
            }
            // The selection is copied to an array first, because removing commands from the bound
            // collection changes SelectedItems while the loop runs.
            foreach (Command cmd in _List.SelectedItems.OfType<Command>().ToArray())
            {
                DesignSettings.Current.Commands.Remove(cmd);
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when the user confirms the dialog and the changes have been applied. A
        /// null from GetEditCommand, which happens for an empty selection or an unsupported first
        /// command type, returns false without opening a dialog. CreateCommand relies on this
        /// result to decide whether to add the new command.
        /// </summary>
        bool Edit(IEnumerable<Command> commands)
        {
            var mc = MultiEditCommand.GetEditCommand(commands);
            if (mc != null)
            {
                // The dialog gets the enclosing MainControl and is owned by this control's window,
                // so it opens modally over that window.
                var win = new CommandEditDialog
                              {
                                  MainControl = this.GetParent<MainControl>(),
                                  Owner = Window.GetWindow(this)
                              };
                win.DataContext = mc;
                var result = win.ShowDialog();
                if (result == true)
                {
                    // The edits are held by the IMultiEdit and are written to the commands only
                    // here. ResetColumns then lets column widths follow the new values.
                    mc.Apply();
                    ResetColumns();
                    return true;
                }
            }
            return false;
        }

        void EditSelected(object sender, RoutedEventArgs e)
        {
            Edit(_List.SelectedItems.OfType<Command>());

        }

        void DeleteTag_Click(object sender, RoutedEventArgs e)
        {
            // The clicked tag comes from the data context of the element that raised the event.
            // The command comes from the ListViewItem row around the sender, so this works for any
            // tag chip inside any row.
            var tag = e.OriginalSource.GetDataContext<Tag>();
            var cmd = sender.GetParent<ListViewItem>().GetDataContext<ITagable>();
            if (tag != null && cmd != null)
            {
                cmd.Tags.Remove(tag);
            }
            // Marking the event handled stops the click from bubbling up to the row.
            e.Handled = true;
            ResetColumns();
        }

        /// <summary>
        /// Makes auto-sized columns measure their content again. Proportional columns are skipped
        /// because the ListViewLayout package sizes them. Setting Width to NaN when it is already
        /// NaN is not a change, so such a column is first pinned to its ActualWidth. For example,
        /// an auto column showing 120 goes 120 then NaN and refits. A fixed 80 column goes straight
        /// to NaN and becomes auto-sized.
        /// </summary>
        void ResetColumns()
        {
            var gv = _List.View as GridView;
            if (gv != null)
            {
                foreach (var column in gv.Columns)
                {
                    if (ProportionalColumn.GetProportionalWidth(column) == null)
                    {
                        if (Double.IsNaN(column.Width))
                        {
                            column.Width = column.ActualWidth;
                        }
                        column.Width = Double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Hides ad-hoc commands from the list. Items that are not Commands keep the default
        /// Accepted value.
        /// </summary>
        void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Command command = e.Item as Command;
            if (command != null)
            {
                e.Accepted = command.IsAdHoc == false;
            }
        }

        #region Help Handling

        public string HelpLink
        {
            get
            {
                // The key that the help system uses for this view.
                return "Commands";
            }
        }

        #endregion
    }

    /// <summary>
    /// Picks the PriorityTemplate resource for cells whose item is a Priority. The resource is
    /// looked up from the cell container, and every other item falls back to the base selector.
    /// </summary>
    public class PriorityCellTemplateChooser : DataTemplateSelector
    {
        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        /// <param name="item">The data object for which to select the template.</param><param name="container">The data-bound object.</param>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var fe = container as FrameworkElement;
            if (fe != null && item is Priorities.Priority)
            {
                return fe.FindResource("PriorityTemplate") as DataTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// Chooses what a priority cell shows. The values are ordered as the item, its
    /// DefaultPriorityMode, a bool? override flag, and the Priority. Unless exactly four values are
    /// supplied, the result is null.
    /// </summary>
    public class PriorityCellConverter : IMultiValueConverter
    {
        ///<summary>
        ///Converts binding values to a target value.
        ///</summary>
        ///
        ///<returns>
        ///A converted value. If the method returns null, the valid null value is used.
        ///</returns>
        ///
        ///<param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 4)
            {
                if (values[0] is PagingMessage)
                {
                    // A play-message command always shows its own priority, or null if the fourth
                    // value is not a Priority.
                    return values[3] as Priorities.Priority;
                }
                if (values[0] is PagingRequest)
                {
                    if (values[1] is DefaultPriorityMode &&
                        values[2] is bool? &&
                        values[3] is Priorities.Priority)
                    {
                        var mode = (DefaultPriorityMode)values[1];
                        var sel = values[2] as bool?;
                        var pri = values[3] as Priorities.Priority;
                        // A page request shows its own priority when the mode is Destination or
                        // the flag is true. Otherwise the station's priority applies. For example,
                        // Command mode with the flag false shows "Station Priority". If a page
                        // request has mismatched value types, the result is null.
                        if (mode == DefaultPriorityMode.Destination ||
                            sel == true)
                        {
                            return pri;
                        }
                        return "Station Priority";
                    }
                }
                else if (values[0] is Sources.PageStation &&
                         values[1] is DefaultPriorityMode &&
                         values[2] is bool? &&
                         values[3] is Priorities.Priority)
                {
                    var mode = (DefaultPriorityMode)values[1];
                    var sel = values[2] as bool?;
                    var pri = values[3] as Priorities.Priority;
                    // For a page station the rule is reversed: its priority is shown when the mode
                    // is Command or the flag is true, and otherwise the text "Command Priority" is
                    // shown.
                    if (mode == DefaultPriorityMode.Command ||
                        sel == true)
                    {
                        return pri;
                    }
                    return "Command Priority";
                }
            }
            return null;
        }

        ///<summary>
        ///Converts a binding target value to the source binding values.
        ///</summary>
        ///
        ///<returns>
        ///An array of values that have been converted from the target value back to the source values.
        ///</returns>
        ///
        ///<param name="value">The value that the binding target produces.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts between resource path to image to icons for command type.
    /// </summary>
    public class IconConverter : IValueConverter
    {
        /// <summary>
        /// Maps a command to the pack path of its icon. Types not listed here, such as
        /// ControlCommand and SnapshotCommand, get null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is PagingRequest)
                return "/TaldeTro;component/resources/images/mic.png";
            if (value is PagingAuxRoute)
                return "/TaldeTro;component/resources/images/auxinput.png";
            if (value is PagingBgmRoute)
                return "/TaldeTro;component/resources/images/bgm.png";
            if (value is PagingMessage)
                return "/TaldeTro;component/resources/images/tape.png";
            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Converts Collection of Tags to a ListCollectionView that is sorted by name.
    /// </summary>
    public class SortedTagsConverter : IValueConverter
    {
        /// <summary>
        /// Each call builds a new view over the tag list, sorted by Name. The order of the
        /// underlying list is not changed. The value must implement IList or the cast throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
             new ListCollectionView((IList)value) { SortDescriptions = { new SortDescription("Name", ListSortDirection.Ascending) } };

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
