/*
 * Polls a softphone Manager's status every two seconds while the DataContext is a Manager and
 * CommMethod is valid. A change to either the DataContext or CommMethod calls Reinit. Reinit
 * always stops the timer, then restarts it only when both conditions hold, with one immediate
 * poll.
 */
namespace TALDEZA.TaldeTro.Softphone
{
    using TALDEZA.QSys.Discovery;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class ManagerView : UserControl
    {
        public static DependencyProperty CommMethodProperty = DependencyProperty.Register(
            "CommMethod", typeof(CommunicationMethod), typeof(ManagerView), new PropertyMetadata(new PropertyChangedCallback(OnCommMethodChanged)));

        public CommunicationMethod CommMethod
        {
            get { return GetValue(CommMethodProperty) as CommunicationMethod; }
            set { SetValue(CommMethodProperty, value); }
        }

        private DispatcherTimer _StatusTimer = new DispatcherTimer();

        public ManagerView()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();

            DataContextChanged += (s, e) => Reinit();

            _StatusTimer.Interval = TimeSpan.FromSeconds(2);
            _StatusTimer.Tick += _StatusTimer_Tick;
        }

        private static void OnCommMethodChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ManagerView).Reinit();
        }

        private async void _StatusTimer_Tick(object sender, EventArgs e)
        {
            // The validity of CommMethod is checked again on each tick, since it can change while
            // the timer runs.
            if (DataContext is Manager && CommMethod.IsValid)
            {
                await (DataContext as Manager).Update(CommMethod);
            }
        }

        private void Reinit()
        {
            _StatusTimer.Stop();

            if (DataContext is Manager && CommMethod != null && CommMethod.IsValid)
            {
                _StatusTimer.Start();
                // Called directly, so status shows at once instead of after the first two-second
                // interval.
                _StatusTimer_Tick(null, null);
            }
        }
    }
}
