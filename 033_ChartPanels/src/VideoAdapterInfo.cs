using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The machine's video adapters, as the rendering settings offer them: each by its description,
/// chosen by its device id (the id the Direct2D surface looks the adapter up by).
/// </summary>
internal sealed class VideoAdapterInfo : IEnumerable<VideoAdapterInfo.Adapter>
{
    internal sealed record Adapter(int Id, string Description);

    public IEnumerator<Adapter> GetEnumerator()
    {
        using (var factory = new SharpDX.DXGI.Factory1())
        {
            return factory.Adapters
                .Select(adapter => new Adapter(adapter.Description.DeviceId, adapter.Description.Description))
                .ToList()
                .GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
