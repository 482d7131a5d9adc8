/*
 * Owns the ordered priority list and keeps each entry's Index and Level in step with its position.
 * Any change to the collection re-runs a renumbering pass over all entries. Position is therefore
 * the only source of rank, whether entries come from the built-in defaults, new entries,
 * reordering in the view or XML loading. The list is read and written as a Priorities element with
 * one Priority element per entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System;

namespace TALDEZA.TaldeTro.Priorities
{
    public class PriorityManager
    {
        private ObservableCollection<Priority> _Priorities = new ObservableCollection<Priority>();

        public PriorityManager() 
        {
            // Reset adds the defaults before the handler is attached, so the handler is called
            // once by hand to give them Index and Level.
            this.Reset();
            _Priorities_CollectionChanged(null, null);
            _Priorities.CollectionChanged += _Priorities_CollectionChanged;
        }

        public void Reset()
        {
            _Priorities.Clear();
            _Priorities.Add(new Priority {Name = "Emergency Pages"});
            _Priorities.Add(new Priority {Name = "Emergency Messages"});
            _Priorities.Add(new Priority {Name = "Terminal Pages"});
            _Priorities.Add(new Priority {Name = "Terminal Messages"});
            _Priorities.Add(new Priority {Name = "Background"});
        }

        /// <summary>
        /// Uses 'New Priority', or the first free 'New Priority N' counting from 1 if that is
        /// taken. With 'New Priority' and 'New Priority 1' present, it yields 'New Priority 2'. An
        /// index of -1 appends.
        /// </summary>
        public void CreateNew(int index)
        {
            Priority item = null;
            if (this._Priorities.Any(p => p.Name == "New Priority"))
            {
                var format = "New Priority {0}";
                for(var i = 1;;i++)
                {
                    string name = String.Format(format, i);
                    if (!this._Priorities.Any(p => p.Name == name))
                    {
                        item = new Priority { Name = name };
                        break;
                    }
                }
            }
            else
                item = new Priority { Name = "New Priority" };

            // add to priorities
            if (index != -1)
                _Priorities.Insert(index, item);
            else
                _Priorities.Add(item);
        }

        /// <summary>
        /// Returns the middle entry by integer division, so five entries give index 2 and so do
        /// four. Returns null when the list is empty.
        /// </summary>
        public Priority DefaultPriority
        {
            get
            {
                if (_Priorities.Count == 0)
                    return null;

                if (_Priorities.Count == 1)
                    return _Priorities[0];

                return _Priorities[_Priorities.Count / 2];
            }
        }

        /// <summary>
        /// Ignores its arguments and renumbers from scratch. Index is 1-based. Level is 1.0 for the
        /// first entry, 0.0 for the last and 1 - i/Count in between, so five entries get 1.0, 0.8,
        /// 0.6, 0.4, 0.0. A single entry gets 1.0.
        /// </summary>
        private void _Priorities_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < _Priorities.Count; i++)
            {
                double level;
                if (i == 0)
                    level = 1.0;
                else if (i == _Priorities.Count-1)
                    level = 0.0;
                else
                    level = (1.0 - (double)i / _Priorities.Count);

                _Priorities[i].Index = i + 1;
                _Priorities[i].Level = level;
            }
        }

        public ObservableCollection<Priority> Priorities
        {
            get { return _Priorities; }
        }

        public Dictionary<string, Priority> PriorityDict 
        {
            // Keyed by Guid. ToDictionary throws if two entries share a Guid.
            get { return _Priorities.ToDictionary(p => p.Guid); }
        }

        /// <summary>
        /// Level and Index are not read. Each Add re-runs the renumbering, so rank follows document
        /// order. Retry, Archive and Split are read with true as the default.
        /// </summary>
        public void FromXml(XmlElement root)
        {
            Priorities.Clear();
            foreach (XmlElement element in root.SelectNodes("Priorities/Priority").OfType<XmlElement>())
                Priorities.Add(new Priority
                {
                    Name = element.GetAttribute("Name"),
                    Guid = element.GetAttribute("Guid"),
                    Retry = element.GetAttributeBool("Retry", true),
                    Archive = element.GetAttributeBool("Archive", true),
                    Split = element.GetAttributeBool("Split", true)
                });
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Priorities");
            foreach (Priority priority in Priorities)
            {
                writer.WriteStartElement("Priority");
                writer.WriteAttributeString("Name", priority.Name);
                writer.WriteAttributeString("Guid", priority.Guid);
                writer.SetAttribute("Retry", priority.Retry);
                writer.SetAttribute("Archive", priority.Archive);
                writer.SetAttribute("Split", priority.Split);
                // Color is written out but FromXml does not read it back, because it is derived
                // from Level.
                writer.WriteAttributeString("Color", priority.Color.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
