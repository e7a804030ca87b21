/*
 * Holds a duration in seconds and exposes it as display text for data binding. Setting
 * TimerDuration raises change notifications for both TimerDuration and BindingTimerDuration, so
 * bound text refreshes. The text itself is rebuilt by ConvertTimer on every read.
 */
using System;
using System.ComponentModel;

namespace PowerApp.Controls
{
    public class TestRunTimer : INotifyPropertyChanged
    {
        private double _TimerDuration = 0;
        public double TimerDuration
        {
            get { return _TimerDuration; }
            set
            {
                this._TimerDuration = value;
                this.OnPropertyChanged("TimerDuration");
                this.OnPropertyChanged("BindingTimerDuration");
            }
        }

        public string BindingTimerDuration
        {
            get
            {
                return ConvertTimer();
            }
        }

        private string ConvertTimer()
        {
            // Zero or negative gives an empty string. An hour or more uses fractional TotalHours,
            // so 5400 seconds shows "Stops in 1.5 hrs". Under an hour, 125 seconds shows "Stops in
            // 2 mins 5 secs".
            TimeSpan t = TimeSpan.FromSeconds(TimerDuration);
            string answer;
            if (t.TotalSeconds <= 0)
            {
                answer = "";
            }
            else if (t.TotalHours >= 1)
            {
                answer = "Stops in " + t.TotalHours.ToString() + " hrs";
            }
            else if (t.TotalHours < 1 && t.TotalMinutes >= 1)
            {
                answer = "Stops in " + t.Minutes.ToString() + " mins " + t.Seconds.ToString() + " secs";
            }
            else
            {
                answer = "Stops in " + t.TotalSeconds.ToString() + " secs";
            }
            return answer;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps the handler from becoming null between the check and the
            // call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
    
}
