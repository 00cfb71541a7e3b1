/*
 * Reassembles FIX messages from a byte stream that arrives in chunks of any size, and parses each
 * complete message into a QuickFix message. Each chunk is appended to an internal buffer.
 * GetNextMessage then looks for a begin-string marker, reads the body length and finds the
 * checksum field after the body, and cuts out that span for GeneratePasedMessge to parse. An
 * incomplete message stays in the buffer until later chunks complete it.
 */
namespace BRARIVIA.Fix;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using global::Utils.Common;
using global::Utils.Common.Collections;
using QuickFix.Fields;
using QuickFix.FIX44;

public partial class FixParser
{
    #region Protect
    private readonly byte[] beginStringDelimiter;
    private readonly byte[] bodyLengthDelimiter;
    private readonly byte[] checkSumHeaderDeliemter;
    private readonly byte[] checkSumValueDeliemter;
    /// <summary>
    /// Holds the received bytes that are not yet consumed. Parse grows it to exactly
    /// bufferUsedLength, and DeleteOld shrinks it and bufferUsedLength by the same amount, so
    /// Length always equals bufferUsedLength.
    /// </summary>
    private byte[] buffer = new byte[0];
    private int bufferUsedLength;
    private readonly QuickFix.DataDictionary.DataDictionary userDataDictionary;
    private readonly QuickFix.DataDictionary.DataDictionary sessionDataDictionary;
    private readonly QuickFix.IMessageFactory messageFactory = new QuickFix.FIX44.MessageFactory();
    #endregion

    #region Static

    /// <summary>
    /// Holds one pair of dictionaries per connection type, built on first request and reused after
    /// that.
    /// </summary>
    private static readonly Dictionary<FixConnecionType, Tuple<QuickFix.DataDictionary.DataDictionary, QuickFix.DataDictionary.DataDictionary>> cachedDataDictinaries = new();

    /// <summary>
    /// Obveno, Quik and Server share the FIX44 resource, and the default case throws
    /// ArgumentOutOfRangeException. Both dictionaries are loaded from the same bytes, each through
    /// its own stream.
    /// </summary>
    private static Tuple<QuickFix.DataDictionary.DataDictionary, QuickFix.DataDictionary.DataDictionary> GetDataDictinaries(FixConnecionType coonectionType)
        => cachedDataDictinaries.GetOrAdd(coonectionType, fcType =>
        {
            byte[] resource;
            switch (fcType)
            {
                case FixConnecionType.Obveno:
                case FixConnecionType.Quik:
                case FixConnecionType.Server:
                    resource = Encoding.UTF8.GetBytes(Properties.Resources.FIX44);
                    break;
                case FixConnecionType.Cts:
                    resource = Encoding.UTF8.GetBytes(Properties.Resources.FIX_CTS);
                    break;
                case FixConnecionType.TradingTechnologies:
                    resource = Encoding.UTF8.GetBytes(Properties.Resources.FIX_TT);
                    break;
                case FixConnecionType.Exante:
                    resource = Encoding.UTF8.GetBytes(Properties.Resources.FIX_Exante);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fcType), fcType, null);
            }
            using var ms1 = new MemoryStream(resource);
            var dd1 = new QuickFix.DataDictionary.DataDictionary(ms1);
            using var ms2 = new MemoryStream(resource);
            var dd2 = new QuickFix.DataDictionary.DataDictionary(ms2);
            return new Tuple<QuickFix.DataDictionary.DataDictionary, QuickFix.DataDictionary.DataDictionary>(dd1, dd2);
        });
    #endregion

    #region Public & Internal

    /// <summary>
    /// The result is lazy: data is copied into the buffer only when enumeration starts. The caller
    /// must enumerate it before reusing data, or those bytes are never buffered.
    /// </summary>
    public IEnumerable<QuickFix.Message> Process(byte[] data, int length)
    {
        return Parse(data, length);
    }
    #endregion

    /// <summary>
    /// Position reports are created directly as PositionReport instead of through the factory.
    /// FromString runs with validation on, so text that fails validation throws here.
    /// </summary>
    private QuickFix.Message GeneratePasedMessge(string text)
    {
        var msgTypeField = QuickFix.Message.IdentifyType(text);
        var beginString = QuickFix.Message.ExtractBeginString(text);
        QuickFix.Message message;

        if (msgTypeField.Obj == MsgType.POSITIONREPORT)
            message = new PositionReport();
        else
            message = messageFactory.Create(beginString, msgTypeField.Obj);

        message.FromString(text, true, userDataDictionary, sessionDataDictionary, messageFactory);

        return message;
    }

    private string GetNextMessage()
    {
        if (buffer.Length < 2)
            return null;

        var sIdx = IndexOf(beginStringDelimiter, 0);
        if (sIdx == -1)
            return null;

        // Any bytes in front of the marker are dropped, which moves the message start to offset 0.
        // Every later offset is then a position within the message.
        DeleteOld(sIdx);
        sIdx = 0;

        var length = 0;

        try
        {
            if (GetBodyLength(out var bodyLengthvalue, out var delimeter) == false)
                return null;

            // delimeter is the offset just past the body length value. For example, a value whose
            // terminator sits at 9 gives delimeter 10, and a body length of 50 puts the checksum
            // field at 60.
            length = delimeter + bodyLengthvalue;

            if (buffer.Length < length)
                return null;

            // The search starts one byte before that offset. After a match, the position moves 4
            // bytes on to look for the value terminator, and the +1 below includes that terminator
            // in the message.
            length = IndexOf(checkSumHeaderDeliemter, length - 1);

            if (length == -1)
                return null;

            length += 4;

            length = IndexOf(checkSumValueDeliemter, length);
            if (length == -1)
                return null;

            length += 1;

            var result = Encoding.UTF8.GetString(buffer, 0, length);
            DeleteOld(length);

            return result;
        }
        catch (FormatException)
        {
            // A FormatException here comes from GetBodyLength before length is assigned, so length
            // is 0 and the whole buffer is dropped. Without this, every later call would hit the
            // same bad bytes.
            if (length > 0 && (length <= buffer.Length))
                DeleteOld(length);
            else
                DeleteOld(buffer.Length);
            throw;
        }
    }

    /// <summary>
    /// Returns false while the value or its terminator has not arrived yet. Throws FormatException
    /// when the value is not an integer, is negative, or would overflow int when added to the
    /// offset after it.
    /// </summary>
    private bool GetBodyLength(out int bodyLengthvalue, out int delimeter)
    {
        bodyLengthvalue = 0;
        delimeter = 0;
        if (buffer.Length < 1)
            return false;

        var re = IndexOf(bodyLengthDelimiter, 0);

        if (re == -1)
            return false;

        re += 3;

        var idx1 = IndexOf(checkSumValueDeliemter, re);
        if (idx1 == -1)
            return false;

        var rBuffer = Encoding.UTF8.GetString(buffer, re, idx1 - re);
        if (!int.TryParse(rBuffer, out bodyLengthvalue) || bodyLengthvalue < 0 || bodyLengthvalue > int.MaxValue - (idx1 + 1))
            throw new FormatException();
        delimeter = idx1 + 1;
        return true;
    }

    /// <summary>
    /// Plain byte-by-byte scan that returns the first full match at or after starIndex, or -1 if
    /// there is none.
    /// </summary>
    private int IndexOf(byte[] delimiter, int starIndex)
    {
        if (delimiter.Length > buffer.Length)
            return -1;

        for (var i = starIndex; i <= buffer.Length - delimiter.Length; i++)
        {
            var result = delimiter.Where((t, j) => buffer[i + j] != t);

            if (!result.Any())
                return i;
        }

        return -1;
    }

    private void DeleteOld(int pos)
    {
        if (pos == 0)
            return;

        var newBuffer = new byte[buffer.Length - pos];
        Buffer.BlockCopy(buffer, pos, newBuffer, 0, buffer.Length - pos);
        bufferUsedLength -= pos;
        buffer = newBuffer;
    }

    #region Message enumerator

    /// <summary>
    /// Appends the chunk, then yields messages until GetNextMessage returns null. An exception from
    /// extraction or parsing ends the enumeration.
    /// </summary>
    private IEnumerable<QuickFix.Message> Parse(byte[] data, int length)
    {
        if (length == 0)
            yield break;

        if (buffer.Length < bufferUsedLength + length)
            Array.Resize(ref buffer, bufferUsedLength + length);

        Buffer.BlockCopy(data, 0, buffer, bufferUsedLength, length);
        bufferUsedLength += length;

        string nextMsg;

        while ((nextMsg = GetNextMessage()) != null)
            yield return GeneratePasedMessge(nextMsg);
    }
    #endregion
}
