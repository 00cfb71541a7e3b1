/*
 * Keeps one offscreen bitmap render target and one child resource cache for each drawing layout,
 * sized to the layout and compatible with the current render target. Callers set the render target
 * and shared cache first, then request resources per layout. A mark-and-sweep pass frees entries
 * that were not requested since the previous pass and flags their layouts as modified so they get
 * redrawn. Switching to a different render target, or disposing, frees every entry.
 */
using Direct2DPixelFormat = SharpDX.Direct2D1.PixelFormat;
using System;
using System.Collections.Generic;
using SharpDX.Direct2D1;
using System.Drawing;
using BRARIVIA.Rendering.Settings;

namespace BRARIVIA.Rendering.SharpDX
{
    public class Direct2DLayoutResourceManager : IDisposable
    {
        private RenderTarget renderTarget = null;
        private Direct2DResourcesCache resourcesCache;
        /// <summary>
        /// Keyed by layout instance; each value owns its cache and bitmap target and disposes both.
        /// </summary>
        private readonly Dictionary<DrawingLayout, LayoutResources> resourcesMap = new();

        public Direct2DLayoutResourceManager()
        {
        }

        public (Direct2DResourcesCache, BitmapRenderTarget) GetOrCreateLayoutResources(DrawingLayout layout)
        {                        
            if (resourcesMap.TryGetValue(layout, out LayoutResources layoutResource))
            {
                // A bitmap cannot change size, so on a mismatch the old entry is disposed and
                // removed, and the layout is flagged modified so its content is redrawn into the
                // new bitmap.
                if (layout.Size == layoutResource.GetSize())
                {
                    layoutResource.SetInUse(true);

                    return (layoutResource.GetCache(), layoutResource.GetBitmapTarget());
                }
                else
                {
                    layout.Modified = true;
                    layoutResource.Dispose();
                    resourcesMap.Remove(layout);
                }
            }

            layoutResource = new LayoutResources();

            layoutResource.SetInUse(true);
            layoutResource.SetSize(layout.Size);
            // Depends on SetRenderTarget having been called first, since the child cache wraps the
            // shared cache and the bitmap needs the parent target.
            layoutResource.SetCache(new Direct2DResourcesCache(resourcesCache));
            // Logical and pixel sizes both come from the layout size, so a 200x100 layout gets a
            // 200x100 DIP target backed by 200x100 pixels; the pixel format copies the parent's.
            layoutResource.SetBitmapTarget(new BitmapRenderTarget(renderTarget, CompatibleRenderTargetOptions.None, new global::SharpDX.Size2F(layout.Size.Width, layout.Size.Height), new global::SharpDX.Size2(layout.Size.Width, layout.Size.Height), new Direct2DPixelFormat(renderTarget.PixelFormat.Format, renderTarget.PixelFormat.AlphaMode)));

            // Points the new cache at the layout's bitmap, so resources it creates belong to that
            // target.
            layoutResource.GetCache().ResetRenderTarget(layoutResource.GetBitmapTarget());

            resourcesMap.Add(layout, layoutResource);
            
            return (layoutResource.GetCache(), layoutResource.GetBitmapTarget());
        }

        public void SetRenderTarget(RenderTarget renderTarget, Direct2DResourcesCache cache)
        {
            // Only a different target clears the entries; the same target just takes the new
            // cache.
            if (this.renderTarget != renderTarget)
                Reset();

            this.resourcesCache = cache;
            this.renderTarget = renderTarget;
        }

        public void ReleaseUnusedResources()
        {
            List<DrawingLayout> unusedLayouts = new List<DrawingLayout>();

            // An entry requested since the last call survives and has its flag cleared; one left
            // unrequested until the next call is freed then. Removal waits for the second loop
            // because the dictionary cannot change during enumeration.
            foreach ((DrawingLayout layout, LayoutResources layoutResource) in resourcesMap)
            {
                if (!layoutResource.IsInUse())
                {
                    layout.Modified = true;
                    layoutResource.Dispose();
                    unusedLayouts.Add(layout);
                }

                layoutResource.SetInUse(false);
            }

            foreach (var layout in unusedLayouts)
            {
                resourcesMap.Remove(layout);
            }
        }

        private void Reset()
        {
            // Clearing every flag first makes the following sweep free all entries.
            foreach (var (_, layoutResource) in resourcesMap)
            {
                layoutResource.SetInUse(false);
            }

            ReleaseUnusedResources();
        }

        public void Dispose()
        {
            Reset();
        }

        private sealed class LayoutResources : IDisposable
        {
            private Direct2DResourcesCache cache;
            private BitmapRenderTarget target;
            private Size size;
            private bool isUsed;

            public Direct2DResourcesCache GetCache() => cache;
            public void SetCache(Direct2DResourcesCache value) => cache = value;
            public BitmapRenderTarget GetBitmapTarget() => target;
            public void SetBitmapTarget(BitmapRenderTarget value) => target = value;
            public Size GetSize() => size;
            public void SetSize(Size value) => size = value;
            public bool IsInUse() => isUsed;
            public void SetInUse(bool value) => isUsed = value;

            public void Dispose()
            {
                // Null-conditional because either part may never have been set.
                GetCache()?.Dispose();
                GetBitmapTarget()?.Dispose();
            }
        }
    }
}
