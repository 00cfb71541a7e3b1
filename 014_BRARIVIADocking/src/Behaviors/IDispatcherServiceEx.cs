/*
 * Extends IDispatcherService with a cancellable BeginInvoke that returns a Task, a synchronous
 * Invoke that returns a value, and a thread-access check.
 */
using DevExpress.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BRARIVIA.Docking.Behaviors
{
	public interface IDispatcherServiceEx : IDispatcherService
	{
		Task BeginInvoke(Action action, CancellationToken cancellationToken);
		TResult Invoke<TResult>(Func<TResult> operation);
		bool CheckAccess();
	}
}
