/*
 * Serves encoded strings stored in an embedded manifest resource, keyed by integer id, and caches
 * the decoded text in a concurrent dictionary. LookupString checks the cache and otherwise calls
 * LoadString. LoadString holds the cache's monitor while it opens the resource once, derives a key
 * seed, seeks to the entry for the id and reads its key and bytes. Outside the lock it removes a
 * byte keystream, may XOR with the assembly's public key token, may expand compressed data, and
 * turns the bytes into text. ResourceStreamReader does the little-endian reads, and Decompress
 * expands a back-reference format.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static class ResourceStrings
{
    /// <summary>
    /// Initialized is set by the static constructor, and LoadString checks it while opening the
    /// resource.
    /// </summary>
    [Flags]
    private enum ConnectionFlags
    {
        None = 0,
        Initialized = 16
    }

    /// <summary>
    /// Thin reader over the resource stream, with a 4-byte scratch buffer for fixed-size integer
    /// reads.
    /// </summary>
    private sealed class ResourceStreamReader
    {
        private Stream stream;
        private byte[] buffer;

        public ResourceStreamReader(Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return this.stream;
        }

        /// <summary>
        /// Little-endian: buffer[0] is the low byte, so the bytes 0x34, 0x12 give 0x1234.
        /// </summary>
        public short ReadInt16()
        {
            this.Fill(2);
            return (short)((int)this.buffer[0] | ((int)this.buffer[1] << 8));
        }

        public int ReadInt32()
        {
            this.Fill(4);
            return (int)this.buffer[0] | ((int)this.buffer[1] << 8) | ((int)this.buffer[2] << 16) | ((int)this.buffer[3] << 24);
        }

        private static void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads exactly count bytes into buffer. It loops because Read may return fewer bytes than
        /// asked, and a zero-byte Read before count is reached throws EndOfStreamException.
        /// </summary>
        private void Fill(int count)
        {
            int offset = 0;
            int read = 0;

            // Single bytes go through ReadByte, where -1 signals the end of the stream.
            if (count == 1)
            {
                read = this.stream.ReadByte();

                if (read == -1)
                {
                    ResourceStreamReader.ThrowEndOfStream();
                }

                this.buffer[0] = (byte)read;
            }
            else
            {
                do
                {
                    read = this.stream.Read(this.buffer, offset, count - offset);

                    if (read == 0)
                    {
                        ResourceStreamReader.ThrowEndOfStream();
                    }

                    offset += read;

                }

                while (offset < count);
            }

        }

        /// <summary>
        /// The field is cleared before the stream is closed, so a second Close finds null and does
        /// nothing.
        /// </summary>
        public void Close()
        {
            Stream stream = this.stream;
            this.stream = null;

            if (stream != null)
            {
                stream.Close();
            }

            this.buffer = null;
        }

        /// <summary>
        /// Unlike Fill, reaching the end of the stream is not an error here. The loop stops and the
        /// array is trimmed to the bytes actually read, so asking for 10 with 4 left returns 4
        /// bytes. A count of 0 gives an empty array, and a negative count throws.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            byte[] bytes = new byte[count];
            int offset = 0;

            do
            {
                int bytesRead = this.stream.Read(bytes, offset, count);

                if (bytesRead == 0)
                {
                    break;
                }

                else
                {
                    offset += bytesRead;
                    count -= bytesRead;
                }


            }
            while (count > 0);

            if (offset != bytes.Length)
            {
                byte[] trimmed = new byte[offset];
                Buffer.BlockCopy(bytes, 0, trimmed, 0, offset);
                bytes = trimmed;
            }

            return bytes;
        }
    }

    /// <summary>
    /// Key shared by every entry, read once when the first short of the resource is nonzero.
    /// </summary>
    private static byte[] cachedKey;
    /// <summary>
    /// Given a value in the static constructor, consumed and reset to 0 the first time the key seed
    /// is derived.
    /// </summary>
    private static int seedOffset;
    /// <summary>
    /// Per-entry key length used when there is no shared key; -1 means each entry stores its own
    /// length.
    /// </summary>
    private static short keyLength;
    /// <summary>
    /// Adjusted during setup and compared later in LoadString; particular values switch the output
    /// to a fixed string or to a numeric fallback.
    /// </summary>
    private static int state;
    private static ResourceStreamReader reader;
    private static ConnectionFlags flags;
    /// <summary>
    /// Decoded strings by id; also the object LoadString locks on.
    /// </summary>
    private static ConcurrentDictionary<int, string> cache;
    /// <summary>
    /// The assembly's public key token, or null when it has none; used as an extra XOR layer.
    /// </summary>
    private static byte[] publicKeyToken;
    /// <summary>
    /// Derived once when the resource is opened. Its four bytes mask per-entry key bytes, and it is
    /// folded into every entry position.
    /// </summary>
    private static int keySeed;

    /// <summary>
    /// Creates the cache and marks Initialized; seedOffset gets a computed contribution that
    /// LoadString consumes later.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResourceStrings()
    {
        int seed = 331453251;
        int mask = seed + 1587466655;
        ResourceStrings.cache = new ConcurrentDictionary<int, string>();
        ResourceStrings.seedOffset += -~-~~-(-~~((249967598 ^ seed) - mask));
        ResourceStrings.flags |= ConnectionFlags.Initialized;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string LookupString(int id)
    {
        string retVal;
        // A cache hit skips both the lock and the resource; a miss loads with caching enabled.
        if (ResourceStrings.cache.TryGetValue(id, out retVal))
        {
            return retVal;
        }
        return ResourceStrings.LoadString(id, true);
    }

    /// <summary>
    /// An entry may redirect to another id. The loop then repeats with that id unless it is already
    /// cached, so a chain of redirects is followed to its end.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string LoadString(int id, bool cacheStrings)
    {
        int seed = -1488153799;
        int mask = seed + 136741551;
        string result;
        int header = 0;
        int dataLength = 0;
        int expected = 0;
        int observed = 0;
        int marker = 0;
        byte[] data = null;
        byte[] key = null;
        byte[] tokenKey = null;

        for (;;)
        {
            bool redirected = false;
            bool lockTaken = false;
            try
            {
                // All use of the shared reader and stream position happens under this lock, so
                // concurrent loads cannot interleave their seeks and reads.
                Monitor.Enter(ResourceStrings.cache, ref lockTaken);
                int value;
                // The first load opens the resource and derives keySeed; later loads reuse the
                // stored keySeed.
                if (ResourceStrings.reader == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    ResourceStrings.state = ResourceStrings.state | (seed ^ 147274579) - mask;

                    // The manifest resource name is built from character pairs computed at run
                    // time.
                    StringBuilder sb = new StringBuilder();
                    int part = seed + -400055638 ^ mask;
                    sb.Append((char)part).Append((char)(part >> 16));
                    part = (seed ^ -673605340) + mask;
                    sb.Append((char)(part >> 16)).Append((char)part);
                    part = 919062809 - seed ^ mask;
                    sb.Append((char)(part >> 16)).Append((char)part);
                    part = (seed ^ -675047135) + mask;
                    sb.Append((char)part).Append((char)(part >> 16));
                    part = 1992476961 - seed - mask;
                    sb.Append((char)part).Append((char)(part >> 16));
                    part = seed + -918259998 + mask;
                    sb.Append((char)(part >> 16)).Append((char)part);

                    Stream stream = assembly.GetManifestResourceStream(sb.ToString());
                    ResourceStrings.reader = new ResourceStreamReader(stream);
                    // A nonzero first short is the length of a key shared by all entries. Zero
                    // means a second short follows that gives the per-entry key length.
                    short keyHeader = (short)(ResourceStrings.reader.ReadInt16() ^ ~-(-~~-(-~-~~(1455395500 - seed - mask))));
                    if (keyHeader != 0)
                    {
                        ResourceStrings.cachedKey = ResourceStrings.reader.ReadBytes(keyHeader);
                    }
                    else
                    {
                        ResourceStrings.keyLength = (short)(ResourceStrings.reader.ReadInt16() ^ -~-~~-~-(-~~(138388330 ^ seed ^ mask)));
                    }

                    AssemblyName name = ResourceStrings.GetAssemblyName(assembly);
                    ResourceStrings.publicKeyToken = ResourceStrings.GetPublicKeyToken(name);
                    // seedOffset is used once and then zeroed. The seed also mixes in the value
                    // returned by IntegrityChecker.ComputeAssemblySeed.
                    value = ResourceStrings.seedOffset;
                    ResourceStrings.seedOffset = 0;
                    long checksum = IntegrityChecker.ComputeAssemblySeed();
                    value ^= (int)checksum;
                    value ^= 1003191104 + seed - mask;

                    // Folds every term of a ValueSequence seeded with mixed into mixed. step
                    // shrinks by (mixed + 3) >> 8 after each term, so each term's effect depends
                    // on all the terms before it.
                    int mixed = value;
                    int step = 1455401174 - seed ^ mask;
                    Sequences.ValueSequence sequence = new Sequences.ValueSequence(seed + -1455401251 | mask);
                    sequence.SourceValue = mixed;
                    IRecordEnumerator<int> enumerator = ((IRecordCollection<int>)sequence).GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            int item = enumerator.CurrentRecord();
                            mixed ^= item - step;
                            step -= mixed + 3 >> 8;
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Rewind();
                        }
                    }

                    int product = ((138394028 ^ seed) - mask) * mixed % (-1427659572 + seed + mask);
                    value ^= 1456116307 - seed - mask + -~-~~-(-~~(-1455401554 + seed + mask));
                    int offset = product - (-1356009026 - seed - mask) ^ (seed + -663216116 ^ mask);
                    value ^= -~~-~-~-~(1787412231 ^ seed ^ mask);
                    value += offset;
                    ResourceStrings.state = ResourceStrings.state & -1186965935 + seed + mask ^ 1455408037 - seed - mask;
                    ResourceStrings.keySeed = value;
                    // If the Initialized flag from the static constructor is missing, state is
                    // overwritten, which changes the checks made later.
                    if ((ResourceStrings.flags & ConnectionFlags.Initialized) == 0)
                    {
                        ResourceStrings.state = 1455444363 - seed ^ mask;
                    }
                }
                else
                {
                    value = ResourceStrings.keySeed;
                }

                // When state holds one particular value, a fixed three-character string is
                // returned and no entry is read.
                if (ResourceStrings.state == (-138344725 ^ seed) + mask)
                {
                    result = new string(new char[]
                    {
                        (char)(1455401337 - seed - mask),
                        '0',
                        (char)((-138380983 ^ seed) + mask)
                    });
                    return result;
                }

                // An entry's stream offset is the id XORed with keySeed and constants, so an id
                // finds its entry only under the seed derived above.
                int position = id ^ -916782389 - seed - mask ^ value;
                position ^= -645924728 + seed ^ mask;
                ResourceStrings.reader.GetStream().Position = (long)position;

                // The key is either the shared one or read from the entry itself, with its length
                // stored in the entry when keyLength is -1.
                if (ResourceStrings.cachedKey != null)
                {
                    key = ResourceStrings.cachedKey;
                }
                else
                {
                    short length;
                    if (ResourceStrings.keyLength == -1)
                    {
                        length = (short)(ResourceStrings.reader.ReadInt16() ^ 1455413162 - seed - mask ^ position);
                    }
                    else
                    {
                        length = ResourceStrings.keyLength;
                    }

                    if (length == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = ResourceStrings.reader.ReadBytes(length);
                        // Each key byte is XORed with one byte of keySeed, cycling from low to
                        // high: index 5 gives (5 & 3) << 3 = 8, which selects the second byte.
                        for (int i = 0; i != key.Length; i = 1 + i)
                        {
                            key[i] ^= (byte)(ResourceStrings.keySeed >> ((i & 3) << 3));
                        }
                    }
                }

                // The entry header is unmasked with position and keySeed; one special value marks
                // a redirect.
                header = ResourceStrings.reader.ReadInt32() ^ position ^ -~-~~-(-~~(-1579213438 ^ seed ^ mask)) ^ value;
                if (header == (seed + -1455401251 | mask))
                {
                    // The four bytes form the new id with target[1] as the top byte, then
                    // target[3], target[0] and target[2], XORed with a value tied to keySeed. The
                    // cache is checked for that id after the lock is released.
                    byte[] target = ResourceStrings.reader.ReadBytes(4);
                    id = (31514111 ^ seed) + mask ^ value;
                    id = (target[2] | target[3] << 16 | target[0] << 8 | target[1] << 24) ^ -id;
                    redirected = true;
                }
                else
                {
                    // State is captured here so that the later checks use the value seen under the
                    // lock. The header masked by a constant gives the data length.
                    observed = ResourceStrings.state;
                    expected = 1454911655 - seed ^ mask;
                    marker = observed - 12;
                    dataLength = header & seed + 405177006 - mask;
                    data = ResourceStrings.reader.ReadBytes(dataLength);
                    tokenKey = ResourceStrings.publicKeyToken;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ResourceStrings.cache);
                }
            }

            // A normal entry leaves the loop, and the decoding below works on local copies outside
            // the lock.
            if (!redirected)
            {
                break;
            }

            if (ResourceStrings.cache.TryGetValue(id, out result))
            {
                return result;
            }
        }

        // Further header bits select single-byte text, compression, and whether caching is
        // skipped.
        bool isAscii = (header & 400129361 - seed + mask) != 0;
        bool isCompressed = (header & (seed + 1210483375 ^ mask)) != 0;
        bool skipCache = (header & -692082399 - seed - mask) != 0;

        // A linear congruential generator is seeded from key[0], key[2] and a chain byte, and it
        // steps on every even index. Its upper 16 bits supply two output bytes, low byte first.
        // Each byte is also XORed with key[1] and with the previous stored byte plus 3, since
        // addition binds tighter than XOR, so every byte depends on the one before it.
        byte keyByte = key[1];
        int count = data.Length;
        byte chain = (byte)(count + 11 ^ 7 + keyByte);
        uint generator = (key[0] | (uint)key[2] << 8) + ((uint)chain << 3);
        int index = 0;
        ushort bits = 0;
        while (index < count)
        {
            if ((index & 1) == 0)
            {
                generator = generator * (uint)(seed + -1455187236 + mask) + (uint)(135862290 ^ seed ^ mask);
                bits = (ushort)(generator >> 16);
            }

            byte low = (byte)bits;
            bits >>= 8;
            byte encrypted = data[index];
            data[index] = (byte)(keyByte ^ encrypted ^ chain + 3 ^ low);
            index++;
            chain = encrypted;
        }

        // With a token present, this layer applies only when the captured state matched the
        // expected value. Each token byte is picked by n & 7 and rotated left 3 bits first, so
        // 0x81 becomes 0x0C.
        if ((tokenKey != null) != (expected != observed))
        {
            for (int n = 0; n < dataLength; n++)
            {
                byte b = tokenKey[n & 7];
                b = (byte)(b << 3 | b >> 5);
                data[n] = (byte)(data[n] ^ b);
            }
        }

        byte[] output;
        int outputLength;
        if (!isCompressed)
        {
            output = data;
            outputLength = dataLength;
        }
        else
        {
            // The first four bytes hold the expanded length with data[1] as the top byte, then
            // data[0], data[3] and data[2]. Expansion starts at offset 4.
            outputLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
            output = new byte[outputLength];
            ResourceStrings.Decompress(data, 4, output);
        }

        // Single-byte text maps each byte straight to a char, but only when the captured state
        // matched. Otherwise the bytes are decoded as UTF-16 little-endian.
        if (isAscii && marker == expected - 12)
        {
            char[] chars = new char[outputLength];
            for (int p = 0; p < outputLength; p++)
            {
                chars[p] = (char)output[p];
            }
            result = new string(chars);
        }
        else
        {
            result = Encoding.Unicode.GetString(output, 0, output.Length);
        }

        // marker and the expected value pass through the same transform. If the results differ,
        // the text is replaced by a number built from the data length, id and marker, formatted
        // with a one-character format string.
        marker += 1455401376 - seed - mask + (marker & 3) << 5;
        if (marker != expected - 12 + ((seed ^ -138380882) + mask + (expected - 12 & 3) << 5))
        {
            int fallback = dataLength + id ^ (seed + 137415767 ^ mask) ^ marker & (-138380260 ^ seed) + mask;
            StringBuilder format = new StringBuilder();
            int formatChar = seed + 136741639 - mask;
            format.Append((char)(byte)formatChar);
            result = fallback.ToString(format.ToString());
        }

        // Text is interned and cached unless the entry's skip bit is set or the caller turned
        // caching off. A redirected lookup is cached under the target id.
        if (!skipCache & cacheStrings)
        {
            result = string.Intern(result);
            ResourceStrings.cache[id] = result;
            // When the cache reaches a set count, the reader is closed and the key material is
            // dropped under the same lock.
            if (ResourceStrings.cache.Count == (-138381259 ^ seed) + mask)
            {
                lock (ResourceStrings.cache)
                {
                    if (ResourceStrings.reader != null)
                    {
                        ResourceStrings.reader.Close();
                        ResourceStrings.reader = null;
                        ResourceStrings.cachedKey = null;
                        ResourceStrings.publicKeyToken = null;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Falls back to parsing FullName if GetName throws.
    /// </summary>
    private static AssemblyName GetAssemblyName(Assembly asm)
    {
        try
        {
            return asm.GetName();
        }

        catch
        {
            return new AssemblyName(asm.FullName);
        }
    }

    /// <summary>
    /// An empty token is turned into null, so callers test only for null.
    /// </summary>
    private static byte[] GetPublicKeyToken(AssemblyName name)
    {
        byte[] publicKeyToken = name.GetPublicKeyToken();

        if (publicKeyToken != null)
        {
            if (publicKeyToken.Length == 0)
            {
                publicKeyToken = null;
            }
        }

        return publicKeyToken;
    }

    /// <summary>
    /// Fills target from source starting at offset. A control byte is read before every eight
    /// items, and its bits, lowest first, mark each item as a literal byte (0) or a two-byte
    /// back-reference (1).
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] target)
    {
        int written = 0;
        int bit = 128;
        int control = 0;
        int length = target.Length;

        while (written < length)
        {
            if ((bit = bit << 1) == 256)
            {
                bit = 1;
                control = source[offset++];
            }

            if ((control & bit) != 0)
            {
                // The top six bits of the first byte plus 3 give the length, from 3 to 66. The low
                // two bits of that byte and the whole second byte give a 10-bit distance. For
                // example, the bytes 0x0C, 0x05 copy 6 bytes from 5 back.
                int count = (source[offset] >> 2) + 3;
                int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
                offset += 2;
                int from = written - distance;
                // A distance that reaches before the start ends expansion, leaving the rest of
                // target as zeros.
                if (from < 0)
                {
                    return;
                }

                // Copying forward one byte at a time lets a reference overlap its own output and
                // repeat a short pattern. The copy also stops once target is full.
                while ((count = count - 1) >= 0 && written < length)
                {
                    target[written++] = target[from++];
                }
            }
            else
            {
                target[written++] = source[offset++];
            }
        }
    }
}
