using System;
using System.Collections.Generic;
using Autofac;

namespace Velocity
{
    /// <summary>
    /// WORKAROUND: We need a way to ensure some events happen after the MainView is shown.
    /// Autofac is effectively a singleton injector. We can't wait for decent 'process
    /// completed' event. So the next best thing is the MainView OnShown event.
    /// </summary>
    public class AfterShowExecutor
    {

        private IComponentContext _context;
        private List<Action<IComponentContext>> _pendingActions = new List<Action<IComponentContext>>();

        /// <summary>
        /// Runs queued actions once; the list is then nulled, so a second call would throw, and
        /// after this ExecuteAfterShow runs actions immediately.
        /// </summary>
        public void OnAfterShow(IComponentContext context)
        {
            _context = context;
            foreach (var action in _pendingActions)
            {
                action(context);
            }
            _pendingActions = null;
        }

        /// <summary>
        /// Before OnAfterShow the action is queued; afterwards it runs synchronously on the
        /// caller's thread.
        /// </summary>
        public void ExecuteAfterShow(Action<IComponentContext> action)
        {
            if (_context != null) action(_context);
            else _pendingActions.Add(action);
        }

    }
}
