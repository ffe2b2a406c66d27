/*
 * Stores seven string values, set together through the constructor and later one at a time through
 * properties, each of whose setters raises PropertyChanged with its own property name. Values are
 * kept as given: nothing is parsed, trimmed or checked, so null or empty strings pass through
 * unchanged.
 */
using System.ComponentModel;

namespace WpfApp1
{
    internal class SplitActionInfo : INotifyPropertyChanged
    {
        private string _dir;
        private string _frame;
        private string _ignorOffset;
        private string _no_act_name;
        private string _output;
        private string _skip;
        private string _start;

        /// <summary>
        /// Argument order differs from field declaration order, so callers must pass start, frame,
        /// skip, output, dir, noActName, ignorOffset in that sequence; the fields are filled
        /// without raising any change event.
        /// </summary>
        public SplitActionInfo(string start, string frame, string skip, string output, string dir,
            string noActName, string ignorOffset)
        {
            _start = start;
            _frame = frame;
            _skip = skip;
            _output = output;
            _dir = dir;
            _no_act_name = noActName;
            _ignorOffset = ignorOffset;
        }

        public string start
        {
            get => _start;
            set
            {
                _start = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(start)));
            }
        }

        public string frame
        {
            get => _frame;
            set
            {
                _frame = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(frame)));
            }
        }

        public string skip
        {
            get => _skip;
            set
            {
                _skip = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(skip)));
            }
        }

        public string output
        {
            get => _output;
            set
            {
                _output = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(output)));
            }
        }

        public string dir
        {
            get => _dir;
            set
            {
                _dir = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(dir)));
            }
        }

        public string no_act_name
        {
            get => _no_act_name;
            set
            {
                _no_act_name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(no_act_name)));
            }
        }

        /// <summary>
        /// The public name ignor_offset differs from the backing field _ignorOffset and the
        /// constructor parameter; nameof keeps the event's property name equal to the public one
        /// that bindings use.
        /// </summary>
        public string ignor_offset
        {
            get => _ignorOffset;
            set
            {
                _ignorOffset = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ignor_offset)));
            }
        }

        /// <summary>
        /// Stays null until a handler subscribes, which is why each setter invokes it through the
        /// null-conditional operator.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
