/*
 * Holds five text values, start, frame, skip, output and dir, for two-way binding in WPF. Each
 * string property raises PropertyChanged with its own name when assigned, so bound controls stay
 * in sync. Nothing here parses or checks the values; any string, null included, is stored as
 * given.
 */
using System;
using System.ComponentModel;

namespace WpfApp1
{
    class SplitActInfo : INotifyPropertyChanged
    {
        public SplitActInfo()
        {
        }

        /// <summary>
        /// Every backing field starts as an empty string, so a new instance never reads null until
        /// null is assigned.
        /// </summary>
        private String start = "";
        public String Start
        {
            get { return start; }
            set
            {
                start = value;
                // The event argument must match the property name exactly, or a binding on Start
                // will not refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Start"));
            }
        }
        private String frame = "";

        public String Frame
        {
            get { return frame; }
            set
            {
                frame = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Frame"));
            }
        }
        private String skip = "";
        public String Skip
        {
            get { return skip; }
            set
            {
                skip = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Skip"));
            }
        }

        private String output = "";
        public String Output
        {
            get { return output; }
            set
            {
                output = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Output"));
            }
        }

        private String dir = "";
        public String Dir
        {
            get { return dir; }
            set
            {
                dir = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Dir"));
            }
        }
        #region Implementation of PropertyChanged
        /// <summary>
        /// This stays null until a listener subscribes; the null-conditional invocations let every
        /// setter run without one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
