/*
 * Modal editor for commands supplied through DataContext as IMultiCommands. While the window is
 * loaded, the static CurrentEdit exposes that context so CodeRule can leave those commands out of
 * its uniqueness check. Ok runs the context's Validate and shows any exception message while
 * keeping the window open; otherwise it sets DialogResult true and closes. Ok stays disabled while
 * validation fails or a paging multi-edit has nothing selected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Commands
{
    /// <summary>
    /// Interaction logic for CommandEditDialog.xaml
    /// </summary>
    public partial class CommandEditDialog : System.Windows.Window
    {
        public static RoutedUICommand Ok = new RoutedUICommand("Ok", "Ok", typeof(CommandEditDialog));

        public MainControl MainControl { get; set; }

        /// <summary>
        /// Static, so it tracks one dialog at a time. Opening another overwrites it, and either
        /// dialog's Unloaded clears it.
        /// </summary>
        public static IMultiCommands CurrentEdit = null;
        
        public CommandEditDialog()
        {
            // Need to use the shared dictionary programmically due to the feature that does not allow merged dictionaries in XAML with user controls.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            Loaded += (s, e) => CurrentEdit = DataContext as IMultiCommands;
            Unloaded += (s, e) => CurrentEdit = null;

            InitializeComponent();
            // Once the name box loads, it is focused with its text selected, so typing replaces
            // the current name.
            cmdEditView.txtName.Loaded += TextBox_Loaded;
        }

        void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Focus();
            (sender as TextBox).SelectAll(); 
        }

        void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainControl.OpenHelp(this, "Commands");
            e.Handled = true;
        }

        void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A DataContext that is not IMultiCommands skips validation and still closes with
                // a true result.
                var mc = DataContext as IMultiCommands;
                if (mc != null)
                    mc.Validate();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Command Edit Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning here leaves DialogResult unset, so the dialog stays open for
                // correction.
                return;
            }
            DialogResult = true;
            Close();
            e.Handled = true;
        }

        void OkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DataContext is MultiEditPagingMessage && !(DataContext as MultiEditPagingMessage).AtLeastOneSelected)
            {
                e.CanExecute = false;
            }
            else if (DataContext is MultiEditPagingRequest && !(DataContext as MultiEditPagingRequest).AtLeastOneSelected)
            {
                e.CanExecute = false;
            }
            else
            {
                // When both paging cases pass, ValidationEx.IsValid on the sender decides whether
                // Ok is enabled.
                e.CanExecute = ValidationEx.IsValid(sender as DependencyObject);
            }
        }
    }
}
