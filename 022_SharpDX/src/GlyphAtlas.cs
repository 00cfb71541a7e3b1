/*
 * Pairs a Direct3D 11 texture with a per-character map of rectangles, both of which callers set
 * and read.
 */
using System.Collections.Generic;
using SharpDX.Direct3D11;
using System.Drawing;

internal sealed class GlyphAtlas
{
    Texture2D _texture;
    public Dictionary<char, Rectangle> GlyphRects = new Dictionary<char, Rectangle>();

    public GlyphAtlas()
    {
    }

    public Texture2D AtlasTexture() => _texture;

    public void SetAtlasTexture(Texture2D value)
    {
        _texture = value;
    }
}
