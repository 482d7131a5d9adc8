/*
 * Reads device records from an inventory XML document into a list, keeping each device's type,
 * part number and primary name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TALDEZA.TaldeTro.Inventory
{
    public class InventoryQueryer
    {
        public InventoryQueryer()
        {
            Devices = new List<InventoryDevice>();
        }

        public void Load(XmlDocument doc)
        {
            Parse(doc);
        }

        public List<InventoryDevice> Devices { get; set; }

        /// <summary>
        /// Clears Devices, then adds one entry per device element at any depth, in document order.
        /// </summary>
        public void Parse(XmlDocument inv)
        {
            try
            {
                Devices.Clear();

                foreach (XmlNode device in inv.SelectNodes("//device"))
                {
                    // A device without a type, part_number or primary attribute throws here; the
                    // catch below swallows it, keeping the devices added before it and skipping
                    // the rest.
                    string type = device.Attributes["type"].Value;
                    InventoryDevice.DeviceTypes deviceType = InventoryDevice.DeviceTypes.peripheral;
                    string partNumber = device.Attributes["part_number"].Value;
                    string primaryName = device.Attributes["primary"].Value;

                    // Only the exact value core is a core; any other type, including other casing,
                    // becomes peripheral.
                    if (type == "core")
                        deviceType = InventoryDevice.DeviceTypes.core;

                    InventoryDevice dev = new InventoryDevice()
                    {
                        DeviceType = deviceType,
                        PartNumber = partNumber,
                        PrimaryName = primaryName
                    };

                    Devices.Add(dev);
                }
            }
            catch (Exception e)
            {
            }
        }

        public class InventoryDevice
        {
            public enum DeviceTypes
            {
                core,
                peripheral
            }
            public DeviceTypes DeviceType { get; set; }
            public string PartNumber { get; set; }
            public string PrimaryName { get; set; }
        }
    }
}
