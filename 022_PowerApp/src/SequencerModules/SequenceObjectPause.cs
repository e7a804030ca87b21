/*
 * A sequence step that pauses and shows a countdown window bound to itself. BeginAction clears
 * bUnpause, sets the countdown to TimeoutDuration and, on the main window's dispatcher, shows the
 * window, creating it on first use. Each call to ReduceSecondFromRemainingDuration lowers the
 * count by one, which the window sees through PropertyChanged. bUnpause turns true again when
 * StopAction runs or the user closes the window.
 */
using System;
using System.ComponentModel;

namespace PowerApp.SequencerModules
{
    [Serializable]
    public class SequenceObjectPause : SequenceObject, INotifyPropertyChanged
    {
        public string PauseReason;
        public int TimeoutDuration;
        private int _RemainingDuration;
        /// <summary>
        /// The setter raises change events for both names, so bound text built from this value
        /// refreshes with it.
        /// </summary>
        private int RemainingDuration
        {
            get { return _RemainingDuration; }
            set
            {
                _RemainingDuration = value;
                OnPropertyChanged("RemainingDuration");
                OnPropertyChanged("BindingPauseDuration");
            }
        }
        public string BindingPauseDuration
        {
            get
            {
                return "Pause Duration Remaining: " + ConvertTime(RemainingDuration);
            }
        }

        public string BindingPauseReason
        {
            get
            {
                if (PauseReason != "")
                    return "Pause Reason : " + PauseReason;
                else
                    return "";
            }
        }

        public bool bUnpause = true;
        /// <summary>
        /// XmlIgnore keeps the live window out of XML serialization of the step.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public PauseTestWindow window = null;



        public override void BeginAction()
        {
            bUnpause = false;
            RemainingDuration = TimeoutDuration;

            // Invoke runs on the UI thread and blocks until the window is shown.
            this.main.Dispatcher.Invoke(new System.Action(() =>
            {
                if (window == null) 
                {
                    window = new PauseTestWindow();
                    window.Title = "Pause Test Port " + (chosenPort+1).ToString();
                    window.Closing += Window_Closing;
                }
                // Binding to this object lets the window read BindingPauseDuration and
                // BindingPauseReason.
                window.DataContext = this;
                window.Show();
            }));

        }

        /// <summary>
        /// Closing the window by hand ends the pause the same way StopAction does.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bUnpause = true;
        }


        public override void StopAction()
        {
            bUnpause = true;

            this.main.Dispatcher.Invoke(new System.Action(() =>
            {
                if(window !=null)
                window.Close();
                
            }));
            // Clearing this after Invoke returns makes the next BeginAction build a fresh window.
            window = null;
        }

        private string ConvertTime(int duration)
        {
            TimeSpan time = TimeSpan.FromSeconds(duration);
            // Zero or less yields an empty string, so the label shows only its prefix.
            if (time.TotalSeconds <= 0)
            {
                return "";
            }

            if (time.TotalHours >= 1)
            {
                // TotalHours is fractional, so 5400 seconds gives "1.5 hrs".
                return time.TotalHours.ToString() + " hrs";
            }

            else if (time.TotalHours < 1 && time.TotalMinutes >= 1)
            {
                // 125 seconds gives "2 mins 5 secs".
                return time.Minutes.ToString() + " mins " + time.Seconds.ToString() + " secs";
            }

            else
            {
                return time.TotalSeconds.ToString() + " secs";
            }
        }

        public void ReduceSecondFromRemainingDuration()
        {
            // The count stops at zero and never goes negative.
            if (RemainingDuration > 0)
            {
                RemainingDuration--;
            }
        }

        public override string GetSequenceObjectDetails()
        {
            string result = "Pause Duration : " + ConvertTime(this.TimeoutDuration) + 
                            "\nPause Reason: "+this.PauseReason;
            return result;
        }


        public override bool Validate()
        {
            // Every pause step passes validation, with ErrorMsg cleared.
            ErrorMsg = "";
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
