using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common;

namespace BRARIVIA.Bittrex.Rest.Base;

/// <summary> 
/// Base class for specific commands in the REST API. 
/// </summary>
internal abstract class CommandBase
{
    private readonly Type responseType;
    private readonly bool useApiKey;
    private readonly string commandName;
    private readonly ApiVersionKind apiVersion;
    private readonly ApiSection section;

    protected CommandBase(Type responseType, bool useApiKey, string commandName, ApiVersionKind apiVersion,
            ApiSection section)
    {
        // Both type and name are required up front so ToString and request building never see null
        // here.
        if (responseType == null)
        {
            throw new ArgumentNullException("responseType");
        }

        if (commandName == null)
        {
            throw new ArgumentNullException("commandName");
        }

        this.responseType = responseType;
        this.useApiKey = useApiKey;
        this.commandName = commandName;
        this.apiVersion = apiVersion;
        this.section = section;
    }

    /// <summary>
    /// Type of the response.
    /// </summary>
    public Type ResponseType => responseType;

    /// <summary>
    /// Whether an API key should be used when sending this command.
    /// </summary>
    public bool UseApiKey => useApiKey;

    /// <summary>
    /// Command name.
    /// </summary>
    public string CommandName => commandName;

    /// <summary>
    /// Version of the used API.
    /// </summary>
    public ApiVersionKind ApiVersion => apiVersion;

    /// <summary>
    /// The target section of the API if applicable.
    /// </summary>
    public ApiSection Section => section;

    /// <summary>
    /// Custom and object value for any kind of user related data model collections. 
    /// </summary>
    public object UserData { get; set; }

    /// <summary>
    /// Additional parameter that will be appended to all requests coming from this command.
    /// </summary>
    /// <param name="additionalParameters">Additional parameters dictionary.</param>
    protected internal virtual void AddAdditionalParameters(Dictionary<string, string> additionalParameters)
    {
    }
}

/// <summary>
/// Base class for specific commands in the REST API where <typeparamref name="TResponseType"/> is the type of the data that represents the response. 
/// </summary>
/// <typeparam name="TResponseType">Response data type.</typeparam>
internal abstract class CommandBase<TResponseType> : CommandBase
{
    protected CommandBase(string commandName, ApiVersionKind apiVersion, ApiSection section)
        : this(false, commandName, apiVersion, section)
    {
    }

    protected CommandBase(bool useApiKey, string commandName, ApiVersionKind apiVersion, ApiSection section)
        : base(typeof(TResponseType), useApiKey, commandName, apiVersion, section)
    {
    }

    /// <summary>
    /// Builds the parameter dictionary only to print it, so a command with invalid parameters
    /// throws from ToString as well.
    /// </summary>
    public override string ToString()
    {
        // A fresh dictionary each call; AddAdditionalParameters is never run against shared state
        // here.
        Dictionary<string, string> additionalParameters = new Dictionary<string, string>();
        AddAdditionalParameters(additionalParameters);
        return $"Requesting: {ResponseType.Name}, CommandName: {CommandName}, ApiVersion: {ApiVersion}, " +
               $"Section: {Section}" + "\r\n" + additionalParameters.Select((p) =>
               {
                   // Each parameter becomes one "key: value" line, joined with CRLF under the
                   // header line.
                   return p.Key + ": " + p.Value;
               }).Join("\r\n");
    }
}
