/*
 * Holds one entry with a name, a path, a numeric start and count, and an id string. Only the name
 * and id are exposed as properties, and they raise PropertyChanged when set so that WPF bindings
 * refresh.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace WpfApp1
{
    class IdPackDir : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigning this public field directly bypasses NameStr and raises no change notification.
        /// </summary>
        public string name;
        public string path;
        private String id;
        public int start;
        public int count;

        /// <summary>
        /// The id is not set here, so IdStr reads null until it is assigned.
        /// </summary>
        public IdPackDir(String _name, String _path, int _start, int _count)
        {
            name = _name;
            path = _path;
            start = _start;
            count = _count;
        }

        public String NameStr
        {
            get { return name; }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NameStr"));
            }
        }

        public String IdStr
        {
            get { return id; }
            set
            {
                id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IdStr"));
            }
        }
        #region Implementation of PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
