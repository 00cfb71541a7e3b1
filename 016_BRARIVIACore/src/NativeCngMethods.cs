/*
 * Declares Windows CNG calls from ncrypt.dll for opening a key storage provider, importing a key
 * blob into it, encrypting with the imported key and freeing CNG objects. The provider and key
 * come back as safe handles that free themselves through NCryptFreeObject. Callers open the
 * provider, import a key into it, then encrypt with that key, and dispose the handles when done.
 * Each call returns a status code instead of setting the last error, and ThrowIfFailed turns that
 * code into an exception.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeCngMethods
{
    [DllImport("ncrypt.dll", SetLastError = false)]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>Зашифровывает блок данных с помощью асимметричного ключа.</summary>
    [DllImport("ncrypt.dll", SetLastError = false)]
    public static extern uint NCryptEncrypt(
      NativeCngMethods.SafeKeyHandle hKey,
      [MarshalAs(UnmanagedType.LPArray)] byte[] input,
      int inputSize,
      IntPtr paddingInfo,
      [MarshalAs(UnmanagedType.LPArray)] byte[] output,
      int outputSize,
      out int resultSize,
      int flags);

    /// <summary>Импортирует ключ в объект поставщика ключей.</summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern uint NCryptImportKey(
      NativeCngMethods.SafeProviderHandle provider,
      IntPtr importKey,
      string blobType,
      IntPtr parameterList,
      out NativeCngMethods.SafeKeyHandle key,
      [MarshalAs(UnmanagedType.LPArray)] byte[] data,
      int dataSize,
      uint flags);

    /// <summary>
    /// Предоставляет обработчик для дескриптора поставщика ключей.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern uint NCryptOpenStorageProvider(
      out NativeCngMethods.SafeProviderHandle provider,
      string providerName,
      uint flags);

    /// <summary>
    /// Zero is the success status. Any other value throws with the status in decimal as the
    /// message, so status 5 gives the message "5".
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status == 0U)
            return;
        throw new InvalidOperationException(status.ToString());
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here, so a handle of -1 would still be passed to
        /// NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => this.handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns zero.
            return NativeCngMethods.NCryptFreeObject(this.handle) == 0U;
        }
    }


    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid => this.handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NativeCngMethods.NCryptFreeObject(this.handle) == 0U;
        }
    }

    public struct BufferHeader
    {
        public uint Version;
        public int Size;
        public int Offset;
        public int Count;
        public int Flags;
        public int Reserved;
    }
}
