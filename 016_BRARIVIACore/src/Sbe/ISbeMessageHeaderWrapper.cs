/*
 * Writes and reads the header that precedes each SBE message. The Encode methods place a message's
 * header at an offset, and Decode reads a header from a buffer. The GetMessage methods produce a
 * message of type T, and HeaderSize gives the header's size.
 */
namespace BRARIVIA.Core.Sbe;

using System;

public interface ISbeMessageHeaderWrapper
{
    int HeaderSize { get; }

    ISbeMessageHeader Encode(ISbeMessage msg, DirectBuffer directBuffer, int offset);

    ISbeMessageHeader Encode(ISbeMessage msg, int offset);

    ISbeMessageHeader Decode(DirectBuffer directBuffer, int offset);

    T GetMessage<T>() where T : ISbeMessage, new();

    T GetEncodedMessage<T>(int headerSize, Func<int, T> create) where T : ISbeMessage, new();
}
