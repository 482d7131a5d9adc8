/*
 * A command that changes one external control, or describes that change, to a target value. The
 * Description text and the XML form both depend on the control's type: a string, boolean, trigger,
 * value or integer control. Each property setter raises change notification only when the value
 * actually changes. The OnPropertyChanged override also refreshes Description and
 * SimpleDescription after every change. FromXml finds the control again by name in the current
 * design's external controls, so loading must happen after those controls exist.
 */
using TALDEZA.TaldeTro.ExternalControls;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro.Commands
{
    public class ControlCommand : Command
    {
        /// <summary>
        /// The XML element name that ToXml writes for this command.
        /// </summary>
        public static string XmlName = "ControlCommand";

        /// <summary>
        /// A new command starts pointing at the first external control of the current design, or
        /// null if there are none. DesignSettings.Current must therefore be set before the object
        /// is constructed.
        /// </summary>
        ExternalControl _Control = DesignSettings.Current.ExternalControls.Controls.FirstOrDefault();

        public ControlCommand()
        {
            _Name = string.Format("New Control Command");
        }

        public override string Grouping {
            get
            {
                return "Control Change";
            }
        }

        /// <summary>
        /// Every property change also raises Description and SimpleDescription, because both are
        /// derived text with no setters of their own.
        /// </summary>
        protected override void OnPropertyChanged(string propName)
        {
            base.OnPropertyChanged(propName);
            _OnPropertyChanged("Description");
            _OnPropertyChanged("SimpleDescription");
        }

        public ExternalControl Control
        {
            get
            {
                return _Control;
            }
            set
            {
                if (_Control != value)
                {
                    _Control = value;
                    OnPropertyChanged("Control");
                }
            }
        }

        string _StringValue;
        public string StringValue
        {
            get
            {
                return _StringValue;
            }
            set
            {
                if (_StringValue != value)
                {
                    _StringValue = value;
                    OnPropertyChanged("StringValue");
                }
            }
        }

        BoolValues _BoolValue = BoolValues.Off;
        public BoolValues BoolValue
        {
            get
            {
                return _BoolValue;
            }
            set
            {
                if (_BoolValue != value)
                {
                    _BoolValue = value;
                    OnPropertyChanged("BoolValue");
                }
            }
        }

        double _Value = 0;
        public double Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        double _RampTime = 0;
        public double RampTime
        {
            get
            {
                return _RampTime;
            }
            set
            {
                if (_RampTime != value)
                {
                    _RampTime = value;
                    OnPropertyChanged("RampTime");
                }
            }
        }

        /// <summary>
        /// Builds readable text from the control's type and the matching value field. For a value
        /// control named Gain, Value 3 with RampTime 0 gives "Set 'Gain' to 3", and RampTime 2
        /// gives "Set 'Gain' to 3 over 2 seconds". A boolean control whose BoolValue is none of
        /// Toggle, On or Off, or a type missing from the switch, falls through to the final text.
        /// </summary>
        public override string Description
        {
            get
            {
                if (this.Control != null)
                {
                    switch (Control.Type)
                    {
                        case ExternalControlType.String:
                            return string.Format("Set '{0}' to '{1}'", Control.Name, StringValue);
                        case ExternalControlType.Boolean:
                            if (BoolValue == BoolValues.Toggle)
                            {
                                return string.Format("Toggle '{0}'", Control.Name);
                            }
                            else if (BoolValue == BoolValues.On)
                            {
                                return string.Format("Turn '{0}' on", Control.Name);
                            }
                            else if (BoolValue == BoolValues.Off)
                            {
                                return string.Format("Turn '{0}' off", Control.Name);
                            }
                            break;
                        case ExternalControlType.Trigger:
                            return string.Format("Trigger '{0}'", Control.Name);
                        case ExternalControlType.Value:
                        case ExternalControlType.Integer:
                            if (this.RampTime == 0)
                            {
                                return string.Format("Set '{0}' to {1}", Control.Name, Value);
                            }
                            else
                            {
                                return string.Format("Set '{0}' to {1} over {2} seconds", Control.Name, Value, RampTime);
                            }
                    }
                }
                return "No control selected";
            }
        }

        public override void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlName);
            // Name and Type are written only when a control is set. The value fields are always
            // written, whatever the control's type.
            if (this.Control != null)
            {
                writer.WriteAttributeString("Name", this.Control.Name);
                writer.WriteAttributeString("Type", this.Control.Type.ToString());
            }
            writer.SetAttribute("Value", this.Value);
            writer.SetAttribute("RampTime", this.RampTime);
            writer.WriteAttributeString("StringValue", this.StringValue);
            writer.WriteAttributeString("BoolValue", this.BoolValue.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only the Name attribute is used to find the control again, and the written Type is not
        /// read back. If no control in the current design has that name, Control becomes null and
        /// Description reports that no control is selected. The base class is called last and
        /// receives the tag dictionary.
        /// </summary>
        public override void FromXml(XmlElement cmdEl, Dictionary<string, Tag> tags)
        {
            var name = cmdEl.GetAttribute("Name");
            this.Control = DesignSettings.Current.ExternalControls.Controls.FirstOrDefault(ex => ex.Name == name);
            this.Value = cmdEl.GetAttributeDouble("Value");
            this.RampTime = cmdEl.GetAttributeDouble("RampTime");
            this.StringValue = cmdEl.GetAttribute("StringValue");
            this.BoolValue = cmdEl.GetAttributeEnum<BoolValues>("BoolValue");
            base.FromXml(cmdEl, tags);
        }
    }
}
