/*
 * Starts the PSXDTV program, or hands new window bounds to a copy that is already running, and
 * reports every failure as an exception. Startup first probes a global mutex; if no instance holds
 * it, startupApp reads the install folder from the registry, launches the executable with bounds
 * arguments and blocks until the program signals a named initialized event. If an instance is
 * running, Startup requires that event to be signalled already and the process to be in the
 * caller's session, then sends the bounds over a named-pipe WCF channel. The mutex and event names
 * come from Constants.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.ServiceModel;

using daldenia;
using daldenia.PureSpace;
using daldenia.PSXDTV;
using daldenia.PSXDTV.CoopService;

namespace daldenia.PureSpace.Cooperator
{
    /// <summary>
    /// Provides the IPSAppCooperator identity and text for PSXDTV from fixed values and resources;
    /// Dispose has no resources to release.
    /// </summary>
    public class AppCooperator : IPSAppCooperator, IDisposable
    {
        public AppCooperator()
        {
            // A fixed GUID, so every instance reports the same AppID.
            AppID = new Guid("{564DE664-3242-4a6c-B23D-8A92FF46CF28}");
        }

        public void Dispose()
        {
        }

        #region IPSAppCooperator Members

        public Guid AppID
        {
            get;
            private set;
        }

        public string Name
        {
            get { return PSCooperator.PSXDTV.Properties.Resources.AppName; }
        }

        public string ShortName
        {
            get { return PSCooperator.PSXDTV.Properties.Resources.ShortName; }
        }

        public string Description
        {
            get { return PSCooperator.PSXDTV.Properties.Resources.Description; }
        }

        public bool IsInstall
        {
            get { return true; }
        }

        /// <summary>
        /// Returns true only when another owner currently holds the startup mutex; a missing mutex
        /// or an abandoned one counts as not started.
        /// </summary>
        private bool isAppStarted
        {
            get
            {
                try
                {
                    using (Mutex mtx = Mutex.OpenExisting(Constants.StartupMutexName, System.Security.AccessControl.MutexRights.Synchronize))
                    {
                        // A zero timeout makes this a non-blocking probe: failing to acquire at
                        // once means the mutex is held elsewhere.
                        if (!mtx.WaitOne(0, false))
                            return true;

                        // The probe acquired the mutex, so it is released at once to avoid keeping
                        // it and blocking the real program.
                        mtx.ReleaseMutex();
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                }
                catch (AbandonedMutexException)
                {
                }

                return false;
            }
        }

        public void Startup(string rootDir, WindowBoundsData wbd)
        {
            if (!isAppStarted)
            {
                startupApp(rootDir, wbd);
                return;
            }

            // Timeout 0 requires the event to be signalled already; an instance still starting up
            // or shutting down is rejected rather than waited for.
            if (!waitAppInitialized(0))
                throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppInitializingOrTerminating);

            int sess = Process.GetCurrentProcess().SessionId;
            Process[] prcs = Process.GetProcessesByName("PSXDTV");
            bool running_other_user = false;

            // The Global mutex is held but no process of that name is visible, so the instance is
            // treated as belonging to another user.
            if (prcs.Length == 0)
            {
                running_other_user = true;
            }
            else
            {
                foreach (Process prc in prcs)
                {
                    // Any single PSXDTV process in a different session than this one is enough to
                    // refuse the request.
                    if (prc.SessionId != sess)
                    {
                        running_other_user = true;
                        break;
                    }
                }
            }

            if (running_other_user)
                throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.RunningOnOtherUser); // for switch user

            ChannelFactory<ICooperationService> cf = null;

            try
            {
                // The address is fixed and must match the endpoint the running program listens on;
                // a new factory is built on each call.
                cf = new ChannelFactory<ICooperationService>(new NetNamedPipeBinding(), @"net.pipe://localhost/velromex/PureSpace/PSXDTV/coop");
                cf.Open();
                ICooperationService icoop = cf.CreateChannel();

                StartupOption opt = new StartupOption();
                opt.BoundsData = wbd;
                // The running instance receives the same bounds that would otherwise go on the
                // command line, with the normal view.
                icoop.StartupRequest(ViewType.Normal, opt);
            }
            catch (CommunicationObjectFaultedException ex)
            {
                throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppInitializingOrTerminating, ex);
            }
            catch (CommunicationException ex)
            {
                // Close is skipped for a faulted factory because Close on a faulted communication
                // object throws.
                if (cf != null && cf.State != CommunicationState.Faulted)
                    cf.Close();
                throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppCommunicationFailed, ex);
            }
            catch (Exception ex)
            {
                if (cf != null && cf.State != CommunicationState.Faulted)
                    cf.Close();
                throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppCommunicationUnknownError, ex);
            }
        }

        private void startupApp(string rootDir, WindowBoundsData wbd)
        {
            string binPath;

            // PSXアプリケーションのレジストリキーからインストールディレクトリを読み出し、PSXDTV.exeが存在するかチェックする
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"software\velromex\PureSpace\PureSpace TV", false))
                {
                    // If the key is missing, OpenSubKey returns null and this line throws; the
                    // catch below wraps that failure as FileNotFoundException.
                    string instDir = (string)rk.GetValue("InstallDir");
                    binPath = System.IO.Path.Combine(instDir, @"PSXDTV.exe");
                }
            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("application registry key open failed", ex);
            }

            if (!File.Exists(binPath))
                throw new FileNotFoundException("application not founded");

            // For X=10, Y=20, Width=800, Height=600 this gives "/bounds:10,20,800,600 "; each
            // switch ends with a space so the next one can be appended.
            string args = string.Format(@"/bounds:{0},{1},{2},{3} ", wbd.Bounds.X, wbd.Bounds.Y, wbd.Bounds.Width, wbd.Bounds.Height);
            if (wbd.Maximized)
                args += @"/maximize ";
            using (Process prc = Process.Start(binPath, args))
            {
                // 初期化済みフラグが立つまでまでポーリング
                prc.WaitForInputIdle();

                EventWaitHandle ewh = null;

                try
                {
                    // The elapsed time is an int subtraction, so it stays correct when TickCount
                    // wraps around.
                    int start_tick = Environment.TickCount;
                    do
                    {
                        try
                        {
                            ewh = EventWaitHandle.OpenExisting(Constants.InitializedEventName, System.Security.AccessControl.EventWaitHandleRights.Synchronize);
                            if (ewh != null)
                                break;
                        }
                        catch (WaitHandleCannotBeOpenedException)
                        {
                        }

                        // The event is polled every 250 ms for up to 45 s, and a process that has
                        // exited stops the wait early.
                        Thread.Sleep(250);

                        // 何らかの理由で終了してしまった場合は、ポーリングを中断する
                        if (prc.HasExited) // for splash
                           throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppWasExited);
                    }
                    while (Environment.TickCount - start_tick < 45000);

                    if (ewh == null)
                        throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.StartupTimeout);

                    int i;
                    // Once the event exists, it is waited on for up to 90 one-second steps, and
                    // the process is checked for exit between steps.
                    for (i = 90; i > 0; --i)
                    {
                        if (ewh.WaitOne(1000))
                            break;

                        if (prc.HasExited) // for splash
                            throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.AppWasExited);
                    }

                    // i only reaches 0 when all 90 waits expired without a signal.
                    if (i == 0)
                        throw new ApplicationException(PSCooperator.PSXDTV.Properties.Resources.StartupTimeout);
                }
                finally
                {
                    // Releases the Process and event handles on success and on every thrown error
                    // alike.
                    prc.Close();
                    if (ewh != null)
                        ewh.Close();
                }
            }
        }

        /// <summary>
        /// Reports whether the initialized event is signalled within timeout milliseconds, and
        /// false when the event does not exist yet.
        /// </summary>
        private bool waitAppInitialized(int timeout)
        {
            try
            {
                using (EventWaitHandle ewh = EventWaitHandle.OpenExisting(Constants.InitializedEventName,
                    System.Security.AccessControl.EventWaitHandleRights.Synchronize))
                {
                    return ewh.WaitOne(timeout);
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }
            
            return false;
        }
        #endregion
    }
}
