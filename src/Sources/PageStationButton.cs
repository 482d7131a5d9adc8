/*
 * Holds one page station button's name, assigned command and legend, and raises PropertyChanged
 * for each. PageStation subscribes to these events to mark the design dirty.
 */
using System.ComponentModel;

using TALDEZA.TaldeTro.Commands;

namespace TALDEZA.TaldeTro.Sources
{
    /*
    * 
    * PageStationButton
    * 
    */

    public class PageStationButton : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A button starts as Command.Empty, which ToXml treats as unassigned, while a null command
        /// is written as an empty Command element.
        /// </summary>
        Command _Command = Command.Empty;
        string _Name;
        string _Legend;


        public string Name
        {
            get { return _Name; }
            set
            {
                // Setting Name always raises the event, even for the same value, unlike Command
                // and Legend.
                _Name = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        public Command Command
        {
            get { return _Command; }
            set
            {
                if (_Command != value)
                {
                    _Command = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Command"));
                    }
                }
            }
        }


        public string Legend
        {
            get { return _Legend; }
            set
            {
                if (_Legend != value)
                {
                    _Legend = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Legend"));
                    }
                }
            }
        }

    }
}
