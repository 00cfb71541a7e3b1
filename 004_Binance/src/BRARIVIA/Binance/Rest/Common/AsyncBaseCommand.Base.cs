using System;

namespace BRARIVIA.Binance.Rest.Common
{
    /// <summary>
    /// A command whose caller awaits its outcome: the dispatcher completes or fails it.
    /// </summary>
    internal abstract class AsyncBaseCommand : BaseCommand
    {
        protected AsyncBaseCommand(HttpMethods httpMethod, Type responseType, bool useApiKey, int weight)
            : base(httpMethod, responseType, useApiKey, weight)
        {
        }

        public abstract void CompleteTask(object result);

        public abstract void FailTask(Exception e);
    }
}
