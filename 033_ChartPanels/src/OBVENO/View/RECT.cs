/*
 * Serializable rectangle given by integer left, top, right and bottom edges, all set together by
 * the constructor.
 */
namespace OBVENO.View;

using System;

[Serializable]
public struct RECT
{
  public int Left;
  public int Top;
  public int Right;
  public int Bottom;

  public RECT(int left, int top, int right, int bottom)
  {
    Left = left;
    Top = top;
    Right = right;
    Bottom = bottom;
  }
}
