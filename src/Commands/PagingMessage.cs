/*
 * A paging command that plays an audio message to the base destinations, with a priority, a gain
 * and a play mode. Defaults come from the current settings when the command is created. The
 * descriptions show the message file name without its folder or extension. WarningString checks
 * for a message before the base destination check. ToXml writes these settings plus the
 * destinations. FromXml reads them back and resolves the priority by Guid.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using TALDEZA.TaldeTro.Zones;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
	public class PagingMessage : PagingCommand
	{

		/// <summary>
		/// Read from DesignSettings.Current each time an instance is created. The message is null
		/// if none are configured, and the mode starts as queued at zero gain.
		/// </summary>
		string _Message = DesignSettings.Current.Messages.FirstOrDefault();
		Priority _MessagePriority = DesignSettings.Current.PriorityManager.DefaultPriority;
		double _Gain = 0.0;
		MessageMode? _MessageMode = Commands.MessageMode.Queued;

		public PagingMessage()
		{
			this._Name = String.Format("New Play Message");
		}

		public override string Grouping
		{
			get { return "PA Play Message"; }
		}

		public override string Description
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// Only the bare file name is shown, so "msgs/Alarm.wav" shows as Alarm.
				sb.AppendFormat("Play message '{0}'", Path.GetFileNameWithoutExtension(this.Message));
				sb.AppendFormat(" at priority '{0}'", this.MessagePriority.Name);
				sb.AppendFormat(" to {0}", this.OutputString);
				// Only looped mode adds text; queued or null add nothing.
				if (this.MessageMode == Commands.MessageMode.Looped)
				{
					sb.Append(", looped");
				}
				return sb.ToString();
			}
		}

		public override string SimpleDescription
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Play message '{0}'", Path.GetFileNameWithoutExtension(this.Message));
				sb.AppendFormat(" to {0}", this.OutputString);
				return sb.ToString();
			}
		}

		public string Message
		{
			get { return _Message; }
			set
			{
				if (value != _Message)
				{
					_Message = value;
					this.OnPropertyChanged("Message");
					// WarningString depends on the message, so it is raised as well.
					this.OnPropertyChanged("WarningString");
				}

			}
		}

		public Priority MessagePriority
		{
			get { return this._MessagePriority; }
			set
			{
				if (value != this._MessagePriority)
				{
					this._MessagePriority = value;
					this.OnPropertyChanged("MessagePriority");
					// Priority mirrors MessagePriority, so both notices are raised.
					OnPropertyChanged("Priority");
				}
			}
		}

		public Priority Priority
		{
			get
			{
				return this.MessagePriority;
			}
		}

		public double Gain
		{
			get { return this._Gain; }
			set
			{
				if (value != this._Gain)
				{
					this._Gain = value;
					this.OnPropertyChanged("Gain");
				}
			}
		}

		public MessageMode? MessageMode
		{
			get { return _MessageMode; }
			set
			{
				var originalValue = this._MessageMode;
				if (originalValue != value)
				{
					this._MessageMode = value;
					this.OnPropertyChanged("MessageMode");
				}
			}
		}

		public override string WarningString
		{
			get
			{
				// Checked first, so a missing message hides any destination warning.
				if (string.IsNullOrEmpty(this.Message))
				{
					return "No audio file specified";
				}
				return base.WarningString;

			}
		}

		public override void ToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement(PagingMessage.XmlName);
			writer.WriteAttributeString("Message", Message);
			writer.SetAttribute("Gain", Gain);
			writer.SetAttributeEnum("MessageMode", MessageMode);
			// The Priority attribute is left out when no priority is set.
			if (MessagePriority != null)
			{
				writer.WriteAttributeString("Priority", MessagePriority.Guid);
			}
			this.WriteDestinations(writer);
			writer.WriteEndElement();
		}

		public override void FromXml(System.Xml.XmlElement cmdEl, Dictionary<string, Tag> tags)
		{
			this.Message = cmdEl.GetAttribute("Message");
			Gain = cmdEl.GetAttributeDouble("Gain");
			MessageMode = cmdEl.GetAttributeEnum<MessageMode>("MessageMode");
			// Priorities are keyed by Guid; ToDictionary throws if two share a Guid.
			this.MessagePriority = Parser.GetPriority(cmdEl, DesignSettings.Current.PriorityManager.Priorities.ToDictionary(p => p.Guid));
			this.ParseDestinations(cmdEl, tags);
			// The base fields are read last.
			base.FromXml(cmdEl, tags);
		}

	    public static string XmlName = "PagingMessage";


	}
}
