/*
 * Decodes numbered strings from a manifest resource of the executing assembly and caches them by
 * id. GetString answers from the concurrent Cache and falls through to ReadString. ReadString
 * opens the resource on first use under a lock, reads a key header, and derives a seed from
 * seedAccumulator, Clock.br() and a k.ValueSequence enumeration, which it keeps in streamKey. Each
 * lookup then seeks to a position derived from the id and that seed, reads a key, a
 * length-and-flags word and a payload, and unmasks the payload with a generator stream. It may
 * also XOR the payload with the public key token and decompress it before building the text.
 * Results are interned and cached unless flagged otherwise, and once the cache reaches a fixed
 * count the reader and key material are released.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class EmbeddedResourceReader {
  /// <summary>
  /// When the header's key length is nonzero, this single key decodes every entry; otherwise each
  /// entry supplies its own key.
  /// </summary>
  private static byte[] sharedKey;
  /// <summary>
  /// The static constructor adds to this. It is consumed and set back to zero when the reader is
  /// opened.
  /// </summary>
  private static int seedAccumulator;
  /// <summary>
  /// Read only when the header key length is zero; the value -1 means each entry stores its own key
  /// size.
  /// </summary>
  private static short keyLengthOverride;
  /// <summary>
  /// Compared with fixed values later: one value makes ReadString return a short fixed string, and
  /// its snapshot as marker gates the ASCII path and the numeric-format replacement.
  /// </summary>
  private static int state;
  private static ResourceStreamReader reader;
  private static LoaderOptions options;
  /// <summary>
  /// Keyed by id; also serves as the lock object for opening, reading and closing the shared
  /// reader.
  /// </summary>
  private static ConcurrentDictionary<int, string> Cache;
  /// <summary>
  /// Null when the assembly has no token; together with state it decides whether the token XOR pass
  /// runs.
  /// </summary>
  private static byte[] publicKeyToken;
  /// <summary>
  /// The seed computed once per reader opening; later calls reuse it, and it also unmasks per-entry
  /// keys.
  /// </summary>
  private static int streamKey;

  [MethodImpl(MethodImplOptions.NoInlining)]
  static EmbeddedResourceReader() {
    int seed = 1128109315;
    int seedOffset = seed + 567932862;
    Cache = new ConcurrentDictionary<int, string>();
    seedAccumulator += ~-(-~~-~-(-~~(343252276 - seed - seedOffset)));
    // This bit is tested against a mask after the seed is built; a zero result overwrites state.
    options |= (LoaderOptions)16;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string GetString(int id) {
    string value;
    if (Cache.TryGetValue(id, out value)) return value;
    return ReadString(id, true);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string ReadString(int id, bool cacheResult) {
    int baseKey = 134638362;
    int mixKey = baseKey + 1431210437;
    string result = null;
    bool checkCache = false;

    byte[] key;
    int length;
    int flags;
    byte[] data;
    byte[] token;
    int expected;
    int actual;
    int marker;

    while (true) {
      if (checkCache && Cache.TryGetValue(id, out result))
        return result;

      // The reader is shared and each lookup sets Position before reading, so seeking and reading
      // must not interleave between threads.
      lock (Cache) {
        int streamSeed;
        // Runs on the first call and again after the reader was closed by the cache-size teardown.
        if (reader == null) {
          Assembly executing = Assembly.GetExecutingAssembly();
          state = state | -1429600067 - baseKey + mixKey;

          // The resource name is assembled two characters at a time, from the low and high 16 bits
          // of computed ints.
          StringBuilder name = new StringBuilder();
          int part = (1968209912 ^ baseKey) - mixKey;
          name.Append((char)part).Append((char)(part >> 16));
          part = baseKey + -1163542511 + mixKey;
          name.Append((char)(part >> 16)).Append((char)part);
          part = (1969192947 ^ baseKey) - mixKey;
          name.Append((char)(part >> 16)).Append((char)part);
          part = 1968728517 + baseKey ^ mixKey;
          name.Append((char)part).Append((char)(part >> 16));
          part = (1969127410 ^ baseKey) - mixKey;
          name.Append((char)part).Append((char)(part >> 16));
          part = -1163476983 + baseKey + mixKey;
          name.Append((char)(part >> 16)).Append((char)part);

          Stream stream = executing.GetManifestResourceStream(name.ToString());
          // Without the resource the id is given back as text.
          if (stream == null) return id.ToString();
          reader = new ResourceStreamReader(stream);

          // A masked Int16 header: when nonzero, that many shared key bytes follow immediately.
          short keyLength = (short)(reader.ReadInt16() ^ (short)(-~~-~-(-~~-~((1431482894 ^ baseKey) - mixKey))));
          if (keyLength != 0)
            sharedKey = reader.ReadBytes(keyLength);
          else
            keyLengthOverride = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~-~(-1700506803 + baseKey + mixKey))));

          AssemblyName assemblyName = GetAssemblyName(executing);
          publicKeyToken = GetPublicKeyToken(assemblyName);

          // The seed folds the accumulator, the low 32 bits of Clock.br() and a constant.
          streamSeed = seedAccumulator;
          seedAccumulator = 0;
          long ticks = Clock.br();
          streamSeed ^= (int)(uint)ticks;
          streamSeed ^= -1728030582 - baseKey - mixKey;

          int mixed = streamSeed;
          int step = (baseKey ^ -1431478132) + mixKey;
          // Each enumerated value is mixed into mixed, and step shifts with it; Release runs in
          // finally even if MoveNext throws.
          ITypedEnumerator<int> values =
            ((IGenericEnumerable<int>)new k.ValueSequence(1700487159 - baseKey - mixKey) { db = streamSeed }).GetEnumerator();
          try {
            while (values.MoveNext()) {
              int value = values.CurrentValue();
              mixed ^= value - step;
              step -= 3 + mixed >> 8;
            }
          } finally {
            if (values != null)
              values.Release();
          }

          // The offset is derived from mixed and added to the adjusted seed, and the result
          // becomes streamKey so later calls skip this whole block.
          int product = (1431205208 + baseKey ^ mixKey) * mixed % (1728228838 - baseKey - mixKey);
          int offset = product - (baseKey ^ 222287704 ^ mixKey) ^ 637939826 + baseKey - mixKey;
          streamSeed ^= (1701087495 - baseKey ^ mixKey) + ~-(-~~-~-~(-1700487470 + baseKey + mixKey));
          streamSeed ^= -~~-(-~-~~(342408661 - baseKey - mixKey));
          streamSeed = offset + streamSeed;
          state = state & -1432051847 + baseKey + mixKey ^ (1431528569 ^ baseKey) - mixKey;
          streamKey = streamSeed;
          if (((int)options & -~-~~-(-~~(-1431210424 - baseKey ^ mixKey))) == 0)
            state = (-1431446079 ^ baseKey) + mixKey;
        } else
          streamSeed = streamKey;

        // In this state no entry is read; a fixed three-character string is returned instead.
        if (state == baseKey + 1431254399 - mixKey) {
          char[] chars = new char[3];
          chars[0] = (char)(1431478173 ^ baseKey ^ mixKey);
          chars[1] = '0';
          chars[2] = (char)(1700487249 - baseKey - mixKey);
          return new string(chars);
        }

        // The position depends on both id and seed, so an id only locates its entry under the
        // matching seed.
        int position = id ^ (baseKey + -618550703 ^ mixKey) ^ streamSeed;
        position ^= -630123420 - baseKey + mixKey;
        reader.GetStream().Position = position;

        if (sharedKey != null)
          key = sharedKey;
        else {
          short keySize;
          // Per-entry size: it is read from the stream and unmasked with the entry's position.
          if (keyLengthOverride == -1)
            keySize = (short)(reader.ReadInt16() ^ (baseKey ^ -1431476746 ^ mixKey) ^ position);
          else
            keySize = keyLengthOverride;

          if (keySize == 0)
            key = null;
          else {
            key = reader.ReadBytes(keySize);
            // Each key byte is XORed with byte (index mod 4) of streamKey; for index 5, 3&5 = 1
            // gives a shift of 8, the second-lowest byte.
            for (int index = 0; index != key.Length; index++)
              key[index] ^= (byte)(streamKey >> ((3 & index) << 3));
          }
        }

        // The unmasked word keeps flags in its full value and the length after the mask applied
        // below.
        length = reader.ReadInt32() ^ position ^ -~-~~-(-~~(317626227 - baseKey + mixKey)) ^ streamSeed;
        // Redirect entry: four bytes give another id, taken with byte 1 highest, then 3, 0 and 2
        // lowest, XORed with a negated seed-derived value.
        if (length == (baseKey ^ -1431478213 ^ mixKey)) {
          byte[] target = reader.ReadBytes(4);
          id = 1114920196 - baseKey + mixKey ^ streamSeed;
          id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
          checkCache = true;
          continue;
        }

        // These snapshots of state feed the token-pass condition and the marker checks after the
        // lock is released.
        expected = baseKey + 1430655295 ^ mixKey;
        actual = state;
        marker = actual - 12;
        flags = length;
        length &= (baseKey ^ -1163042758) + mixKey;
        // ReadBytes returns fewer bytes at end of stream, so data.Length can be smaller than
        // length.
        data = reader.ReadBytes(length);
        token = publicKeyToken;
        break;
      }
    }

    bool isAscii = (flags & 1968081349 + baseKey - mixKey) != 0;
    bool isCompressed = (flags & (-357736389 ^ baseKey) + mixKey) != 0;
    bool skipCache = (flags & baseKey + -716273211 - mixKey) != 0;

    // key[0], key[1] and key[2] are read, so the key must hold at least three bytes.
    byte salt = key[1];
    int size = data.Length;
    // Precedence gives (size + 11) ^ (7 + salt): size 4 with salt 2 yields 15 ^ 9 = 6.
    byte previous = (byte)(size + 11 ^ 7 + salt);
    uint generator = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
    ushort pad = 0;
    for (int index = 0; index < size; index++) {
      // The generator advances on even indices; the low byte of its upper 16 bits masks the even
      // byte and the high byte masks the next odd one.
      if ((1 & index) == 0) {
        generator = generator * (uint)((baseKey ^ -1431821308) + mixKey) + (uint)(1433140994 + baseKey ^ mixKey);
        pad = (ushort)(generator >> 16);
      }

      byte padByte = (byte)pad;
      pad >>= 8;
      byte current = data[index];
      // Each byte is XORed with salt, previous + 3 and the pad byte; previous then takes the
      // encoded byte, so each output depends on the preceding input.
      data[index] = (byte)(current ^ salt ^ previous + 3 ^ padByte);
      previous = current;
    }

    // When expected equals actual, the pass runs exactly when a token exists.
    if ((token != null) != (expected != actual)) {
      for (int index = 0; index < length; index++) {
        byte tokenByte = token[index & 7];
        // The token byte at index & 7 is rotated left by 3 bits, so 0x81 becomes 0x0C.
        tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
        data[index] = (byte)(data[index] ^ tokenByte);
      }
    }

    int textLength;
    byte[] text;
    if (!isCompressed) {
      textLength = length;
      text = data;
    } else {
      // The first four bytes give the uncompressed size, with byte 1 highest, then 0, 3 and 2
      // lowest; compressed data starts at index 4.
      textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
      text = new byte[textLength];
      Decompress(data, 4, text);
    }

    // The ASCII path widens each byte to a char; otherwise the whole buffer is read as UTF-16
    // little-endian.
    if (isAscii && marker == expected - 12) {
      char[] chars = new char[textLength];
      for (int index = 0; index < textLength; index++)
        chars[index] = (char)text[index];
      result = new string(chars);
    } else
      result = Encoding.Unicode.GetString(text, 0, text.Length);

    marker += (1431477828 ^ baseKey) - mixKey + (3 & marker) << 5;
    // The same adjustment is applied to both sides, so they differ only when marker differs from
    // expected - 12; the text is then replaced by a formatted number.
    if (marker != expected - 12 + (-1431210310 - baseKey + mixKey + (expected - 12 & 3) << 5)) {
      int number = length + id ^ (baseKey ^ 1432704077) - mixKey ^ marker & -1431209144 - baseKey + mixKey;
      StringBuilder format = new StringBuilder();
      int formatChar = (1431477805 ^ baseKey) - mixKey;
      format.Append((char)(byte)formatChar);
      result = number.ToString(format.ToString());
    }

    // A set skip flag, or cacheResult false, keeps the string out of the cache.
    if (!skipCache & cacheResult) {
      result = string.Intern(result);
      Cache[id] = result;

      // At this count the stream is closed and the key and token are dropped; a later cache miss
      // reopens the resource because reader is null.
      if (Cache.Count == baseKey + -1700486568 + mixKey) {
        lock (Cache)
          if (reader != null) {
            reader.Close();
            reader = null;
            sharedKey = null;
            publicKeyToken = null;
          }
      }
    }

    return result;
  }

  private static AssemblyName GetAssemblyName(Assembly assembly)
  {
    try {
      return assembly.GetName();
    } catch {
      return new AssemblyName(assembly.FullName);
    }
  }

  private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
  {
    byte[] keyToken = assemblyName.GetPublicKeyToken();
    if (keyToken != null && keyToken.Length == 0)
      keyToken = null;
    return keyToken;
  }

  /// <summary>
  /// Expands back-referenced data until the destination is full. Every eight items a control byte
  /// is loaded, and a set bit means a two-byte reference: count is the top 6 bits of the first byte
  /// plus 3, distance the low 10 bits of both bytes. For 0x0C 0x05 that gives count 6 and distance
  /// 5. Copies run byte by byte, so they may overlap bytes just written.
  /// </summary>
  private static void Decompress(byte[] source, int sourceIndex, byte[] destination)
  {
    int destinationIndex = 0, control = 0, copyIndex, mask;

    // Starting at 1 << 7 makes the first shift reach 1 << 8 and load a control byte at once.
    mask = 1 << 7;
    int end = destination.Length;
    while (destinationIndex < end)
    {
      if ((mask <<= 1) == 1 << 8)
      {
        mask = 1;
        control = source[sourceIndex++];
      }

      if ((control & mask) != 0)
      {
        int count = (source[sourceIndex] >> 2) + 3;
        int distance = ((source[sourceIndex] << 8) | source[sourceIndex + 1]) & 0x3FF;
        sourceIndex += 2;
        copyIndex = destinationIndex - distance;
        // A reference before the start ends decoding, leaving the rest of the destination zero.
        if (copyIndex < 0)
          return;

        while (--count >= 0 && destinationIndex < end)
          destination[destinationIndex++] = destination[copyIndex++];
      } else
        destination[destinationIndex++] = source[sourceIndex++];
    }
  }

  #region Nested type: ResourceStreamReader

  /// <summary>
  /// Reads little-endian integers and byte blocks from the resource stream through a four-byte
  /// buffer.
  /// </summary>
  private sealed class ResourceStreamReader {
    private Stream stream;
    private byte[] buffer;

    public ResourceStreamReader(Stream stream)
    {
      this.stream = stream;
      buffer = new byte[4];
    }

    public Stream GetStream()
    {
      return stream;
    }

    public short ReadInt16()
    {
      Fill(2);
      return (short)((uint)buffer[0] | (uint)buffer[1] << 8);
    }

    public int ReadInt32()
    {
      Fill(4);
      return (int)(buffer[0] |
                   (uint)buffer[1] << 8 |
                   (uint)buffer[2] << 16 |
                   (uint)buffer[3] << 24);
    }

    private static void ThrowEndOfStream()
    {
      throw new EndOfStreamException();
    }

    private void Fill(int count)
    {
      int offset = 0;
      int read = 0;

      if (count == 1)
      {
        read = stream.ReadByte();

        if (read == -1)
          ThrowEndOfStream();

        buffer[0] = (byte)read;
      } else
        do
        {
          read = stream.Read(buffer, offset, count - offset);

          if (read == 0)
            ThrowEndOfStream();

          offset += read;
        } while (offset < count);
    }

    public void Close()
    {
      Stream current = stream;
      stream = null;
      if (current != null)
        current.Close();
      buffer = null;
    }

    public byte[] ReadBytes(int count)
    {
      if (count < 0)
        throw new ArgumentOutOfRangeException();

      byte[] bytes = new byte[count];
      int total = 0;

      do
      {
        int read = stream.Read(bytes, total, count);

        if (read == 0)
          break;
        total += read;
        count -= read;
      } while (count > 0);

      if (total != bytes.Length)
      {
        byte[] trimmed = new byte[total];
        Buffer.BlockCopy(bytes, 0, trimmed, 0, total);
        bytes = trimmed;
      }

      return bytes;
    }
  }

  #endregion
}
