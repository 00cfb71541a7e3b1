/*
 * Dispatcher service that runs an action inline when the caller is already on the dispatcher
 * thread. From any other thread, it marshals the action to the dispatcher at Priority, which
 * defaults to Background.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace BRARIVIA.Docking.Behaviors {
    public class CheckAccessDispatcherService : ServiceBase, IDispatcherServiceEx, IDispatcherService {
        DispatcherPriority priority =  DispatcherPriority.Background;

        public CheckAccessDispatcherService() {

        }

        public DispatcherPriority Priority {
            get { return this.priority; }
            set { this.priority = value; }
        }

        /// <summary>
        /// The inline path returns an already completed task. The queued path returns a task that
        /// completes when the dispatcher has run the action.
        /// </summary>
        Task IDispatcherService.BeginInvoke(Action action) {
            if(this.Dispatcher.CheckAccess()) {
                action();
                return Task.FromResult(true);
            }

            return this.Dispatcher.BeginInvoke(Priority, action).Task;
        }

        /// <summary>
        /// Unlike the other methods, this one has no CheckAccess test and always calls
        /// Dispatcher.Invoke.
        /// </summary>
        void IDispatcherService.Invoke(Action action) {
            this.Dispatcher.Invoke(action,  Priority);
        }

        /// <summary>
        /// On the UI thread the action runs immediately and is not queued.
        /// </summary>
        async Task IDispatcherServiceEx.BeginInvoke(Action action, CancellationToken cancelationToken) {
            if(this.Dispatcher.CheckAccess()) {
                action();
                return;
            }
            // The cancellation token applies only to the queued path. An inline run ignores it.
            await this.Dispatcher.InvokeAsync(action, Priority, cancelationToken);
        }

        TResult IDispatcherServiceEx.Invoke<TResult>(Func<TResult> action) {
            if(!this.Dispatcher.CheckAccess()) {
                return this.Dispatcher.Invoke(action,  Priority);
            }
            return action();
        }

        bool IDispatcherServiceEx.CheckAccess() {
            return base.CheckAccess();
        }
    }
}
