/*
 * Reads design settings from two XML documents, the paging configuration and the UCI list, into a
 * DesignSettings. LoadPagingConfig copies the system attributes and adds a page station for each
 * recognised Station type. It then calls UpdateSources and rebuilds the remote destination names.
 * LoadUciConfig appends one UCI per element.
 */
using System;
using System.Xml;
using System.Linq;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.UCIs;

namespace TALDEZA.TaldeTro
{
	static class ParseResources
	{
		#region Identifiers

		public static string FileName { get { return "/paging_resources"; } }

		public static string UCIFileName { get { return "/UCIs.xml"; } }

		#endregion

		#region Utility Methods

		private static string GetElementText(XmlElement el, string child)
		{
			var c = el.SelectSingleNode(child) as XmlElement;
			if (c != null)
				return c.InnerText;
			return string.Empty;
		}

		#endregion

		#region Page Config

		public static void LoadPagingConfig(XmlDocument doc, DesignSettings ps)
		{
			var sys = doc.SelectSingleNode("/PagingConfig/System") as XmlElement;
			// Without a System element, the system fields keep their earlier values.
			if (sys != null)
			{
				// Paging counts as present only when System has a non-empty Guid.
				ps.HasPaging = !string.IsNullOrEmpty(sys.GetAttribute("Guid"));
				ps.CoreModel = sys.GetAttribute("CoreModel");
				ps.ZoneCount = sys.GetAttributeInt("NumZones");
				ps.BgmCount = sys.GetAttributeInt("NumBgm");
				ps.AuxCount = sys.GetAttributeInt("NumAux");
				ps.HasCoreManager = sys.GetAttributeBool("HasCoreManager", false);
			}

			foreach (var stationNode in doc.SelectNodes("/PagingConfig/Sources/Station").OfType<XmlElement>())
			{
				string type = stationNode.GetAttribute("Type");
				int fixedCount = stationNode.GetAttributeInt("NumCommandButtons");

				PageStation station = null;

				// Unrecognised types give no station and are skipped. Only VirtualPageStation
				// takes the NumCommandButtons count.
				if (type == PageStation1600.CodeModel || type == "4_preset_keypad_beta")
					station = new PageStation1600();
				else if (type == PageStation400.CodeModel)
					station = new PageStation400();
				else if (type == PageStation800.CodeModel)
					station = new PageStation800();
				else if (type == PageStation1650.CodeModel)
					station = new PageStation1650();
				else if (type == VirtualPageStation.CodeModel)
					station = new VirtualPageStation(fixedCount);

				if (station != null)
				{
					station.Name = stationNode.GetAttribute("Name");
					station.Guid = stationNode.GetAttribute("Guid");

					// Stations are appended to whatever PageStations already holds, while
					// RemoteDestinations is cleared below.
					ps.PageStations.Add(station);
				}
			}

			// UpdateSources runs after every station is added, so it sees the complete list.
			ps.UpdateSources();

			ps.RemoteDestinations.Clear();

			foreach (var destinationNode in doc.SelectNodes("/PagingConfig/RemoteDesitnations/Destination").OfType<XmlElement>())
			{
				ps.RemoteDestinations.Add(destinationNode.GetAttribute("Name"));
			}
		}

		#endregion

		#region Uci Config

		/// <summary>
		/// Adds one UCI for each &lt;UCI Name FileName/&gt; of the design's UCI file.
		/// </summary>
		public static void LoadUciConfig(XmlDocument doc, DesignSettings ps)
		{
			// UCIs are appended to the manager's list without clearing it first.
			foreach (var uciNode in doc.SelectNodes("/UCIs/UCI").OfType<XmlElement>())
			{
				ps.UciManager.UCIs.Add(new UCI() { Name = uciNode.GetAttribute("Name"), FileName = uciNode.GetAttribute("FileName") });
			}
		}

		#endregion
	}
}
