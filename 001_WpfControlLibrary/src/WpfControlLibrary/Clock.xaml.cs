/*
 * Wraps a DigitalClock that the control reads from its own resources under the key "clock". Start,
 * Restart, Stop and StopResult are passed straight to that clock. MaxTime and PreambleTime are
 * stored as dependency values and then copied onto the inner clock in their setters. Foreground is
 * handled the same way and copied to labelClock. DigitalClock_StopDigitalClock turns the inner
 * clock's plain event into the bubbling StopClock routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfControlLibrary
{
    /// <summary>
    /// Interaction logic for clock.xaml
    /// </summary>
    public partial class Clock : UserControl
    {
        /// <summary>
        /// Set once by the constructor. It is null if the "clock" resource is missing or is not a
        /// DigitalClock, and then every forwarding member throws.
        /// </summary>
        MyClock.DigitalClock clock;

        /// <summary>
        /// Uses the Bubble strategy, so StopClock handlers on any ancestor element also receive the
        /// event raised from this control.
        /// </summary>
        public static readonly RoutedEvent StopClockEvent = EventManager.RegisterRoutedEvent("StopClock", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Clock));

        private static DependencyProperty ForegroundProperty;
        private static DependencyProperty MaxTimeProperty;
        private static DependencyProperty PreambleTimeProperty;

        public Clock()
        {
            // InitializeComponent loads the XAML resources, so it must run before the "clock"
            // lookup.
            InitializeComponent();
            clock = this.Resources["clock"] as MyClock.DigitalClock;
        }

        static Clock()
        {
            // A new metadata object is built for each property, and each one carries its own
            // change callback.
            FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata();
            meta.AffectsMeasure = true;
            meta.Inherits = true;
            meta.PropertyChangedCallback = new PropertyChangedCallback(OnForegroundChanged);
            ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Clock), meta);
            meta = new FrameworkPropertyMetadata();
            meta.AffectsMeasure = true;
            meta.Inherits = true;
            meta.PropertyChangedCallback = new PropertyChangedCallback(OnMaxTimeChanged);
            MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(int), typeof(MyClock.DigitalClock), meta);
            meta = new FrameworkPropertyMetadata();
            meta.AffectsMeasure = true;
            meta.Inherits = true;
            meta.PropertyChangedCallback = new PropertyChangedCallback(OnPreambleTimeChanged);
            PreambleTimeProperty = DependencyProperty.Register("PreambleTime", typeof(string), typeof(MyClock.DigitalClock), meta);
        }

        #region [Subclock Properties]
       
        /// <summary>
        /// Количество секунд, прошедшее до проигрыша
        /// </summary>
        public int ElapsedTime
        {
            // DigitalClock computes this as MaxTime * 60 minus the remaining seconds. For example,
            // a 20-minute limit with 1150 seconds left gives 50.
            get { return clock.ElapsedTime;}
        }

        /// <summary>
        /// Общее время в секундах
        /// </summary>
        public int TotalElapsedTime
        {
            set {
                // DigitalClock stores value + 1 as the remaining seconds and raises
                // PropertyChanged for Time. The Time getter first takes one away, so the display
                // shows exactly the value.
                clock.TotalElapsedTime = value; 
            }
        }

        /// <summary>
        /// Приставка-индикация, вроде Time:
        /// </summary>
        public string PreambleTime
        { 
            get { return (string) GetValue(PreambleTimeProperty); }
            set { SetValue(PreambleTimeProperty, value);
              // Reads back through GetValue, so the inner clock gets the stored dependency value.
              // The new prefix appears on the next Time refresh or Restart.
              clock.PreambleTime = PreambleTime;
            }
        }

        private static void OnPreambleTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MyClock.DigitalClock dc = obj as MyClock.DigitalClock;
            if (dc != null)
                dc.PreambleTime = (string)e.NewValue;
        }

        public int MaxTime
        {
            get { return (int) GetValue(MaxTimeProperty); }
            set
            {
                SetValue(MaxTimeProperty, value);
                // DigitalClock shifts the remaining seconds by the change in minutes times 60.
                // Raising 20 to 25 with 600 seconds left gives 900, so ElapsedTime stays the same.
                clock.MaxTime = MaxTime;
            }
        }

        private static void OnMaxTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only a DigitalClock sender is updated; for any other sender the cast gives null and
            // nothing happens.
            MyClock.DigitalClock dc = obj as MyClock.DigitalClock;
            if (dc != null)
                dc.MaxTime = (int)e.NewValue;
        }
        #endregion

        public Brush Foreground 
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { 
                SetValue(ForegroundProperty, value);
                // labelClock is the element that shows the clock, so the brush has to be copied to
                // it by hand.
                labelClock.Foreground = Foreground;
            }
        }

        private static void OnForegroundChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            Clock clock = obj as Clock;
            clock.Foreground = (Brush)e.NewValue;
        }

        public event RoutedEventHandler StopClock
        {
            add { AddHandler(StopClockEvent, value); }
            remove { RemoveHandler(StopClockEvent, value); }
        }

        private void DigitalClock_StopDigitalClock(object sender, EventArgs e)
        {
            // Turns the inner clock's StopDigitalClock notification, raised when the time runs out
            // or on StopResult, into StopClockEvent raised from this control.
            RaiseEvent(new RoutedEventArgs(StopClockEvent));
        }

        public void Start()
        {
            clock.Start();
        }

        public void Restart()
        {
            clock.Restart();
        }

        public void StopResult()
        {
            // StopResult also raises the inner StopDigitalClock event, while Stop only halts the
            // timer.
            clock.StopResult();
        }

        public void Stop()
        {
            clock.Stop();
        }

    }
}
