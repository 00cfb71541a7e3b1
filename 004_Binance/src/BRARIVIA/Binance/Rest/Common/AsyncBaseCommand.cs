/*
 * Bridges a command to a Task. CompleteTask or FailTask finishes the TaskCompletionSource, and
 * callers await Task for the typed response.
 */
namespace BRARIVIA.Binance.Rest.Common;

using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

internal abstract class AsyncBaseCommand<TResponse> : AsyncBaseCommand where TResponse : BaseRestResponse, new()
{
    private readonly TaskCompletionSource<TResponse> _taskCompletionSource = new();

    protected AsyncBaseCommand(HttpMethods httpMethod, int weight, bool useApiKey = false) :
        base(httpMethod, typeof(TResponse), useApiKey, weight)
    {
    }

    [JsonIgnore]
    public TaskCompletionSource<TResponse> TaskCompletionSource => _taskCompletionSource;

    [JsonIgnore] 
    public Task<TResponse> Task => TaskCompletionSource.Task;

    /// <summary>
    /// The result is cast to TResponse, so a result of the wrong type throws InvalidCastException.
    /// SetResult and SetException both throw if the task is already finished, so only one
    /// completion call may happen.
    /// </summary>
    public override void CompleteTask(object result) => TaskCompletionSource.SetResult((TResponse)result);

    public override void FailTask(Exception e) => TaskCompletionSource.SetException(e);

    public override BaseRestResponse CreateResponse() => new TResponse();
}
