/*
 * Serializable value holding an integer X and Y coordinate pair.
 */
namespace OBVENO.View;

using System;

[Serializable]
public struct POINT
{
  public int X;
  public int Y;

  public POINT(int x, int y)
  {
    X = x;
    Y = y;
  }
}
