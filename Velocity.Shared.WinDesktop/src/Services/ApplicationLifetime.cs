using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
    public class ApplicationLifetime : IApplicationLifetime
    {
        private int _lockCount;
        private bool _isExitPending;

        /// <summary>
        /// Each returned handle must be disposed exactly once; disposing it twice drives the count
        /// below its true value.
        /// </summary>
        public IDisposable LockApp()
        {
            Interlocked.Increment(ref _lockCount);
            return Disposable.Create(() => Interlocked.Decrement(ref _lockCount));
        }

        public bool IsExitPending
        {
            get { return _isExitPending; }
        }

        /// <summary>
        /// If background locks are held, a cancellable notice is shown and the lock count is polled
        /// every 100 ms; returns false if the user cancels, otherwise exits once the count reaches
        /// zero.
        /// </summary>
        public async Task<bool> Exit() {
			if (_lockCount > 0) {
				_isExitPending = true;

                DialogResult? result = null;
                XtraMessageBoxForm box = null;
                // Queued rather than run, so this method keeps polling while the modal dialog is
                // open.
                UiThread.Queue(() => result = (box = new XtraMessageBoxForm())
                    .ShowMessageBoxDialog(new XtraMessageBoxArgs(null,
                        "Velocity is working on a background activity and will exit when it is complete.",
                        "Velocity", new[] {DialogResult.Cancel}, null, 0)));

                do {
                    await Task.Delay(100);
                    if (result == DialogResult.Cancel) {
                        _isExitPending = false;
                        return false;
                    }
                } while (_lockCount > 0);

                // Application.Exit from inside the box's modal loop ends only that loop under Mono.
                box?.Close();
                await Task.Delay(100);
            }

            Application.Exit();
			return true;
        }
    }
}
