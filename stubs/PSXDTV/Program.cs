// Stand-in for the PSXDTV TV application, which is not part of this project: it records its command line,
// holds the startup mutex, hosts the cooperation service, sets the initialized event and runs until Enter or end of input.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using daldenia.PureSpace;
using daldenia.PSXDTV.CoopService;

namespace daldenia.PSXDTV
{
    public class Program : ICooperationService
    {
        static void Main(string[] args)
        {
            string cmdLine = string.Join(" ", args);
            Console.WriteLine(cmdLine);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSXDTV.log"), cmdLine + Environment.NewLine);

            using (Mutex mtx = new Mutex(true, Constants.StartupMutexName))
            using (EventWaitHandle ewh = new EventWaitHandle(false, EventResetMode.ManualReset, Constants.InitializedEventName))
            using (ServiceHost host = new ServiceHost(typeof(Program)))
            {
                host.AddServiceEndpoint(typeof(ICooperationService), new NetNamedPipeBinding(), @"net.pipe://localhost/velromex/PureSpace/PSXDTV/coop");
                host.Open();
                ewh.Set();

                Console.ReadLine();
                mtx.ReleaseMutex();
            }
        }

        public void StartupRequest(ViewType viewType, StartupOption option)
        {
            WindowBoundsData wbd = option.BoundsData;
            Console.WriteLine("StartupRequest: {0} {1} maximized={2}", viewType, wbd.Bounds, wbd.Maximized);
        }
    }
}
