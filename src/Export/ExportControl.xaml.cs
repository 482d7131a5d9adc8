/*
 * Code-behind for the export panel, which keeps a PasswordBox and the bound design's
 * ExportPassword in step both ways. It moves its PropertyChanged handler from the old design to
 * the new one when the DataContext changes, and a flag stops a change made from the box from being
 * copied back into the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Export
{
    /// <summary>
    /// Interaction logic for ExportControl.xaml
    /// </summary>
    public partial class ExportControl : UserControl
    {
        public ExportControl()
        {
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(ExportControl_DataContextChanged);
        }

        void ExportControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old design keeps a replaced design from updating this box.
            DesignSettings settings = e.OldValue as DesignSettings;
            if (settings != null)
                settings.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(settings_PropertyChanged);

            settings = e.NewValue as DesignSettings;
            if (settings != null)
            {
                settings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(settings_PropertyChanged);
                _password.Password = settings.ExportPassword;
            }
        }

        void settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If it wasn't me, update
            if(!uiPasswordChanged)
            {
                if(e.PropertyName == "ExportPassword")
                {
                    // Only ExportPassword changes reach the box; other properties are ignored.
                    _password.Password = (DataContext as DesignSettings).ExportPassword;
                }
            }
        }

        /// <summary>
        /// True only while _password_PasswordChanged is writing to the design.
        /// </summary>
        bool uiPasswordChanged = false;

        private void _password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            DesignSettings settings = DataContext as DesignSettings;
            if (settings != null)
            {
                // The finally resets the flag even if the setter throws, so later outside changes
                // still reach the box.
                try
                {
                    uiPasswordChanged = true;
                    settings.ExportPassword = _password.Password;
                }
                finally
                {
                    uiPasswordChanged = false;
                }
            }
        }
    }
}
