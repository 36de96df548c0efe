/*
 * Plays a running PSXDTV inside the test process and checks which ApplicationException message
 * Startup is expected to give for each state.
 */
using System;
using System.Threading;
using Xunit;
using daldenia.PSXDTV;
using daldenia.PureSpace.Cooperator;

namespace PSCooperator.PSXDTV.Tests
{
    // Mono shares named mutexes and events only inside one process, so a running PSXDTV is played here:
    // another thread holds the startup mutex and the test itself creates the initialized event.
    public class RunningAppTests
    {
        /// <summary>
        /// Holds the startup mutex on another thread for the length of one Startup call and returns
        /// the exception that call throws.
        /// </summary>
        static ApplicationException StartupWhileMutexIsHeld()
        {
            using (ManualResetEvent held = new ManualResetEvent(false))
            using (ManualResetEvent release = new ManualResetEvent(false))
            {
                Thread owner = new Thread(() =>
                {
                    using (Mutex mtx = new Mutex(true, Constants.StartupMutexName))
                    {
                        held.Set();
                        release.WaitOne();
                        mtx.ReleaseMutex();
                    }
                });
                owner.Start();
                // Waiting here ensures the mutex is owned before Startup runs.
                held.WaitOne();
                try
                {
                    return Assert.Throws<ApplicationException>(() => new AppCooperator().Startup("", AppCooperatorTests.Bounds(10, 20, 640, 480, false)));
                }
                finally
                {
                    // A mutex can be released only by its owning thread, so the owner is signalled
                    // to release it and joined before the events are disposed.
                    release.Set();
                    owner.Join();
                }
            }
        }

        [Fact]
        public void StartupWhileTheAppIsNotInitializedThrows()
        {
            Assert.Equal("PSXDTV is starting up or shutting down. Please try again later.", StartupWhileMutexIsHeld().Message);
        }

        [Fact]
        public void StartupWhileNoPSXDTVRunsInThisSessionThrows()
        {
            // With the mutex held and the initialized event set, the expected message changes to
            // the other-user one.
            using (new EventWaitHandle(true, EventResetMode.ManualReset, Constants.InitializedEventName))
                Assert.Equal("PSXDTV is running for another user.", StartupWhileMutexIsHeld().Message);
        }
    }
}
