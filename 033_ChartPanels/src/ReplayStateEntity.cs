/*
 * An immutable ReplayLog entity that pairs a replay state with a TaskCompletionSource, which
 * GetCompletionSource returns unchanged.
 */
using System.Threading.Tasks;

using BRARIVIA.Core.Models;
using BRARIVIA.Platform.DataFeedManager.Replay;

#nullable enable

#pragma warning disable IDE0060 // Remove unused parameter

internal readonly struct ReplayStateEntity(ReplayStates state, TaskCompletionSource<object> tcs) : IEntity
{
	public EntityTypes EntityType => EntityTypes.ReplayLog;

	public ReplayStates State => state;

	public TaskCompletionSource<object> GetCompletionSource()
		=> tcs;
}
