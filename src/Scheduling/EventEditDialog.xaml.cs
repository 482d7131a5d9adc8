/*
 * Modal editor for one schedule event. Edit clones the event, binds the clone as DataContext, and
 * copies it back through Apply only on OK, so cancelling leaves the original untouched. An event
 * may carry an ad-hoc command that belongs to it alone. The dialog keeps a single such command in
 * _AdHocCommands and exposes it for editing through AdHocCommand. When AdHocCommandType changes,
 * that command is swapped for a fresh command of the matching class. Apply keeps
 * DesignSettings.Current.Commands in step, and two filter handlers limit which shared commands and
 * ad-hoc types are offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Commands;
using System.Collections;

namespace TALDEZA.TaldeTro.Scheduling
{
    public partial class EventEditDialog : Window
    {
        /// <summary>
        /// Routed command for the OK button; OkCanExecute gates it on validation and OkExecuted
        /// closes the dialog with a true result.
        /// </summary>
        public static RoutedUICommand Ok = new RoutedUICommand("Ok", "Ok", typeof(EventEditDialog));

        public EventEditDialog()
        {
            // Subscribed in the constructor, before the object initializer in Edit assigns
            // DataContext, so the handler sees the clone being bound.
            DataContextChanged += new DependencyPropertyChangedEventHandler(EventEditDialog_DataContextChanged);
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
            // A placeholder ad-hoc Snapshot command is built up front; if the edited event has no
            // command at all, the DataContextChanged handler assigns this one to it.
            SnapshotCommand ac = new SnapshotCommand();
            // BlockUpdates is set around the initial property writes and cleared afterwards;
            // OnAdHocCommandTypeChanged repeats the same sequence for replacement commands.
            ac.BlockUpdates = true;
            ac.IsAdHoc = true;
            ac.Code = "";
            ac.Name = "AdHoc Command";
            ac.BlockUpdates = false;
            _AdHocCommands.Add(ac);
            AdHocCommand = MultiEditCommand.GetEditCommand(ac);
            // Setting the type here fires OnAdHocCommandTypeChanged, but no Event is bound yet, so
            // nothing is replaced.
            AdHocCommandType = CommandTypes.Snapshot;
        }

        public CommandTypes AdHocCommandType
        {
            get => (CommandTypes)GetValue(AdHocCommandTypeProperty);

            set => SetValue(AdHocCommandTypeProperty, value);
        }

        /// <summary>
        /// The change callback routes each value change to OnAdHocCommandTypeChanged; setting the
        /// same value again raises no callback.
        /// </summary>
        public static DependencyProperty AdHocCommandTypeProperty = DependencyProperty.Register(nameof(AdHocCommandType), typeof(CommandTypes), typeof(EventEditDialog), new FrameworkPropertyMetadata((sender, e) => { (sender as EventEditDialog).OnAdHocCommandTypeChanged(); }));

        /// <summary>
        /// Replaces the event's command only when that command is ad-hoc and not already of the
        /// class that matches AdHocCommandType; shared commands are never touched. For example,
        /// switching from Snapshot to Control on an event holding an ad-hoc SnapshotCommand creates
        /// a ControlCommand. The new command becomes the single entry of _AdHocCommands, is wrapped
        /// again for editing, and is assigned to the clone.
        /// </summary>
        private void OnAdHocCommandTypeChanged()
        {
            if (DataContext is Event ev)
            {
                Command newOne = null;
                var current = ev.Command;
                // This if has no braces, so it governs the whole switch: a null or non-ad-hoc
                // command leaves newOne null.
                if (current != null && current.IsAdHoc == true)

                    switch (AdHocCommandType)
                    {
                        case CommandTypes.PagingMessage:
                            if (!(current is PagingMessage))
                                newOne = new PagingMessage();
                            break;

                        case CommandTypes.PagingRequest:
                            if (!(current is PagingRequest))
                                newOne = new PagingRequest();
                            break;

                        case CommandTypes.Snapshot:
                            if (!(current is SnapshotCommand))
                                newOne = new SnapshotCommand();
                            break;

                        case CommandTypes.Control:
                            if (!(current is ControlCommand))
                                newOne = new ControlCommand();
                            break;
                    }

                if (newOne != null)
                {
                    newOne.BlockUpdates = true;
                    newOne.IsAdHoc = true;
                    newOne.Code = "";
                    newOne.Name = "AdHoc Command";
                    newOne.BlockUpdates = false;

                    _AdHocCommands.Clear();
                    _AdHocCommands.Add(newOne);
                    AdHocCommand = MultiEditCommand.GetEditCommand(newOne);
                    // The new command lands on the clone only; Apply later registers it with
                    // DesignSettings.Current.Commands.
                    ev.Command = newOne;
                }
            }
        }

        /// <summary>
        /// Edit wrapper over the current ad-hoc command, obtained from
        /// MultiEditCommand.GetEditCommand; Apply calls its Apply before copying the clone back.
        /// </summary>
        public IMultiEdit AdHocCommand
        {
            get { return GetValue(AdHocCommandProperty) as IMultiEdit; }
            set { SetValue(AdHocCommandProperty, value); }
        }
        public static DependencyProperty AdHocCommandProperty = DependencyProperty.Register("AdHocCommand", typeof(IMultiEdit), typeof(EventEditDialog));

        /// <summary>
        /// Holds one command at a time and is cleared before each replacement; AdHocCommands
        /// exposes it as a plain enumerable for binding.
        /// </summary>
        ObservableCollection<Command> _AdHocCommands = new ObservableCollection<Command>();
        public IEnumerable<Command> AdHocCommands => _AdHocCommands;

        /// <summary>
        /// Syncs the dialog to a newly bound event. Setting AdHocCommandType first fires the type
        /// callback, which finds the command already of that class and leaves it alone; the list
        /// and wrapper are then pointed at the event's own command. An event with no command
        /// receives the placeholder from the constructor, and a shared command leaves the ad-hoc
        /// state as it is.
        /// </summary>
        private void EventEditDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is Event ev)
            {
                if (ev.Command is Command current && current.IsAdHoc == true)
                {
                    if (ev.Command is PagingMessage)
                        AdHocCommandType = CommandTypes.PagingMessage;
                    else if (ev.Command is PagingRequest)
                        AdHocCommandType = CommandTypes.PagingRequest;
                    else if (ev.Command is SnapshotCommand)
                        AdHocCommandType = CommandTypes.Snapshot;
                    else if (ev.Command is ControlCommand)
                        AdHocCommandType = CommandTypes.Control;

                    _AdHocCommands.Clear();
                    _AdHocCommands.Add(ev.Command);
                    AdHocCommand = MultiEditCommand.GetEditCommand(ev.Command);
                }
                else if (ev.Command == null)
                {
                    ev.Command = _AdHocCommands.FirstOrDefault();
                }
            }
            else
                OnAdHocCommandTypeChanged();
        }

        /// <summary>
        /// Opens the help topic and marks the command handled so it does not travel further.
        /// </summary>
        void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainControl.OpenHelp(this, "Command Scheduling");
            e.Handled = true;
        }

        /// <summary>
        /// Setting DialogResult to true makes ShowDialog in Edit return true, which triggers Apply.
        /// </summary>
        void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void OkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK stays disabled while validation over the sender reports errors.
            e.CanExecute = ValidationEx.IsValid(sender as DependencyObject);
        }

        /// <summary>
        /// Lists only shared commands for picking: null, Command.Empty, ad-hoc commands and
        /// PagingRequest commands are all rejected.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Command command = e.Item as Command;
            e.Accepted = !(command is PagingRequest) && command != null && command != Command.Empty && command.IsAdHoc == false;
        }

        /// <summary>
        /// Day-of-month choices 1 to 31, built anew on each read; each item displays through
        /// Event.GetNumberString.
        /// </summary>
        public IEnumerable Ordinals
        {
            get
            {
                var list = new List<Ordinal>();
                for (int i = 1; i <= 31; i++)
                {
                    list.Add(new Ordinal() { Day = i });
                }

                return list;
            }
        }

        /// <summary>
        /// Wraps a day number so its ToString yields the text from Event.GetNumberString instead of
        /// the bare integer.
        /// </summary>
        class Ordinal
        {
            public int Day { get; set; }
            public override string ToString()
            {
                return Event.GetNumberString(Day);
            }
        }

        /// <summary>
        /// Commits the dialog to the real event. The edit wrapper is applied first, then the
        /// clone's properties are copied onto ev. When the command reference changed, a new ad-hoc
        /// command is registered in DesignSettings.Current.Commands. A replaced ad-hoc command is
        /// removed from that list, but only when no scheduled event still points to it.
        /// </summary>
        void Apply(Event ev)
        {
            if (AdHocCommand != null)
                AdHocCommand.Apply();

            if (DataContext is Event adHoc)
            {
                var oldCommand = ev.Command;

                ev.CopyPropertysFrom(adHoc);
                if (adHoc.Command != oldCommand)
                {
                    // Only a console trace; equal Guids do not change the flow.
                    if (adHoc.Command != null && oldCommand != null && adHoc.Command.Guid == oldCommand.Guid)
                        Console.WriteLine("commands have same guids!!!");
                    if (adHoc.Command?.IsAdHoc == true)
                        DesignSettings.Current.Commands.Add(adHoc.Command);

                    if (oldCommand?.IsAdHoc == true)
                    {
                        // See if any events still reference oldCommand
                        foreach (var evTemp in DesignSettings.Current.Schedule.Events)
                        {
                            // Returning here ends Apply; removal is its last step, so nothing else
                            // is skipped.
                            if (evTemp.Command == oldCommand)
                                return;
                        }
                        DesignSettings.Current.Commands.Remove(oldCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and updates ev only when the user confirms; the dialog edits a clone, so
        /// cancelling leaves ev as it was.
        /// </summary>
        public static bool Edit(Event ev, FrameworkElement owner)
        {
            var tempEv = ev.Clone();
            var dlg = new EventEditDialog()
            {
                DataContext = tempEv,
                Owner = Window.GetWindow(owner)
            };
            if (dlg.ShowDialog() == true)
            {
                dlg.Apply(ev);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restricts the ad-hoc type choices: Control needs at least one external control,
        /// PagingMessage needs paging, PagingRequest is never offered, and every other type is.
        /// Items that are not EnumValue keep their default acceptance.
        /// </summary>
        private void FilterAdHocTypes(object sender, FilterEventArgs e)
        {
            if (e.Item is EnumValue ev)
            {
                switch ((CommandTypes)ev.Value)
                {
                    case CommandTypes.Control:
                        e.Accepted = DesignSettings.Current.ExternalControls.Controls.Count > 0;
                        break;
                    case CommandTypes.PagingMessage:
                        e.Accepted = DesignSettings.Current.HasPaging;
                        break;
                    case CommandTypes.PagingRequest:
                        e.Accepted = false;
                        break;
                    default:
                        e.Accepted = true;
                        break;
                }
            }
        }
    }
}
