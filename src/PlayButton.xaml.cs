/*
 * A button control that previews an audio file from the connected device; a shared static Manager
 * lets one button play at a time. Each button registers with the Manager while it is loaded, and
 * the Manager watches every registered button's IsPlaying. When a button turns on, the Manager
 * switches the others off, then opens and plays that button's file on a single MediaPlayer. Media
 * end or failure clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TALDEZA.TaldeTro {
	/// <summary>
	/// Interaction logic for playbutton.xaml
	/// </summary>
	public partial class PlayButton : UserControl {
		public PlayButton() {
			// The shared dictionary is merged before InitializeComponent so the XAML can resolve
			// its resources.
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();

			// Only the first button's call does any work; later calls find Dispatcher set and
			// return.
			Manager.Init(Dispatcher);
			Loaded += (s,e) => Manager.Add(this);
			Unloaded += (s, e) => Manager.Remove(this);
			IsVisibleChanged += PlayButton_IsVisibleChanged;
		}

		void PlayButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// Clearing IsPlaying goes through the Manager's watcher, which stops the player if
			// this is the current button.
			if (Visibility != Visibility.Visible) {
				this.IsPlaying = false;
			}
		}
		public string FileName {
			get { return this.GetValue(FileNameProperty) as string; }
			set { this.SetValue(FileNameProperty, value); }
		}
		public static DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(PlayButton));

		public bool IsPlaying {
			get { return (bool)this.GetValue(IsPlayingProperty); }
			set { this.SetValue(IsPlayingProperty, value); }
		}
		public static DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(PlayButton));

		static class Manager {
			delegate void Func();

			static System.Windows.Media.MediaPlayer Player = null;
			static HashSet<PlayButton> AllButtons = new HashSet<PlayButton>();
			static System.ComponentModel.DependencyPropertyDescriptor IsPlayingDescriptor = null;
			static PlayButton CurrentButton = null;
			static Dispatcher Dispatcher = null;

			public static void Init(Dispatcher dispatcher) {
				// Below version 10, Init returns with Player null. Add and Remove then do nothing,
				// so no button ever plays, and since Dispatcher is set the check is not repeated.
				if (Dispatcher == null) {
					Dispatcher = dispatcher;
					IsPlayingDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(PlayButton.IsPlayingProperty, typeof(PlayButton));
					var wmpVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Environment.SystemDirectory + @"\wmp.dll");
					if (wmpVersion.FileMajorPart < 10) {
						System.Windows.MessageBox.Show("Windows Media Player 10 or greater is required to preview Audio Files");
						return;
					}

					Player = new System.Windows.Media.MediaPlayer();
					Player.MediaEnded += Player_MediaEnded;
					Player.MediaFailed += Player_MediaFailed;
				}
			}

			static void Invoke(Func func) {
				Dispatcher.BeginInvoke(func);
			}

			static void Player_MediaFailed(object sender, System.Windows.Media.ExceptionEventArgs e) {
				Invoke(() => {
					if (CurrentButton != null)
						CurrentButton.IsPlaying = false;
				});
			}

			static void Player_MediaEnded(object sender, EventArgs e) {
				Invoke(() => {
					if (CurrentButton != null)
						CurrentButton.IsPlaying = false;
				});
			}

			public static void Add(PlayButton button) {
				if (Player == null)
					return;

				// HashSet.Add is false for a button already registered, so a repeated Loaded adds
				// no second handler.
				if (AllButtons.Add(button))
					IsPlayingDescriptor.AddValueChanged(button, IsPlayingChanged);
			}
			public static void Remove(PlayButton button) {
				if (Player == null)
					return;

				if (AllButtons.Remove(button))
					IsPlayingDescriptor.RemoveValueChanged(button, IsPlayingChanged);

				if (button.IsPlaying && button == CurrentButton) {
					CurrentButton = null;
					Player.Stop();
				}
			}

			static void IsPlayingChanged(object sender, EventArgs e) {
				try {
					var button = sender as PlayButton;
					if (button != null) {
						if (button.IsPlaying) {
							// Turning the others off re-enters this handler; for the one playing
							// before, it clears CurrentButton and stops the player, and then this
							// button becomes current.
							foreach (var other in AllButtons.Where(b => b != button)) {
								other.IsPlaying = false;
							}
							CurrentButton = button;
							// The file is fetched from the device IP on port 80, with FileName as
							// the URL path.
							UriBuilder builder = new UriBuilder("http", MainControl.GetCommunicationMethod().IP, 80, button.FileName);
							Player.Open(builder.Uri);
							Player.Play();
						} else if (CurrentButton == button) {
							CurrentButton = null;
							Player.Stop();
						}
					}
				}
				catch (Exception ex) {
					Console.WriteLine("error playing file {0}", ex.Message);
					// Nothing plays, so the button is not left marked playing.
					if (sender is PlayButton button)
						button.IsPlaying = false;
				}
			}
		}
	}
}
