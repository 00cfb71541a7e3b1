/*
 * Known server descriptions, fetched one at a time by ServerTypes, with an event when one changes.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;

public interface IServerDescriptionProvider
{
    IEnumerable<ServerDescription> ServerDescriptions { get; }

    event Action<ServerDescription> ServerDescriptionChanged;

    ServerDescription GetServerDescription(ServerTypes type);
}
