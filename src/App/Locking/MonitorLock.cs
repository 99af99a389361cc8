/*
 * Wraps Monitor calls on this instance; Release, NotifyAll and both waits need the lock already
 * taken through Acquire.
 */
using System.Threading;

namespace App.Locking {
    /**
	 * Lock
	 */
	public class MonitorLock  {
		public void Acquire() {
			Monitor.Enter(this);
		}

		public void Release() {
			Monitor.Exit(this);
		}

		public void NotifyAll() {
			Monitor.PulseAll(this);
		}

		public void WaitForPulse() {
			// Gives up the lock while waiting and takes it again before returning.
			Monitor.Wait(this);
		}

		public void WaitForPulseWithTimeout(int timeoutMilliseconds) {
			Monitor.Wait(this, timeoutMilliseconds);
		}
	}
}
