/*
 * Keeps a name and an id as strings, raising PropertyChanged on every assignment to either
 * property so bound views pick up the new value.
 */
using System.ComponentModel;

namespace WpfApp1
{
    internal class FileListInfo : INotifyPropertyChanged
    {
        private string _id;
        private string _name;

        public FileListInfo(string name, string id)
        {
            _name = name;
            _id = id;
        }

        public string file_name
        {
            get => _name;
            // The setter raises the event even when the new value equals the old one, since no
            // equality check is made before notifying.
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(file_name)));
            }
        }

        public string file_id
        {
            get => _id;
            set
            {
                _id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(file_id)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
