using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BRARIVIA.Rendering
{
    /// <summary>
    /// Collects the errors met while frames are drawn, so that they are reported later instead of
    /// breaking the drawing.
    /// </summary>
    public class ExceptionCollector
    {
        private readonly ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();

        public void Add(Exception exception)
        {
            exceptions.Enqueue(exception);
        }

        /// <summary>
        /// The errors collected so far, each given once.
        /// </summary>
        public IEnumerable<Exception> TakeAll()
        {
            var taken = new List<Exception>();
            while (exceptions.TryDequeue(out Exception exception))
                taken.Add(exception);
            return taken;
        }
    }
}
