/*
 * Code-behind for a control that exposes a list of audio files, a selected file name and a player
 * file name as dependency properties for XAML binding, and decides from the current design whether
 * a play button applies.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace TALDEZA.TaldeTro.Commands
{
    /// <summary>
    /// Interaction logic for AudioFileView.xaml
    /// </summary>
    public partial class AudioFileView : UserControl
    {
        public static DependencyProperty FileListProperty = DependencyProperty.Register("FileList", typeof(IEnumerable), typeof(AudioFileView));
        /// <summary>
        /// Binds two-way by default, so a binding to FileName writes the user's choice back to its
        /// source without an explicit Mode; the default is an empty string.
        /// </summary>
        public static DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(AudioFileView),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static DependencyProperty PlayerFileNameProperty = DependencyProperty.Register("PlayerFileName", typeof(string), typeof(AudioFileView));

        public IEnumerable FileList
        {
            get { return GetValue(FileListProperty) as IEnumerable; }
            set { SetValue(FileListProperty, value); }
        }
        public string FileName
        {
            get { return GetValue(FileNameProperty) as string; }
            set { SetValue(FileNameProperty, value); }
        }

        public string PlayerFileName
        {
            get { return GetValue(PlayerFileNameProperty) as string; }
            set { SetValue(PlayerFileNameProperty, value); }
        }

        public AudioFileView()
        {
            // Merged before InitializeComponent so the markup can find the shared resources while
            // it loads.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            this.InitializeComponent();
        }

		/// <summary>
		/// True unless the current design is a reflect design; it is a plain property read at
		/// binding time.
		/// </summary>
		public bool PlayButtonVisibility
		{
			get { return !DesignSettings.Current.IsReflect; }
		}
	}
}
