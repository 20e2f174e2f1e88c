/*
 * Holds one configuration entry for binding to a UI: a name, type, byte count, bus address,
 * selectable values, a string-to-string dictionary and a current value. Only Editable, Selection
 * and SelectedIndex raise PropertyChanged, so bound views refresh for those three alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace BusLink2.Logic
{
    public class CfgItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name, or does nothing when no handler is
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        String m_currentVal;
        /// <summary>
        /// Starts empty, so Values is never null unless a caller assigns null; adding items raises
        /// the collection's own change events, but replacing it through the setter notifies
        /// nothing.
        /// </summary>
        ObservableCollection<string> m_values = new ObservableCollection<string>();
        public ObservableCollection<string> Values
        {
            get { return m_values; }
            set
            {
                m_values = value;
            }
        }
        bool m_editable;
        public bool Editable
        {
            get { return m_editable; }
            set { m_editable = value; NotifyPropertyChanged("Editable"); }
        }
        string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        bool m_selection;
        public bool Selection
        {
            get { return m_selection; }
            set
            {
                m_selection = value;
                NotifyPropertyChanged("Selection");
            }
        }
        int m_selectedIndex;
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                // Stored as given, with no check against the count of Values.
                m_selectedIndex = value;
                NotifyPropertyChanged("SelectedIndex");
            }
        }
        private int bus_link_addr;
        public int Bus_link_addr
        {
            get { return bus_link_addr; }
            set { bus_link_addr = value; }
        }
        private int bytes;
        public int Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }
        private Dictionary<string, string> enumDic = new Dictionary<string, string>();
        public Dictionary<string, string> EnumDic
        {
            get { return enumDic; }
            set { enumDic = value; }
        }
        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Reads and writes m_currentVal without raising PropertyChanged.
        /// </summary>
        public string CurrentVal
        {
            get { return m_currentVal; }
            set { m_currentVal = value; }
        }
    }
}
