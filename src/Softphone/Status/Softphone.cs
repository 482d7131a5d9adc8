/*
 * Softphone status entries with name, message and state. The list type serializes under an XML
 * root named Softphones.
 */
namespace TALDEZA.TaldeTro.Softphone.Status
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class Softphone
    {
        public string Name { get; set; }

        public string Message { get; set; }

        public PhoneState State { get; set; }
    }

    [XmlRoot("Softphones")]
    public class Softphones : List<Softphone>
    {
    }
}
