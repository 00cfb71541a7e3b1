namespace BRARIVIA.Core.Storage;

using Utils.Common.Logging;
using Utils.Common.Queue;

/// <summary>
/// Base of the classes whose work runs on a shared queue: they hand their items to
/// <see cref="Queue"/> and process them there.
/// </summary>
public abstract class QueueContainer : BaseLoggerSource
{
    protected QueueContainer(IQueue queue)
    {
        Queue = queue ?? throw new ArgumentNullException(nameof(queue));
    }

    protected IQueue Queue { get; }
}
