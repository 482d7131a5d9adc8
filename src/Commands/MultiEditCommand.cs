/*
 * Supports editing several commands at once. MultiEditCommand picks an IMultiEdit wrapper based on
 * the concrete type of the first command. OutputSpec rows stand for tags or zones that a paging
 * command can output to. Their tri-state IsSelected means add (true), remove (false) or leave
 * unchanged (null), and Apply carries that choice out on each command. CompareTo sorts zones
 * before tags, zones by the Zone's own order and tags by name.
 */
using System;
using System.Collections.Generic;
using TALDEZA.TaldeTro.EditHelper;
using System.Linq;
using System.ComponentModel;
using TALDEZA.TaldeTro.Zones;
using TALDEZA.TaldeTro.Tags;
using System.Collections;

namespace TALDEZA.TaldeTro.Commands
{
    public class OutputSpec : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// A null value means the selected commands disagree, and Apply then leaves them as they
        /// are.
        /// </summary>
        bool? _IsSelected;
        public bool? IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }


        bool _IsEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The base row makes no change; TagSpec and ZoneSpec override this.
        /// </summary>
        public virtual void Apply(Command cmd)
        {
        }

        public virtual string Name
        {
            get
            {
                return "";
            }
        }

        void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Orders rows of the same kind by their own rule: tags by name through
        /// Util.StrCmpLogicalW, zones through Zone.CompareTo. Rows of mixed kinds place zones
        /// first. A tag compared with a zone returns 1, and a zone compared with a tag returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            TagSpec tag = this as TagSpec;
            TagSpec objTag = obj as TagSpec;
            ZoneSpec zone = this as ZoneSpec;
            ZoneSpec objZone = obj  as ZoneSpec;
            if (tag != null && objTag != null)
            {
                return Util.StrCmpLogicalW(tag.Tag.Name, objTag.Tag.Name);
            } 
            else if (zone != null && objZone != null)
            {
                return zone.Zone.CompareTo(objZone.Zone);
            }
            else if (zone == null)
            {
                return 1;
            }
            return -1;
            
        }
    }

    public class TagSpec : OutputSpec
    {
        public string Taging 
        {
            get
            {
                return "Tags";
            }
        }
            
        public Tag Tag { get; set; }

        public string Group 
        {
            get
            {
                return "Tags";
            }
        }

        protected List<Zone> _Zones = new List<Zone>();
        public List<Zone> Zones { get { return _Zones; } }

        /// <summary>
        /// For example, a tag named Lobby covering three zones is shown as "Lobby (3 Zones)".
        /// </summary>
        public override string Name
        {
            get
            {
                return string.Format("{0} ({1} Zones)", Tag.Name, this.Zones.Count);
            }
        }

        /// <summary>
        /// Applies only to PagingCommands whose IsSelected is set. The Contains checks keep a tag
        /// from being added twice, and make removal a no-op for commands that do not have the tag.
        /// </summary>
        public override void Apply(Command cmd)
        {
            if (IsSelected.HasValue && cmd is PagingCommand)
            {
                var pc = cmd as PagingCommand;
                if (IsSelected == true)
                {
                    if (!pc.OutputTags.Contains(this.Tag))
                    {
                        pc.OutputTags.Add(this.Tag);
                    }
                }
                else if(pc.OutputTags.Contains(this.Tag))
                {
                    pc.OutputTags.Remove(this.Tag);
                }
            }
        }

    }

    public class ZoneSpec : OutputSpec
    {
        public string Taging
        {
            get
            {
                return "Zones";
            }
        }

        public Zone Zone { get; set; }

        public string Group
        {
            get
            {
                return Zone.Group;
            }
        }

        public override string Name
        {
            get
            {
                return Zone.Name;
            }
        }


        /// <summary>
        /// Works the same way as TagSpec.Apply, but on the command's zone list instead of its
        /// output tags.
        /// </summary>
        public override void Apply(Command cmd)
        {
            if (IsSelected.HasValue && cmd is PagingCommand)
            {
                var pc = cmd as PagingCommand;
                if (IsSelected == true)
                {
                    if (!pc.Zones.Zones.Contains(this.Zone))
                    {
                        pc.Zones.Zones.Add(this.Zone);
                    }
                }
                else if (pc.Zones.Zones.Contains(this.Zone))
                {
                    pc.Zones.Zones.Remove(this.Zone);
                }
            }
        }
    }

    public static class MultiEditCommand
    {
        public static IMultiEdit GetEditCommand(Command cmd)
        {
            return GetEditCommand(new[] { cmd });
        }

        /// <summary>
        /// The wrapper type is chosen from the first command's exact runtime type, so a subclass of
        /// a listed type gets null. OfType then keeps only commands of that type. For example, a
        /// selection of a PagingRequest and a ControlCommand gives a MultiEditPagingRequest over
        /// the PagingRequest alone. An empty sequence returns null.
        /// </summary>
        public static IMultiEdit GetEditCommand(IEnumerable<Command> cmds)
        {
            if (cmds.Count() > 0)
            {
                var type = cmds.First().GetType();
                if (type == typeof(PagingRequest))
                {
                    return new MultiEditPagingRequest(cmds.OfType<PagingRequest>());
                }
                else if (type == typeof(PagingMessage))
                {
                    return new MultiEditPagingMessage(cmds.OfType<PagingMessage>());
                }
                else if (type == typeof(PagingAuxRoute))
                {
                    return new MultiEditPagingAuxRoute(cmds.OfType<PagingAuxRoute>());
                }
                else if (type == typeof(PagingBgmRoute))
                {
                    return new MultiEditPagingBgmRoute(cmds.OfType<PagingBgmRoute>());
                }
                else if (type == typeof(ControlCommand))
                {
                    return new MultiEditControl(cmds.OfType<ControlCommand>());
                }
                else if (type == typeof(SnapshotCommand))
                {
                    return new MultiEditSnapshot(cmds.OfType<SnapshotCommand>());
                }
            }
            return null;
        }
    }
}
