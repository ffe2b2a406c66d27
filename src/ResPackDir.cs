/*
 * Represents a directory as a selectable item whose display text starts as the last path segment.
 * Each selection change is forwarded to a callback with the path before bound views are notified.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace WpfApp1
{
    /// <summary>
    /// Receives the directory path and its new selection state on each assignment of IsSel.
    /// </summary>
    public delegate void DelRushDirLs(string path, bool isSel);

    class ResPackDir : INotifyPropertyChanged
    {
        private String name;

        public String path;

        private Boolean isSel;

        public DelRushDirLs DirIsClickFunc;



        public ResPackDir(String _path, DelRushDirLs _DirIsClickFunc)
        {
            path = _path;
            // GetFileName takes the final segment, so "C:\a\b" gives "b", while a path ending in a
            // separator gives an empty name.
            name = System.IO.Path.GetFileName(path);
            DirIsClickFunc = _DirIsClickFunc;

        }


        public Boolean IsSel
        {
            get { return isSel; }
            set
            {
                // The callback fires on every assignment, even when the value is unchanged, and
                // runs before PropertyChanged.
                isSel = value;
                if (DirIsClickFunc != null)
                {
                    DirIsClickFunc(path, isSel);
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSel"));
            }
        }

        public String ShowStr
        {
            get { return name; }
            set
            {
                // Only the display text changes; path stays as it was, so the callback still
                // receives the original path.
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowStr"));
            }
        }


        #region Implementation of PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
