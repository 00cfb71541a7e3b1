/*
 * Extension methods on ISystemStatisticsTrace turn operating-system details and several kinds of
 * records into typed statistic entries: workspace, render, indicator, interview, rating,
 * suggestion and user-action. Each public method checks its arguments. Every record then goes
 * through the private Write helper, which stamps it with instance, session, user and account
 * details from the static SessionStore and passes it to the trace with its SystemStatisticTypes
 * tag. The user-action methods are layered: the instrument, connector and platform variants build
 * a UserActionData through the generic TraceUserAction, which hands the filled object to the data
 * overload. SessionStore must be set before any trace call, or Write throws
 * InvalidOperationException.
 */
using BRARIVIA.Core.Extensions;
using BRARIVIA.SystemStatistics.Models;
using System;
using System.Runtime.Intrinsics.X86;
using Utils.Common.SystemInformation;
using Utils.Common.SystemStatistics;

namespace BRARIVIA.SystemStatistics.Extensions;

public static class SystemStatisticsExtensions
{
    /// <summary>
    /// One store is shared by every caller in the process, and Write reads it for each record, so
    /// replacing it changes only the session details stamped onto later records.
    /// </summary>
    public static ISystemStatisticSessionStore? SessionStore { get; set; }

    public static void TraceSystemInfo(this ISystemStatisticsTrace trace)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        // OS details come from the static ComputerInformation source and are copied field by field
        // into an OSInformationData record; the OSArchitecture value maps to the plural
        // OSArchitectures property.
        var os = ComputerInformation.OSInformation;

        var osData = new OSInformationData
        {
            BuildNumber = os.BuildNumber,
            ServicePack = os.ServicePack,
            IsVirtual = os.IsVirtual,
            VirtualMachineType = os.VirtualMachineType,
            VersionMajor = os.VersionMajor,
            VersionMinor = os.VersionMinor,
            OSArchitectures = os.OSArchitecture,
            Caption = os.Caption
        };
        Write(trace, SystemStatisticTypes.OSInformation, osData);
    }

    public static void TraceWorkspaceStatistics(this ISystemStatisticsTrace trace, WorkspaceData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.WorkspaceStatistics, data);
    }

    public static void TraceInstrumentAction(
        this ISystemStatisticsTrace trace,
        UserActionSources source,
        UserActionTypes actionType,
        string action,
        string contract,
        string contractType,
        string exchange,
        string instrument,
        string? instrumentGroup,
        bool contractIsContinuous,
        string connectorType,
        bool? isDemoConnector,
        Action<UserActionData>? act = null)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        if (contract is null)
        {
            throw new ArgumentNullException(nameof(contract));
        }

        if (exchange is null)
        {
            throw new ArgumentNullException(nameof(exchange));
        }

        // The lambda runs inside the generic TraceUserAction after Source, ActionType and Action
        // are set, so the instrument fields are filled before the caller's act callback runs, and
        // that callback can overwrite any of them. contractType, instrument and connectorType are
        // not null-checked and pass through as given.
        trace.TraceUserAction(source, actionType, action, (d) =>
        {
            d.Contract = contract;
            d.Exchange = exchange;
            d.ContractType = contractType;
            d.Instrument = instrument;
            d.InstrumentGroup = instrumentGroup;
            d.ContractIsContinuous = contractIsContinuous;
            d.ConnectorType = connectorType;
            d.IsDemoConnector = isDemoConnector;
            act?.Invoke(d);
        });
    }

    /// <summary>
    /// Записать действие с коннектором
    /// </summary>
    public static void TraceConnectorAction(
        this ISystemStatisticsTrace trace,
        UserActionTypes actionType,
        string action,
        string connectorType,
        bool isDemo,
        string? description = null)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        if (connectorType is null)
        {
            throw new ArgumentNullException(nameof(connectorType));
        }

        // Source is fixed to Connectors, and no extra callback is accepted, so only the connector
        // type, demo flag and description are added to the record.
        trace.TraceUserAction(UserActionSources.Connectors, actionType, action, (d) =>
        {
            d.ConnectorType = connectorType;
            d.IsDemoConnector = isDemo;
            d.Description = description;
        });
    }

    /// <summary>
    /// The argument checks happen in the TraceUserAction this forwards to, with Source fixed to
    /// Platform.
    /// </summary>
    public static void TracePlatformAction(
        this ISystemStatisticsTrace trace,
        UserActionTypes actionType,
        string action,
        Action<UserActionData>? act = null) => trace.TraceUserAction(UserActionSources.Platform, actionType, action, act);

    public static void TraceUserAction(
        this ISystemStatisticsTrace trace,
        UserActionSources source,
        UserActionTypes actionType,
        string action,
        Action<UserActionData>? act = null)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (action is null)
        {
            throw new ArgumentNullException(nameof(action));
        }

        // The three required fields are set first and the optional callback runs next, so the
        // callback sees them set and may change them before the record is written.
        var data = new UserActionData { Source = source, ActionType = actionType, Action = action };
        act?.Invoke(data);
        trace.TraceUserAction(data);
    }

    public static void TraceUserAction(this ISystemStatisticsTrace trace, UserActionData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.UserAction, data);
    }

    public static void TraceRender(this ISystemStatisticsTrace trace, RenderData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.Render, data);
    }

    public static void TraceIndicator(this ISystemStatisticsTrace trace, IndicatorData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.Indicator, data);
    }

    public static void TraceInterview(this ISystemStatisticsTrace trace, InterviewData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.Interview, data);
    }

    public static void TraceRating(this ISystemStatisticsTrace trace, PlatformRateData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.Rating, data);
    }

    public static void TraceSuggestNewFunction(this ISystemStatisticsTrace trace, SuggestNewFunctionData data)
    {
        if (trace is null)
        {
            throw new ArgumentNullException(nameof(trace));
        }

        if (data is null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        Write(trace, SystemStatisticTypes.SuggestNewFunction, data);
    }

    private static void Write(
        ISystemStatisticsTrace r,
        SystemStatisticTypes systemStatisticType,
        ClientDataBase data)
    {
        if (r is null)
        {
            throw new ArgumentNullException(nameof(r));
        }

        // This check comes after the trace check, so a null trace reports ArgumentNullException
        // even when SessionStore is also missing; the exception message is only the property name.
        if (SessionStore is null)
        {
            throw new InvalidOperationException(nameof(SessionStore));
        }

        // These assignments replace any session fields the caller already put on the record, so
        // callers cannot choose these values.
        data.InstanceId = SessionStore.GetInstanceId();
        data.SessionToken = SessionStore.GetSessionToken();
        data.UserToken = SessionStore.GetUserToken();
        // A null expiry answer from the store is recorded as false, the default for bool.
        data.IsExpired = SessionStore.GetAccountIsExpired() ?? default;
        data.AccountType = SessionStore.GetAccountType();

        r.Write(systemStatisticType, data);
    }
}
