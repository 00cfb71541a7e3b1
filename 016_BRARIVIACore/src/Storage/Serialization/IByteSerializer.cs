/*
 * Factories for entity serializers. The byte-array serializers are chosen by T or by a runtime
 * type. The DirectBuffer serializers are additionally built with an SBE header wrapper.
 */
namespace BRARIVIA.Core.Storage.Serialization;

using System;
using Models;
using Sbe;

public interface IByteSerializerFactory
{
    IByteSerializer<T> CreateSerializer<T>() where T : IEntity;

    IByteSerializer<T> CreateSerializer<T>(Type type)
        where T : IEntity;
}

public interface IDirectBufferSerializerFactory
{
    IDirectBufferSerializer<T> CreateSerializer<T>(ISbeMessageHeaderWrapper headerWrapper)
        where T : IEntity;

    IDirectBufferSerializer<T> CreateSerializer<T>(ISbeMessageHeaderWrapper headerWrapper, Type type)
        where T : IEntity;
}
