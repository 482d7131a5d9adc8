/*
 * Base type for design commands, holding a name, a numeric code, a Guid string, an ad-hoc flag and
 * a tag collection. It also writes the whole DesignSettings.Current.Commands list to XML and reads
 * it back. Each Command element carries the shared attributes plus one child element whose name
 * picks the subclass. The subclass reads that child, then InfoFromXml applies the shared
 * attributes and tags on top. Equality and hashing use only the Guid, and Clone reuses the same
 * XML round trip before giving the copy a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows;
using TALDEZA.TaldeTro.ExternalControls;
using TALDEZA.TaldeTro.Tags;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.QSys.Discovery;
using ActiproSoftware.Windows;

namespace TALDEZA.TaldeTro.Commands
{
    /// <summary>
    /// Parent Class of All Commands
    /// </summary>
    public class Command : PropertyNotifier, ITagable, IComparable
    {
        /// <summary>
        /// Creating this placeholder runs the _Code initializer, which reads
        /// DesignSettings.Current.Commands when the type is first used. The object initializer then
        /// sets the code to empty, so Label shows only the name.
        /// </summary>
        public static Command Empty = new Command { Name = "No Command Assigned", _Code = "", IsAdHoc = false };
        public delegate void TagsChangedHandler(Command sender);
        /// <summary>
        /// Raised by every instance whenever its tag collection changes, with that command as
        /// sender.
        /// </summary>
        public static event TagsChangedHandler CommandTagsChanged;

        public override bool Equals(object obj) 
        {
            // Name and code are ignored here. CommandsFromXml's Contains check and CodeRule's
            // Except both depend on this Guid-only match.
            return obj is Command? Guid.Equals((obj as Command).Guid) : false; 
        }
        /// <summary>
        /// The hash follows Guid, so it changes whenever Guid is reassigned.
        /// </summary>
        public override int GetHashCode() { return Guid.GetHashCode(); }

        /// <summary>
        /// Return the lowest integer code, starting at 100, that no command uses yet.
        /// </summary>
        /// <returns>A code that is unique for all commands.</returns>
        static private string GetUniqueCode()
        {
            int i = 100;
            HashSet<string> numbers = new HashSet<string>();

            // Collect all used codes
            foreach (Command item in DesignSettings.Current.Commands)
            {
                numbers.Add(item.Code);
            }

            // Example: with codes 100, 101 and 103 in use, the loop stops at 102. Codes are
            // compared as strings, so a stored "0100" does not block 100.
            while (numbers.Contains(i.ToString()))
            {
                i = i + 1;
            }

            return i.ToString();
        }

        private CollectionViewSource _SortedTags;

        private ObservableCollection<Tag> _Tags = new ObservableCollection<Tag>();
        public ObservableCollection<Tag> Tags 
        { 
            get { return _Tags; }
            
        }
        public CollectionViewSource SortedTags
        {
            get
            {
                // Built once, on first access, as a view over _Tags sorted by Name. Later tag
                // changes show up in the same view.
                if (_SortedTags == null)
                {
                    _SortedTags = new CollectionViewSource();
                    _SortedTags.Source = _Tags;
                    _SortedTags.SortDescriptions.Add(new SortDescription { PropertyName = "Name" });
                }
                return _SortedTags;
            }
        }

        /// <summary>
        /// Each read returns a new wrapper around the same underlying tag collection.
        /// </summary>
        public SortableTags SortableTags { get { return new SortableTags { Tags = _Tags }; } }

        protected string _Name;
        public virtual string Grouping { get { return "No Command"; } }
        public virtual string Name 
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                    // Label is built from both Name and Code, so this setter and the Code setter
                    // both notify Label.
                    OnPropertyChanged("Label");
                }
            }
        }

        /// <summary>
        /// Each new instance takes the next free code when it is constructed, and InfoFromXml may
        /// overwrite it later. The check covers only commands already in
        /// DesignSettings.Current.Commands, so two instances made before either is added get the
        /// same code.
        /// </summary>
        private string _Code = GetUniqueCode();
        public string Code
        {
            get { return _Code; }
            set
            {
                if (_Code != value)
                {
                    _Code = value;
                    OnPropertyChanged("Code");
                    OnPropertyChanged("Label");
                }
            }
        }
        public virtual string Description { get { return ""; } }
        public virtual string SimpleDescription { get { return Description; } }
        public virtual string WarningString { get { return string.Empty; } }

        /// <summary>
        /// Example: code "105" and name "Lobby" give "[105] Lobby". An empty or null code shows
        /// only the name.
        /// </summary>
        public virtual string Label { get { return string.IsNullOrEmpty(_Code) ? _Name : string.Format("[{0}] {1}", _Code, _Name); } }

        public Command()
        {
               // Any tag add, remove or reset marks the design dirty and raises
               // CommandTagsChanged. This also happens while tags are filled in during loading and
               // Clone.
               _Tags.CollectionChanged +=
                       delegate
                       {
                           DesignSettings.Current.IsDirty = true;

                           if (CommandTagsChanged != null)
                           {
                               CommandTagsChanged(this);
                           }
                       };
        }

        /// <summary>
        /// Subclasses write their own child element here. The base writes nothing, so a plain
        /// Command has no child, and CommandFromXml cannot rebuild it.
        /// </summary>
        public virtual void ToXml(XmlWriter writer) { }
        public virtual void FromXml(XmlElement cmdEl, Dictionary<string, Tag> tags) { }

        public void InfoFromXml(XmlElement cmdEl, Dictionary<string, Tag> tags)
        {
            // GetAttribute returns an empty string for a missing attribute. An absent Code
            // therefore clears the unique code assigned at construction.
            this.Name = cmdEl.GetAttribute("Name");
            this.Code = cmdEl.GetAttribute("Code");
            this.Guid = cmdEl.GetAttribute("Guid");
            this.IsAdHoc = cmdEl.GetAttributeBool("IsAdHoc");

            Parser.GetTags(cmdEl, (ITagable)this, tags);
        }

        private static void CommandToXml(XmlWriter writer, Command cmd)
        {
            writer.WriteStartElement("Command");
            writer.WriteAttributeString("Name", cmd.Name);
            writer.WriteAttributeString("Code", cmd.Code);
            writer.WriteAttributeString("Guid", cmd.Guid);
            // Written for the file only; InfoFromXml does not read Description back.
            writer.WriteAttributeString("Description", cmd.Description);
            writer.WriteAttributeString("IsAdHoc", cmd.IsAdHoc.ToString());

            // CommandFromXml treats the first child node as the subclass element. The subclass
            // payload therefore has to be written before the tags.
            cmd.ToXml(writer);

            Extract.DumpTags(writer, cmd);

            writer.WriteEndElement();
        }

        public static void CommandsToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Commands");
            foreach (Command cmd in DesignSettings.Current.Commands)
            {
                CommandToXml(writer, cmd);
            }
            writer.WriteEndElement(); // </Commands>
        }

        private static Command CommandFromXml(XmlElement cEl, Dictionary<string, Tag> tags)
        {
            Command cmd = null;
            // Null when there is no child or the first child is not an element, and then no
            // command is built.
            XmlElement subEl = cEl.FirstChild as XmlElement;
            if (subEl != null)
            {
                // The child element's name decides the subclass. An unknown name leaves cmd null,
                // and callers skip it.
                if (subEl.Name == PagingRequest.XmlName)
                {
                    cmd = new PagingRequest();
                }
                else if (subEl.Name == PagingMessage.XmlName)
                {
                    cmd = new PagingMessage();
                }
                else if (subEl.Name == PagingBgmRoute.XmlName)
                {
                    cmd = new PagingBgmRoute();
                }
                else if (subEl.Name == PagingAuxRoute.XmlName)
                {
                    cmd = new PagingAuxRoute();
                }
                else if (subEl.Name == ControlCommand.XmlName)
                {
                    cmd = new ControlCommand();
                }
                else if (subEl.Name == SnapshotCommand.XmlName)
                {
                    cmd = new SnapshotCommand();
                }

                if (cmd != null)
                {
                    // Subclass data is read first, so the Name, Code and Guid from InfoFromXml
                    // override anything FromXml set.
                    cmd.FromXml(subEl, tags);
                    cmd.InfoFromXml(cEl, tags);
                }
            }
            return cmd;
        }

        public static void CommandsFromXml(XmlElement root)
        {
            // Tags are matched by Guid. ToDictionary throws if two tags share the same Guid.
            Dictionary<string, Tag> tags = DesignSettings.Current.TagManager.Tags.ToDictionary(t => t.Guid);
            
            foreach (XmlElement cEl in (root.SelectNodes("Commands/Command")).OfType<XmlElement>())
            {
                Command cmd = CommandFromXml(cEl, tags);

                // Contains uses Guid equality, so a command whose Guid already exists in the
                // design is dropped instead of duplicated.
                if (cmd != null && !DesignSettings.Current.Commands.Contains(cmd))
                {
                    DesignSettings.Current.Commands.Add(cmd);
                }
            }
        }

        #region Sorting Interface
        /// <summary>
        /// Commands that have a code sort first, compared by Code with Util.StrCmpLogicalW.
        /// Commands without a code follow, compared by Name.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == this)
            {
                return 0;
            }
            else
            {
                Command cObj = obj as Command;
                if (cObj != null)
                {
                   
                    if (!(string.IsNullOrEmpty(Code)) && !(string.IsNullOrEmpty(cObj.Code)))
                    {
                        return Util.StrCmpLogicalW(Code, cObj.Code);
                    }
                    else if (string.IsNullOrEmpty(Code))
                    {
                        if (string.IsNullOrEmpty(cObj.Code))
                        {
                            return Util.StrCmpLogicalW(this.Name, cObj.Name);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }
                // Reached when this command has a code and the other does not, or when obj is not
                // a Command. In both cases this command sorts first.
                return -1;
            }
        }
        #endregion
        
        /// <summary>
        /// Nullable, stored as GetAttributeBool returned it. A null value writes an empty IsAdHoc
        /// attribute, because ToString of an empty bool? is "".
        /// </summary>
        public bool? IsAdHoc { get; set; }

        public Command Clone()
        {
        	// Copies the command by writing it to XML and parsing it back, so subclass state and
        	// tags go through their normal paths. The copy keeps the name and code but gets a new
        	// Guid, so it is not equal to the source. Returns null when CommandFromXml cannot
        	// rebuild the type, for example a plain Command.
        	StringBuilder sb = new StringBuilder();
        	using (XmlWriter w = XmlWriter.Create(sb))
        	{
        		CommandToXml(w, this);
        	}
        	XmlDocument xml = new XmlDocument();
        	xml.LoadXml(sb.ToString());
        	// The Command element is the document's only top-level element, so SelectSingleNode
        	// finds it at the root.
        	Command cmd = CommandFromXml(xml.SelectSingleNode("Command") as XmlElement,
        	                      	DesignSettings.Current.TagManager.Tags.ToDictionary(t => t.Guid));
        	
        	if (cmd != null)
        	{	
	        	cmd.Guid = System.Guid.NewGuid().ToString();
        	}
        	return cmd;
    	}
    }
}
