// The types EmbeddedResourceReader names and no file of the part holds: their called form only. They decode nothing.

using System;

[Flags]
internal enum LoaderOptions
{
  None = 0,
}

internal static class Clock
{
  internal static long br() => DateTime.UtcNow.Ticks;
}

internal interface ITypedEnumerator<T>
{
  bool MoveNext();

  T CurrentValue();

  void Release();
}

internal interface IGenericEnumerable<T>
{
  ITypedEnumerator<T> GetEnumerator();
}

internal static class k
{
  internal sealed class ValueSequence : IGenericEnumerable<int>, ITypedEnumerator<int>
  {
    internal int db;

    public ValueSequence(int count)
    {
    }

    public ITypedEnumerator<int> GetEnumerator() => this;

    public bool MoveNext() => false;

    public int CurrentValue() => db;

    public void Release()
    {
    }
  }
}
