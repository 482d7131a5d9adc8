// Stand-in for the Core device: a plain file server for tests, not a rebuilt device.
// Usage: CoreStandIn --data DIR --port N [--user U --password P] [--token T]
using System;
using System.Threading;

namespace CoreStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, user = null, password = null, token = null;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--token": token = args[i + 1]; break;
                }
            }
            if (data == null)
            {
                Console.Error.WriteLine("usage: CoreStandIn --data DIR --port N [--user U --password P] [--token T]");
                return 2;
            }

            using (var server = new CoreServer(data, port, user, password, token))
            {
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                server.Start();
                Console.WriteLine("Listening on http://127.0.0.1:{0}/ (Ctrl+C or SIGTERM stops)", server.Port);
                stop.Wait();
            }
            return 0;
        }
    }
}
