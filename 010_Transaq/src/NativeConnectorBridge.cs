/*
 * Loads a native connector library that is carried as an embedded resource, exposes its exports as
 * delegates, and passes strings to and from it as zero-terminated UTF-8. The constructor first
 * writes the library for the chosen connection type to disk when needed, then loads it, binds its
 * exports by name and initializes it. Only after that succeeds does it register OnReceive as the
 * native callback. Commands go out through ProcessString, and messages that come in at OnReceive
 * are passed to handlers added with Subscribe. Each native string is read and released through
 * ReadAndFreeString, which returns it to the library's "FreeMemory" export.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using BRARIVIA.Transaq;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal sealed class NativeConnectorBridge : BaseLoggerSource
{
    private delegate IntPtr ReadBufferDelegate(IntPtr buffer, int length);

    private delegate void ReleaseHandleDelegate(IntPtr buffer);

    private delegate bool RegisterCallbackDelegate(ReleaseHandleDelegate callback);

    private delegate IntPtr GetLastErrorDelegate();

    private delegate IntPtr AllocateBufferDelegate(int size);

    private delegate IntPtr ProcessBufferDelegate(IntPtr buffer);

    private delegate bool FreeBufferDelegate(IntPtr buffer);

    /// <summary>
    /// GetFunction reads this handle, so it must be set before any export is bound.
    /// </summary>
    private readonly IntPtr libraryHandle;

    private readonly ReleaseHandleDelegate receiveCallback;

    private readonly ReadBufferDelegate readBuffer;

    private readonly GetLastErrorDelegate getLastError;

    private readonly FreeBufferDelegate freeBuffer;

    private readonly AllocateBufferDelegate allocateBuffer;

    private readonly ProcessBufferDelegate processBuffer;

    private readonly RegisterCallbackDelegate registerCallback;

    /// <summary>
    /// Multicast list of subscribers, or null when there are none; Subscribe and Unsubscribe
    /// replace it only by compare-and-swap.
    /// </summary>
    private Action<string> received;

    [DllImport("kernel32", EntryPoint = "LoadLibrary")]
    private static extern IntPtr LoadLibrary(string fileName);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
    private static extern int FreeLibrary(IntPtr module);

    [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
    private static extern IntPtr GetProcAddress(IntPtr module, string procName);

    /// <summary>
    /// ExtractLibrary compares the per-type stamps in the stamp file against this value; a stamp
    /// earlier than it makes the library file be written again.
    /// </summary>
    private static readonly DateTime BuildDate = new DateTime(2021, 9, 22).ToUniversalTime();

    private static readonly UTF8Encoding Utf8 = new UTF8Encoding();

    /// <summary>
    /// Extracts the library of the connection type into the directory, loads it, binds its exports
    /// and initializes it with the directory as its log folder; then registers the receive
    /// callback. The library's own error text from the initialization is thrown.
    /// </summary>
    public NativeConnectorBridge(string directory, TransaqConnectionType transaqConnectionType, TransaqLogLevel logLevel)
    {
        string libraryPath = ExtractLibrary(directory, transaqConnectionType);
        this.libraryHandle = LoadLibrary(libraryPath);
        // Each field holds the export named in its call. So readBuffer is the "Initialize" export,
        // getLastError is "UnInitialize", allocateBuffer is "SetLogLevel" and processBuffer is
        // "SendCommand".
        this.readBuffer = GetFunction<ReadBufferDelegate>("Initialize");
        this.getLastError = GetFunction<GetLastErrorDelegate>("UnInitialize");
        this.freeBuffer = GetFunction<FreeBufferDelegate>("FreeMemory");
        this.allocateBuffer = GetFunction<AllocateBufferDelegate>("SetLogLevel");
        this.processBuffer = GetFunction<ProcessBufferDelegate>("SendCommand");
        this.registerCallback = GetFunction<RegisterCallbackDelegate>("SetCallback");
        // The delegate is kept in a field so the collector cannot free it while native code holds it.
        this.receiveCallback = OnReceive;

        IntPtr logPath = AllocateUtf8(directory);
        // The log level goes in as its integer value. An empty returned text means success, and a
        // zero pointer also reads as empty.
        string error = ReadAndFreeString(readBuffer(logPath, (int)logLevel));
        // The path buffer is managed memory and is freed here once the native call has returned.
        Marshal.FreeHGlobal(logPath);
        if (error.Length != 0)
        {
            throw new InvalidOperationException(error);
        }
        // Because this runs only after initialization succeeded, a throw above leaves no callback
        // registered.
        registerCallback(receiveCallback);
    }

    /// <summary>
    /// Adds the handler without a lock: it combines the handler into the list it last read and
    /// publishes the result only if the field still holds that list.
    /// </summary>
    public void Subscribe(Action<string> handler)
    {
        Action<string> current = received;
        while (true)
        {
            Action<string> expected = current;
            Action<string> combined = (Action<string>)Delegate.Combine(expected, handler);
            // If another thread changed the field meanwhile, CompareExchange returns the newer
            // list, which becomes the base of the next attempt, so no concurrent change is lost.
            current = Interlocked.CompareExchange(ref received, combined, expected);
            if (current != expected)
            {
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Uses the same retry loop as Subscribe. Removing a handler that is not in the list leaves the
    /// list unchanged, and removing the last handler leaves null.
    /// </summary>
    public void Unsubscribe(Action<string> handler)
    {
        Action<string> current = received;
        while (true)
        {
            Action<string> expected = current;
            Action<string> removed = (Action<string>)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref received, removed, expected);
            if (current != expected)
            {
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Sends one command as UTF-8 and returns the library's immediate reply as text, or an empty
    /// string when the reply pointer is zero.
    /// </summary>
    public string ProcessString(string command)
    {
        LoggerHelper.LogDebug(this, "Send: {command}", new object[1] { command });
        IntPtr buffer = AllocateUtf8(command);
        IntPtr response = processBuffer(buffer);
        string result = ReadAndFreeString(response);
        // The command buffer is freed only after the reply has been decoded. The reply itself was
        // freed by ReadAndFreeString.
        Marshal.FreeHGlobal(buffer);
        return result;
    }

    public void LogLastError()
    {
        // Calls the "UnInitialize" export. A non-zero result is text that is read, freed and
        // logged; zero is logged as a plain shutdown.
        IntPtr error = getLastError();
        if (!error.Equals(IntPtr.Zero))
        {
            string value = ReadAndFreeString(error);
            LoggerHelper.LogInfo(this, "Shutdown: {result}", new object[1] { value });
        }
        else
        {
            LoggerHelper.LogInfo(this, "Shutdown: performed", Array.Empty<object>());
        }
    }

    private void OnReceive(IntPtr pointer)
    {
        string response = ReadAndFreeString(pointer);
        LoggerHelper.LogDebug(this, "OnReceive: {response}", new object[1] { response });
        // The field is read once into a local, so a concurrent Unsubscribe cannot null it between
        // the check and the call.
        Action<string> handler = received;
        if (handler != null)
        {
            handler(response);
        }
    }

    private IntPtr AllocateUtf8(string text)
    {
        // The appended terminator gives the native side a zero-terminated string. For example,
        // "ab" becomes three bytes, so the buffer is never empty. The caller must free the result
        // with FreeHGlobal.
        byte[] bytes = Utf8.GetBytes(text + "\0");
        IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(bytes[0]) * bytes.Length);
        Marshal.Copy(bytes, 0, intPtr, bytes.Length);
        return intPtr;
    }

    /// <summary>
    /// Copies the bytes up to the terminating zero, then decodes those bytes as UTF-8; the native
    /// buffer is freed only after the copy.
    /// </summary>
    private string ReadAndFreeString(IntPtr pointer)
    {
        // PtrToStringAnsi returns null for a zero pointer. In that case the method returns an
        // empty string and frees nothing, and its ANSI result is otherwise only used as this
        // check.
        string text = Marshal.PtrToStringAnsi(pointer);
        if (text == null)
        {
            return string.Empty;
        }
        int length = 0;
        // Scans bytes instead of characters so that multi-byte UTF-8 survives. For example, "é"
        // arrives as 0xC3 0xA9 0x00, so length is 2 and both bytes are decoded together.
        while (Marshal.ReadByte(pointer, length) != 0)
        {
            length++;
        }
        byte[] array = new byte[length];
        Marshal.Copy(pointer, array, 0, length);
        freeBuffer(pointer);
        return Utf8.GetString(array);
    }

    /// <summary>
    /// Chooses the file name and resource bytes by connection type and by process bitness, so a
    /// 32-bit and a 64-bit process each get their own file name. Any other type throws.
    /// </summary>
    private static Tuple<string, byte[]> GetLibraryResource(TransaqConnectionType transaqConnectionType)
    {
        switch (transaqConnectionType)
        {
            case TransaqConnectionType.Demo:
                if (!Environment.Is64BitProcess)
                {
                    return new Tuple<string, byte[]>("txmlconnector.dll", ResourceStrings.LoadBinaryResource4());
                }
                return new Tuple<string, byte[]>("txmlconnector64.dll", ResourceStrings.LoadBinaryResource6());
            case TransaqConnectionType.Real:
                if (!Environment.Is64BitProcess)
                {
                    return new Tuple<string, byte[]>("txmlconnector_old.dll", ResourceStrings.LoadBinaryResource3());
                }
                return new Tuple<string, byte[]>("txmlconnector64_old.dll", ResourceStrings.LoadBinaryResource5());
            case TransaqConnectionType.HFT:
                if (!Environment.Is64BitProcess)
                {
                    return new Tuple<string, byte[]>("txmlconnector_hft.dll", ResourceStrings.LoadBinaryResource1());
                }
                return new Tuple<string, byte[]>("txmlconnector64_hft.dll", ResourceStrings.LoadBinaryResource2());
            default:
                throw new ArgumentOutOfRangeException("transaqConnectionType", transaqConnectionType, null);
        }
    }

    /// <summary>
    /// Returns the path of the library for the type, writing it from the resource when the file is
    /// missing or its stamp in "_dll.sr" is older than BuildDate. An unreadable stamp deserializes
    /// to null and falls back to all-minimum stamps.
    /// </summary>
    private static string ExtractLibrary(string directory, TransaqConnectionType transaqConnectionType)
    {
        Tuple<string, byte[]> resource = GetLibraryResource(transaqConnectionType);
        string libraryPath = Path.Combine(directory, resource.Item1);
        ConnectionTimestamps timestamps = new ConnectionTimestamps();
        string text = Path.Combine(directory, "_dll.sr");
        if (File.Exists(text))
        {
            timestamps = SerializerExtensions.Deserialize<ConnectionTimestamps>(File.ReadAllText(text), false) ?? timestamps;
        }
        if (File.Exists(libraryPath))
        {
            if (!timestamps.TryRecordUse(transaqConnectionType, BuildDate))
            {
                return libraryPath;
            }
        }
        else
        {
            // The file is missing, so it is written regardless. This call only updates the stamp,
            // and its result is not needed.
            timestamps.TryRecordUse(transaqConnectionType, BuildDate);
        }
        File.WriteAllBytes(libraryPath, resource.Item2);
        // The stamp file is written after the library, so the new stamp is stored only once the
        // bytes are on disk.
        File.WriteAllText(text, SerializerExtensions.Serialize(timestamps, false));
        return libraryPath;
    }

    /// <summary>
    /// Binds the named export as delegate type T and throws with the export name when the library
    /// lacks it.
    /// </summary>
    private T GetFunction<T>(string name)
    {
        IntPtr address = GetProcAddress(this.libraryHandle, name);
        if (address == IntPtr.Zero)
        {
            throw new InvalidOperationException(string.Format("Cannot load function: {0}", name));
        }
        return (T)(object)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
    }

    [DataContract]
    private sealed class ConnectionTimestamps
    {
        private DateTime realLastUsed;

        private DateTime hftLastUsed;

        private DateTime demoLastUsed;

        public ConnectionTimestamps()
        {
            DateTime initial = DateTime.MinValue.ToUniversalTime();
            DemoLastUsed = initial;
            HftLastUsed = initial;
            RealLastUsed = initial;
        }

        [DataMember]
        public DateTime RealLastUsed
        {
            get
            {
                return realLastUsed;
            }
            set
            {
                realLastUsed = value;
            }
        }

        [DataMember]
        public DateTime HftLastUsed
        {
            get
            {
                return hftLastUsed;
            }
            set
            {
                hftLastUsed = value;
            }
        }

        [DataMember]
        public DateTime DemoLastUsed
        {
            get
            {
                return demoLastUsed;
            }
            set
            {
                demoLastUsed = value;
            }
        }

        /// <summary>
        /// Stores the date and returns true only when the stored stamp for the type is earlier. For
        /// example, a stored minimum date against BuildDate gives true, while a stored BuildDate
        /// gives false and nothing changes.
        /// </summary>
        public bool TryRecordUse(TransaqConnectionType transaqConnectionType, DateTime date)
        {
            switch (transaqConnectionType)
            {
                case TransaqConnectionType.Real:
                    if (RealLastUsed >= date)
                    {
                        return false;
                    }
                    RealLastUsed = date;
                    break;
                case TransaqConnectionType.HFT:
                    if (HftLastUsed >= date)
                    {
                        return false;
                    }
                    HftLastUsed = date;
                    break;
                case TransaqConnectionType.Demo:
                    if (DemoLastUsed >= date)
                    {
                        return false;
                    }
                    DemoLastUsed = date;
                    break;
            }
            // A type outside the three cases stores nothing but still returns true.
            return true;
        }
    }
}
