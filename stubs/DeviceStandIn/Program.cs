// This program stands in for the data-logging device (a TCP host this machine lacks), so that the
// project's code can run and be tested against it. It is not the device's firmware.
//
//   mono DeviceStandIn.exe [--port P] [--serial S] [--firmware F] [--ports N] [--battery OK|LOW]
//                          [--period SECONDS] [--store SECONDS]
//
// It listens on 127.0.0.1 only, prints the port and one line per command, and runs until killed.

using System;
using System.Globalization;
using System.Threading;

namespace DeviceStandIn
{
    internal static class Program
    {
        private const string Usage =
            "usage: DeviceStandIn [--port P] [--serial S] [--firmware F] [--ports N] [--battery OK|LOW]\n" +
            "                     [--period SECONDS] [--store SECONDS]\n" +
            "defaults: --port 0 (any free port) --serial SN1001 --firmware 10.2.4 --ports 4 --battery OK\n" +
            "          --period 1200 --store 60";

        private static int Main(string[] args)
        {
            StandInOptions options = new StandInOptions();
            int port = 0;
            StandInDevice device;
            try
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    if (i + 1 >= args.Length)
                        throw new ArgumentException(args[i] + " needs a value");
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--port": port = Number(value); break;
                        case "--serial": options.Serial = value; break;
                        case "--firmware": options.Firmware = value; break;
                        case "--ports": options.Ports = Number(value); break;
                        case "--battery": options.Battery = value.ToUpperInvariant(); break;
                        case "--period": options.Period = Number(value); break;
                        case "--store": options.Store = Number(value); break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
                device = new StandInDevice(options);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            device.Log = line => Console.WriteLine(line);
            port = device.Start(port);
            Console.WriteLine("DeviceStandIn listening on 127.0.0.1:" + port + " (serial " + options.Serial +
                ", firmware " + options.Firmware + ", " + options.Ports + " ports, battery " + options.Battery + ")");
            Console.CancelKeyPress += (sender, e) => device.Stop();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static int Number(string text)
        {
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                throw new ArgumentException("not a number: " + text);
            return n;
        }
    }
}
