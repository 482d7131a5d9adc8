/*
 * Lets the user add, reorder and delete priorities in a list bound to the PriorityManager supplied
 * as DataContext. Reordering calls Move on the manager's collection, which triggers its
 * renumbering, so moving an entry changes its Level. Deleting a priority that paging commands,
 * page stations or users still reference asks for confirmation first. Those references are then
 * moved to a neighbouring priority before the priority is removed.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text;
using System.Windows;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Sources;

namespace TALDEZA.TaldeTro.Priorities
{
    public partial class PriorityView : UserControl, IHelpItem
    {
        public string HelpLink { get { return "Priorities"; } }

        public PriorityView()
        {
            // The shared dictionary is merged before InitializeComponent so that resources the
            // XAML refers to resolve while it loads.
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        private PriorityManager PriorityManager
        {
            get { return DataContext as PriorityManager; }
        }
        
        private void AddPriority(object sender, EventArgs e)
        {
            // Inserts at the selected position and pushes the selected entry down one. With no
            // selection, SelectedIndex is -1 and CreateNew appends.
            this.PriorityManager.CreateNew(_List.SelectedIndex);
        }

        private void UpPriority(object sender, EventArgs e)
        {
            var priority = _List.SelectedItem as Priority;
            if (priority != null)
            {
                var index = this.PriorityManager.Priorities.IndexOf(priority);
                // The top entry has no place above it, so nothing happens.
                if (index != 0)
                    this.PriorityManager.Priorities.Move(index, index - 1);
            }
        }

        private void DownPriority(object sender, EventArgs e)
        {
            var priority = _List.SelectedItem as Priority;
            if (priority != null)
            {
                var index = this.PriorityManager.Priorities.IndexOf(priority);
                if (index != this.PriorityManager.Priorities.Count - 1)
                    this.PriorityManager.Priorities.Move(index, index + 1);
            }
        }
         

        private void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            var priority = _List.SelectedItem as Priority;
            if (priority != null)
            {
                // These queries are deferred. Count and the reassignment loops below each run them
                // again over the current design.
                var requestCommands = from c in DesignSettings.Current.Commands.OfType<PagingRequest>() where c.Priority == priority select c;
                var requestCommandCount = requestCommands.Count();

                var messageCommands = from c in DesignSettings.Current.Commands.OfType<PagingMessage>() where c.MessagePriority == priority select c;
                var messageCommandCount = messageCommands.Count();

                var pageSources = from c in DesignSettings.Current.PageStations.OfType<PageStation>() where c.Priority == priority select c;
                var pageSourceCount = pageSources.Count();

                var users = from u in DesignSettings.Current.UserManager.Users where u.Priority == priority select u;
                var userCount = users.Count();

                // warn if used anywhere
                if (requestCommandCount > 0 || messageCommandCount > 0 || pageSourceCount > 0 || userCount > 0)
                {
                    var builder = new StringBuilder();
                    builder.AppendLine(String.Format("Priority '{0}' is currently in use by : ", priority.Name));
                    builder.AppendLine();
                    if (requestCommandCount > 0)
                        builder.AppendLine(String.Format("    {0} Paging Request commands", requestCommandCount));

                    if (messageCommandCount > 0)
                        builder.AppendLine(String.Format("    {0} Paging Message commands", messageCommandCount));

                    if (pageSourceCount > 0)
                        builder.AppendLine(String.Format("    {0} Paging Sources", pageSourceCount));

                    if (userCount > 0)
                        builder.AppendLine(String.Format("    {0} Users", userCount));
                    builder.AppendLine();

                    // The replacement is the next entry down, or the previous one when the last
                    // entry is deleted. With five entries, deleting index 4 picks index 3 and
                    // deleting index 0 picks index 1. CanDelete requires at least two entries, so
                    // a neighbour always exists.
                    var index = this.PriorityManager.Priorities.IndexOf(priority);
                    if (index == this.PriorityManager.Priorities.Count - 1)
                        index--;
                    else                    
                        index++;
                    var newPriority = this.PriorityManager.Priorities[index];
                    builder.AppendLine(String.Format("The priority of these items will be changed to '{0}'. Delete Priority?", newPriority.Name));

                    // On No, nothing changes: the references and the priority both stay.
                    if (MessageBox.Show(builder.ToString(), "Delete Priority?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        foreach(var c in requestCommands)
                            c.Priority = newPriority;

                        foreach (var c in messageCommands)
                            c.MessagePriority = newPriority;

                        foreach(var ps in pageSources)
                            ps.Priority = newPriority;

                        foreach (var usr in users)
                            usr.Priority = newPriority;
                            
                        // Removal comes after reassignment, so no command, station or user is left
                        // pointing at a priority that is no longer in the list.
                        this.PriorityManager.Priorities.Remove(priority);
                    }
                }
                else
                    this.PriorityManager.Priorities.Remove(priority);
            }

            e.Handled = true;
        }

        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requiring more than one entry keeps the list from becoming empty and guarantees
            // OnDelete a neighbour to move references to.
            e.CanExecute = _List.SelectedItem != null && this.PriorityManager.Priorities.Count > 1;
            e.Handled = true;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF routes commands from the focused element. Taking focus on a click lets command
            // handlers on this control, such as OnDelete, receive them.
            this.Focus();
        }
    }
}
