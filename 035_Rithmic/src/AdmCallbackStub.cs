/*
 * Implements the administrative callbacks with empty handlers, so alerts and environment
 * notifications are ignored.
 */
using com.omnesys.rapi;

internal sealed class AdmCallbackStub : AdmCallbacks
{
	public override void Alert(AlertInfo alertInfo)
	{
	}

	public override void Environment(EnvironmentInfo environmentInfo)
	{
	}

	public override void EnvironmentList(EnvironmentListInfo environmentListInfo)
	{
	}
}
