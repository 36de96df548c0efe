// Stand-in for the PSXDTV TV application, which is not part of this project: it records its command line,
// holds the startup mutex, sets the initialized event and runs until Enter or end of input.
using System;
using System.IO;
using System.Threading;

namespace daldenia.PSXDTV
{
    public class Program
    {
        static void Main(string[] args)
        {
            string cmdLine = string.Join(" ", args);
            Console.WriteLine(cmdLine);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSXDTV.log"), cmdLine + Environment.NewLine);

            using (Mutex mtx = new Mutex(true, Constants.StartupMutexName))
            using (EventWaitHandle ewh = new EventWaitHandle(false, EventResetMode.ManualReset, Constants.InitializedEventName))
            {
                ewh.Set();

                Console.ReadLine();
                mtx.ReleaseMutex();
            }
        }
    }
}
