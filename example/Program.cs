// Plays the PureSpace launcher's part: loads the plug-in, shows what it reports and starts PSXDTV through it.
// Usage: Example.exe x y width height [/maximize]
using System;
using System.Drawing;
using daldenia.PureSpace;
using daldenia.PureSpace.Cooperator;

class Program
{
    static int Main(string[] args)
    {
        using (AppCooperator coop = new AppCooperator())
        {
            Console.WriteLine(coop.AppID);
            Console.WriteLine(coop.Name);
            Console.WriteLine(coop.ShortName);
            Console.WriteLine(coop.Description);

            try
            {
                WindowBoundsData wbd = new WindowBoundsData();
                // Fewer than four arguments throws IndexOutOfRangeException and a non-number
                // throws FormatException; both are caught below and give exit code 1.
                wbd.Bounds = new Rectangle(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]));
                // Only an exact fifth argument "/maximize" maximizes; any other text and any
                // further arguments are ignored.
                wbd.Maximized = args.Length > 4 && args[4] == "/maximize";

                coop.Startup(Environment.CurrentDirectory, wbd);
                Console.WriteLine("started");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
        }
    }
}
