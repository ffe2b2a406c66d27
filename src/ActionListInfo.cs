/*
 * Holds a name and an id as strings and raises PropertyChanged whenever either property is
 * assigned, so a bound view can refresh the shown value.
 */
using System.ComponentModel;

namespace WpfApp1
{
    internal class ActionListInfo : INotifyPropertyChanged
    {
        private string _id;
        private string _name;

        /// <summary>
        /// Arguments come name first, then id; the constructor writes the fields directly, so no
        /// change event fires for the initial values.
        /// </summary>
        public ActionListInfo(string name, string id)
        {
            _name = name;
            _id = id;
        }

        public string action_name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(action_name)));
            }
        }

        public string action_id
        {
            get => _id;
            set
            {
                _id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(action_id)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
