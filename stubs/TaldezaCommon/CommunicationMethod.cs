// Stand-in for the outside Discovery library's CommunicationMethod: the address of a Core.
// A new one holds no address and is not valid; a start or a test sets the host and port.
using System;

namespace TALDEZA.QSys.Discovery
{
    public class CommunicationMethod
    {
        public CommunicationMethod()
        {
        }

        public CommunicationMethod(string ip, int port = 80)
        {
            IP = ip;
            Port = port;
        }

        public string IP { get; set; }

        public int Port { get; set; } = 80;

        public bool IsValid => !string.IsNullOrEmpty(IP) && Port > 0;

        public UriBuilder UriBuilder(string path)
        {
            return new UriBuilder("http", IP, Port, path.TrimStart('/'));
        }

        public Uri MakeUri(string path)
        {
            return UriBuilder(path).Uri;
        }

        public override bool Equals(object obj)
        {
            return obj is CommunicationMethod other && other.IP == IP && other.Port == Port;
        }

        public override int GetHashCode()
        {
            return (IP ?? "").GetHashCode() ^ Port;
        }
    }
}
