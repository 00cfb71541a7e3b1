/*
 * Turns a connector's event-driven connect and disconnect into awaitable tasks that return true or
 * false within a time limit. Connect and disconnect share one helper that subscribes to the
 * connector's Error, Connected and Disconnected events, starts the action, and waits for whichever
 * comes first: an event completing a TaskCompletionSource, or the timeout. Failures are logged and
 * returned as false instead of thrown. The settings helpers read a group name from the settings
 * type's Category or Display attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core;
using Utils.Common.Logging;

// ReSharper disable once CheckNamespace

internal static class DataFeedConnectorExtensions
{
    /// <summary>
    /// Connect is tried only when the disconnect reported success, so a failed disconnect yields
    /// false without any connect attempt.
    /// </summary>
    public static async Task<bool> DisconnectAndConnectAsync(this IDataFeedConnector? d, TimeSpan? s)
    {
        if (await d.DisconnectAsync(s))
        {
            return await d.ConnectAsync(s);
        }

        return false;
    }

    /// <summary>
    /// Attributes are checked in the order reflection returns them, and the first Category or
    /// Display attribute decides; null means neither is present.
    /// </summary>
    public static string? GetGroupName(this IConnectorSettings d)
    {
        foreach (var attribute in d.GetType().GetCustomAttributes())
        {
            if (attribute is CategoryAttribute category)
            {
                return category.Category;
            }

            if (attribute is DisplayAttribute display)
            {
                return display.GetGroupName();
            }
        }

        return null;
    }

    public static bool IsGroupMatch(this IConnectorSettings d) =>
        d.GetGroupName() == "Rithmic";

    public static async Task DisconnectAndConnectAllAsync(this IEnumerable<IDataFeedConnector> d, TimeSpan? s)
    {
        foreach (var item in d)
        {
            await item.ConnectAsync(s);
        }
    }

    /// <summary>
    /// Here Connected maps to true and Disconnected to false, and a timeout triggers a disconnect
    /// so the connector is not left half-connected.
    /// </summary>
    public static Task<bool> ConnectAsync(this IDataFeedConnector? d, TimeSpan? s)
    {
        return ExecuteConnectionOrTimeout(
            d,
            x => x.Connect(),
            x => x.TrySetResult(true),
            x => x.TrySetResult(false),
            s,
            true
        );
    }

    /// <summary>
    /// The mapping is reversed: Disconnected means success and Connected means failure, and nothing
    /// extra is done on timeout.
    /// </summary>
    public static Task<bool> DisconnectAsync(this IDataFeedConnector? d, TimeSpan? s)
    {
        return ExecuteConnectionOrTimeout(
            d,
            x => x.Disconnect(),
            x => x.TrySetResult(false),
            x => x.TrySetResult(true),
            s,
            false
        );
    }

    public static async Task DisconnectAllAsync(this IEnumerable<IDataFeedConnector> d, TimeSpan? s)
    {
        foreach (var item in d)
        {
            await item.DisconnectAsync(s);
        }
    }

    private static async Task<bool> ExecuteConnectionOrTimeout(
        IDataFeedConnector? d,
        Action<IDataFeedConnector> successCallback,
        Action<TaskCompletionSource<bool>>? successTaskCallback,
        Action<TaskCompletionSource<bool>>? errorTaskCallback,
        TimeSpan? s,
        bool disconnectAfterTimeout)
    {
        if (d is null)
        {
            return false;
        }

        // A null timeout defaults to one minute.
        s ??= TimeSpan.FromMinutes(1);
        var tcs = new TaskCompletionSource<bool>();

        try
        {
            // Handlers are attached before the action starts so an event raised during Connect or
            // Disconnect itself is not missed; the finally block detaches them on every path.
            d.Error += ConnectorOnError;
            d.Connected += ConnectorOnConnected;
            d.Disconnected += ConnectorOnDisconnected;

            successCallback(d);

            var t = tcs.Task;
            // The delay is not cancelled; whichever finishes first decides. With a 30 second limit
            // and Connected arriving after 5 seconds, t wins and its result is returned.
            if (await Task.WhenAny(t, Task.Delay(s.Value)) == t)
            {
                // A faulted task rethrows its AggregateException, which the catch below logs and
                // turns into false.
                return t.IsFaulted
                    ? throw t.Exception!
                    : await t;
            }

            if (disconnectAfterTimeout)
            {
                await d.DisconnectAsync(s);
            }

            // This timeout, like any exception from the action or the awaited task, ends in the
            // catch, so callers always get false rather than an exception.
            throw new TimeoutException();
        }
        catch (Exception exception)
        {
            LoggerHelper.LogError(d, "Can't connect", exception);
            return false;
        }
        finally
        {
            d.Error -= ConnectorOnError;
            d.Connected -= ConnectorOnConnected;
            d.Disconnected -= ConnectorOnDisconnected;
        }

        void ConnectorOnError(Exception exception)
        {
            // An Error raised after the task is already completed is ignored, for example when Error
            // follows Connected.
            tcs.TrySetException(exception);
        }

        void ConnectorOnConnected()
        {
            if (successTaskCallback is not null)
            {
                successTaskCallback(tcs);
            }
            else
            {
                tcs.SetResult(true);
            }
        }

        void ConnectorOnDisconnected()
        {
            if (errorTaskCallback is not null)
            {
                errorTaskCallback(tcs);
            }
            else
            {
                tcs.TrySetResult(true);
            }
        }
    }
}
