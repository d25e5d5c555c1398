using System;

namespace DevExpress.Xpf.Dialogs.Helpers {
	/// <summary>
	/// Skips the actions asked for while a locked action runs, so an event raised by that action does not run it again.
	/// </summary>
	class DialogLocker {
		int lockCount;
		public void DoIfNotLocked(Action action) {
			if(lockCount == 0)
				action();
		}
		public void DoLockedAction(Action action) {
			lockCount++;
			try {
				action();
			} finally {
				lockCount--;
			}
		}
	}
}
