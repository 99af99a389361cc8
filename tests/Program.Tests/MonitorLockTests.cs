using System.Diagnostics;
using System.Threading;
using App.Locking;
using Xunit;

namespace Program.Tests {
    public class MonitorLockTests {
        [Fact]
        public void AcquireKeepsOtherThreadsOutUntilRelease() {
            var myLock = new MonitorLock();
            myLock.Acquire();
            bool enteredWhileHeld = true;
            var other = new Thread(() => enteredWhileHeld = Monitor.TryEnter(myLock));
            other.Start();
            other.Join();
            Assert.False(enteredWhileHeld);

            myLock.Release();
            bool enteredAfterRelease = false;
            other = new Thread(() => {
                enteredAfterRelease = Monitor.TryEnter(myLock, 1000);
                if (enteredAfterRelease) Monitor.Exit(myLock);
            });
            other.Start();
            other.Join();
            Assert.True(enteredAfterRelease);
        }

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

        [Fact]
        public void WaitWithTimeoutReturnsHoldingTheLockWhenNobodyPulses() {
            var myLock = new MonitorLock();
            myLock.Acquire();
            var watch = Stopwatch.StartNew();
            myLock.WaitForPulseWithTimeout(100);
            Assert.True(watch.ElapsedMilliseconds >= 90);
            Assert.True(Monitor.IsEntered(myLock));
            myLock.Release();
            Assert.False(Monitor.IsEntered(myLock));
        }

        [Fact]
        public void WaitingOrReleasingWithoutTheLockFails() {
            var myLock = new MonitorLock();
            Assert.Throws<SynchronizationLockException>(() => myLock.WaitForPulseWithTimeout(10));
            Assert.Throws<SynchronizationLockException>(() => myLock.NotifyAll());
            Assert.Throws<SynchronizationLockException>(() => myLock.Release());
        }
    }
}
