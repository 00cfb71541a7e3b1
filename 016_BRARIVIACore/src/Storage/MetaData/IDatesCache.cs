/*
 * Metadata storage of dates that also allows a single date to be added.
 */
namespace BRARIVIA.Core.Storage.MetaData;

using System;

public interface IDatesCache : IMetaDataStorage<DateTime>
{
    void Add(DateTime date);
}
