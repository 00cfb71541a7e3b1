/*
 * Forwards trace output to WebRequestLogger.LogRequestDebug, passing on each WriteLine and
 * ignoring Write. RegisterTraceListener loads a non-public type by name from the assembly holding
 * Socket and reads one of its static bool fields. While that field is false, it creates a
 * WebRequest and blocks until a helper thread, polling every 100 ms, sees it turn true. It then
 * sets another static field to true, raises the type's TraceSource to Verbose, turns on AutoFlush
 * and adds this listener.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using BRARIVIA.Bybit;

sealed class TraceForwarder : TraceListener {
  private WebRequestLogger logger;

  public TraceForwarder(WebRequestLogger logger) : base (EmbeddedResourceReader.GetString(535925569))
  {
    this.logger = logger;
  }

  public void RegisterTraceListener()
  {
    FlagWaiter waiter = new FlagWaiter();
    Type loggingType = typeof (Socket).Assembly.GetType(
             EmbeddedResourceReader.GetString(535925614)
             );
    BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Static;
    waiter.flagField = loggingType.GetField(
      EmbeddedResourceReader.GetString(535925623),
      bindingFlags
      );
    // The WebRequest is created before waiting, and Join blocks the caller without a timeout until
    // the field is true.
    if (!(bool)waiter.flagField.GetValue(null))
    {
      WebRequest.Create(EmbeddedResourceReader.GetString(535925530));
      Thread waitThread = new Thread(waiter.WaitUntilFlagSet);

      waitThread.Start();
      waitThread.Join();
    }

    {
      loggingType
        .GetField(EmbeddedResourceReader.GetString(535925541), bindingFlags).SetValue(null, true);
      TraceSource traceSource = (TraceSource)loggingType
                                      .GetProperty(
                                        EmbeddedResourceReader.GetString(535924940),
                                        bindingFlags
                                      )
                                      .GetValue(null, null);
      traceSource.Switch.Level = SourceLevels.Verbose;
      Trace.AutoFlush = true;
      traceSource.Listeners.Add(this);

      logger.LogRequestDebug(EmbeddedResourceReader.GetString(535924930));
    }
  }

  /// <summary>
  /// Left empty, so only whole lines reach the logger.
  /// </summary>
  public override void Write(string message)
  {
  }

  public override void WriteLine(string message)
  {
    logger.LogRequestDebug(message);
  }

  #region Nested type: FlagWaiter

  /// <summary>
  /// Holds the field to watch; the polling thread reads it every 100 ms until it is true.
  /// </summary>
  private sealed class FlagWaiter {
    public FieldInfo flagField;

    internal void WaitUntilFlagSet()
    {
      while (!(bool)flagField.GetValue(null))
        Thread.Sleep(100);
    }
  }

  #endregion
}
