/*
 * A timer service reduced to Start and Stop; no interval or tick is exposed here.
 */
namespace BRARIVIA.Docking.Behaviors
{
	public interface ITimerService
	{
		void Start();
		void Stop();
	}
}
