/*
 * One named phone number in a local contact list, with change notification on each field so the
 * owning book's watcher can see edits.
 */
using System;
using TALDEZA.Common;
using Newtonsoft.Json;

namespace TALDEZA.TaldeTro.Contacts
{
    [Serializable]
    public class LocalEntry : SimplePropertyNotifier
    {
        string _Name;
        string _Number;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        public string Number
        {
            get { return _Number; }
            set { _Number = value; OnPropertyChanged("Number"); }
        }
    }
}
