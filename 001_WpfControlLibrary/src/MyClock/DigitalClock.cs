using System;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace MyClock
{
    public class DigitalClock : TextBlock, INotifyPropertyChanged
    {
        /// <summary>
        /// Measured in minutes; the countdown starts at maxTime * 60 seconds.
        /// </summary>
        private int maxTime = 20;
        private string preambleTime = String.Empty;

        public int MaxTime
        {
            get { return maxTime; }
            // Оставшееся время сдвигается вместе с пределом, так что ElapsedTime не меняется,
            // а ещё не запущенный отсчёт начнётся с нового предела и после Start.
            set { time += (value - maxTime) * 60; maxTime = value; }
        }

        public string PreambleTime
        {
            get { return preambleTime;}
            set { preambleTime = value; }
        }

        /// <summary>
        /// Текущее время в секундах
        /// </summary>
        public int TotalElapsedTime
        {
            set 
            { 
                // The +1 makes up for the decrement in the Time getter, which the PropertyChanged
                // raised here sets off, so the display then shows exactly value.
                time = value + 1;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Time"));
            }
        }

        /// <summary>
        /// Время, прошедшее от начала игры до конца
        /// </summary>
        public int ElapsedTime
        {
            // Seconds used so far; with a 20-minute limit and 300 seconds left this gives 900.
            get { return maxTime * 60 - time; }   
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler StopDigitalClock;

        #region [Properties]

        /// <summary>
        /// Вывод Time
        /// </summary>
        public TextBlock Time
        {
            get
            {
                // Reading Time is what advances the countdown: every Time PropertyChanged causes a
                // binding read and takes off one second, stopping at 0.
                if (time > 0)
                    time--;
                minutes = time / 60;
                seconds = time % 60;
                if (String.IsNullOrEmpty(preambleTime))
                    Text = string.Format("{0}{1:00}:{2:D2}", preambleTime, minutes, seconds);
                else
                    Text = string.Format("{0}{1:00}м : {2:D2}с", preambleTime, minutes, seconds);
                return this;
            }
        }

        #endregion


        int minutes, seconds, time;
        DispatcherTimer timer;

        public DigitalClock()
        {
            FontFamily = new FontFamily("Arial");
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(1);
            // Starts from the default maxTime of 20; the MaxTime setter, which runs after the
            // constructor, moves the time to the new limit, and Restart recomputes it as well.
            time = maxTime * 60;
        }

        public void Start()
        {
            timer.Start();
        }

        public void Restart()
        {
            // Resets to the full limit and redraws at once, rather than waiting a second for the
            // first tick.
            time = maxTime * 60;
            minutes = time / 60;
            seconds = time % 60;
            if (String.IsNullOrEmpty(preambleTime))
                Text = string.Format("{0}{1:00}:{2:D2}", preambleTime, minutes, seconds);
            else
                Text = string.Format("{0}{1:00}м : {2:D2}с", preambleTime, minutes, seconds);
            timer.Start();
        }

        public void StopResult()
        {
            timer.Stop();
            if (StopDigitalClock != null)
                StopDigitalClock(this, EventArgs.Empty);
        }

        public void Stop()
        {
            timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Raising this event causes the bound label to read Time, which decrements the
            // counter; with nothing bound, the clock never counts down.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Time"));
            // minutes and seconds were set by that read, so the stop check sees the value just
            // shown.
            if (minutes <= 0 && seconds <= 0)
            {
                timer.Stop();
                if (StopDigitalClock != null)
                    StopDigitalClock(this, EventArgs.Empty);
            }
        }
        
    }
}
