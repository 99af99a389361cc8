/*
 * Checks that NotifyAll wakes a thread blocked in WaitForPulse. The waiter takes the lock, flags
 * that it is waiting and blocks, while the main thread spins up to 5 s on that flag, takes the
 * lock, asserts nothing woke yet, notifies, releases and joins.
 */
using System.Threading;
using App.Locking;
using Xunit;

namespace Program.Tests {
    public class MonitorLockTests {
        [Fact]
        public void NotifyAllWakesAThreadWaitingForPulse() {
            var myLock = new MonitorLock();
            bool waiting = false, woken = false;
            var waiter = new Thread(() => {
                myLock.Acquire();
                waiting = true;
                myLock.WaitForPulse();
                woken = true;
                myLock.Release();
            });
            waiter.Start();
            SpinWait.SpinUntil(() => Volatile.Read(ref waiting), 5000);

            myLock.Acquire();
            Assert.False(woken);
            myLock.NotifyAll();
            myLock.Release();
            Assert.True(waiter.Join(5000));
            Assert.True(woken);
        }

    }
}
