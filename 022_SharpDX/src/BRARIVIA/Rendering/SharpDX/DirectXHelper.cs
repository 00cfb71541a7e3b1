/*
 * Lists the system's DXGI video adapters, leaving out the basic render driver, ordered from most
 * to least dedicated video memory. Any exception raised while creating the factory or reading
 * adapters is logged, and the method returns the list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;

namespace BRARIVIA.Rendering.SharpDX
{
    public static partial class DirectXHelper
    {
        #region Methods

        public static List<VideoAdapterDescription> FindAdapters()
        {
            var adapters = new List<VideoAdapterDescription>();
            try
            {
                using var factory = new Factory1();
                // Dedicated video memory is cast to long, both as the sort key and in each
                // returned description.
                adapters.AddRange(factory.Adapters
                    .Where(s => s.Description.Description != "Microsoft Basic Render Driver")
                    .OrderByDescending(s => (long)s.Description.DedicatedVideoMemory).Select(s => s.Description)
                    .Select(s => new VideoAdapterDescription()
                    {
                        Id = s.DeviceId,
                        Description = s.Description,
                        DedicatedVideoMemory = (long)s.DedicatedVideoMemory
                    }));
            }
            catch (Exception ex)
            {
                Utils.Common.Logging.LoggerHelper.LogError("No video card found", "RenderDirectXFactory", ex, true);
            }

            return adapters;
        }
        #endregion
    }
}
