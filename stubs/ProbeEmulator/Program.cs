// Stand-in for the handheld's ADV probe (an emulator of InstrumentVersion 19, the one the handheld
// accepts in desktop mode): opens the far end of a serial line and answers the probe conversation.
//   mono ProbeEmulator.exe PORT [--velocity M/S] [--depth M] [--temperature C]
// The water velocity along the probe's X axis, the probe's depth below the surface (0: out of the
// water, as for the pressure sensor's calibration in air) and the water temperature come from the
// command line; lines read while it runs ("velocity 0.8", "depth 0.4", "temperature 12") change
// them.
using System;
using System.Globalization;
using CALDAREX;

namespace ProbeEmulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args.Length % 2 == 0)
            {
                Console.Error.WriteLine("Usage: ProbeEmulator.exe PORT [--velocity M/S] [--depth M] [--temperature C]");
                return 2;
            }
            var water = new Water { VelocityMps = 0.3f, DepthM = 0.3f, TemperatureC = 20 };
            for (var i = 1; i < args.Length; i += 2)
            {
                if (!Set(water, args[i].TrimStart('-'), args[i + 1])) return 2;
            }

            var port = new ComPort { BaudRate = 230400 };
            if (!port.Open(args[0]))
            {
                Console.Error.WriteLine("Cannot open " + args[0]);
                return 1;
            }
            Console.WriteLine("Probe emulator on {0}: velocity {1} m/s, depth {2} m, temperature {3} C", args[0], water.VelocityMps, water.DepthM, water.TemperatureC);

            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 2 && Set(water, words[0], words[1]))
                        Console.WriteLine("{0} {1}", words[0], words[1]);
                }
            }) { IsBackground = true }.Start();

            new EmulatedProbe(port, water).Run();
            return 0;
        }

        static bool Set(Water water, string name, string text)
        {
            float value;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Console.Error.WriteLine("Not a number: " + text);
                return false;
            }
            switch (name.ToLowerInvariant())
            {
                case "velocity": water.VelocityMps = value; return true;
                case "depth": water.DepthM = value; return true;
                case "temperature": water.TemperatureC = value; return true;
                default:
                    Console.Error.WriteLine("Unknown value: " + name);
                    return false;
            }
        }
    }
}
