/*
 * A paging command for a live page to the base destinations, with a priority, an override flag, a
 * queueing mode and an optional preamble with gain. Defaults come from the current settings when
 * the command is created. Each setter raises a notice only on a real change. ToXml writes these
 * settings plus the destinations. FromXml reads them back, resolves the priority by Guid, then
 * reads the destinations and the base fields.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Priorities;
using TALDEZA.TaldeTro.Tags;
using System.Collections.Generic;
using System.Xml.Serialization;
using TALDEZA.TaldeTro.Zones;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
	public class PagingRequest : PagingCommand
	{
        public static string XmlName = "PagingRequest";

		private bool? _IsPriorityOverridden = false;
		/// <summary>
		/// Read from DesignSettings.Current when an instance is created: the default priority,
		/// automatic queueing, and the first preamble, or null if none exist.
		/// </summary>
		private Priority _Priority = DesignSettings.Current.PriorityManager.DefaultPriority;
		private QueueingMode? _QueueingMode = Commands.QueueingMode.Auto;
		private string _Preamble = DesignSettings.Current.Preambles.FirstOrDefault();
		private double _PreambleGain = 0.0;

		public PagingRequest()
		{
			this._Name = string.Format("New Page");
		}

		public override string Grouping
		{
			get { return "PA Page"; }
		}

		public override string Description
		{
			get
			{
				// The description shows the queueing mode's description text and the output text.
				return String.Format("Page '{0}' to {1}", this.QueueingMode.GetDescription(), this.OutputString);
			}
		}

		public bool? IsPriorityOverridden
		{
			get { return _IsPriorityOverridden; }
			set
			{
				var originalValue = _IsPriorityOverridden;
				if (originalValue != value)
				{
					this._IsPriorityOverridden = value;
					this.OnPropertyChanged("IsPriorityOverridden");
				}
			}
		}

		public Priority Priority
		{
			get { return this._Priority; }
			set
			{
				if (value != this._Priority)
				{
					this._Priority = value;
					this.OnPropertyChanged("Priority");
				}
			}
		}

		public QueueingMode? QueueingMode
		{
			get { return _QueueingMode; }
			set
			{
				var originalValue = _QueueingMode;
				if (originalValue != value)
				{
					this._QueueingMode = value;
					this.OnPropertyChanged("QueueingMode");
				}
			}
		}

		public string Preamble
		{
			get { return _Preamble; }
			set
			{
				if (value != _Preamble)
				{
					_Preamble = value;
					this.OnPropertyChanged("Preamble");
				}
			}
		}

		public double PreambleGain
		{
			get { return this._PreambleGain; }
			set
			{
				if (value != this._PreambleGain)
				{
					this._PreambleGain = value;
					this.OnPropertyChanged("PreambleGain");
				}
			}
		}

		public override void ToXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement(PagingRequest.XmlName);
			writer.SetAttribute("IsPriorityOverridden", IsPriorityOverridden);
			// The Priority attribute is left out when no priority is set.
			if (Priority != null)
			{
				writer.WriteAttributeString("Priority", Priority.Guid);
			}
			writer.SetAttributeEnum("QueueingMode", QueueingMode);
			writer.WriteAttributeString("Preamble", Preamble);
			writer.SetAttribute("PreambleGain", PreambleGain);
			this.WriteDestinations(writer);
			writer.WriteEndElement();
		}

		public override void FromXml(System.Xml.XmlElement cmdEl, Dictionary<string, Tag> tags)
		{
			IsPriorityOverridden = cmdEl.GetAttributeBool("IsPriorityOverridden");
			// Priorities are keyed by Guid; ToDictionary throws if two share a Guid.
			Priority = Parser.GetPriority(cmdEl, DesignSettings.Current.PriorityManager.Priorities.ToDictionary(p => p.Guid));
			QueueingMode = cmdEl.GetAttributeEnum<QueueingMode>("QueueingMode");
			Preamble = cmdEl.GetAttribute("Preamble");
			PreambleGain = cmdEl.GetAttributeDouble("PreambleGain");
			this.ParseDestinations(cmdEl, tags);
			// The base fields are read after this command's own attributes and destinations.
			base.FromXml(cmdEl, tags);
		}
	}
}
