/*
 * Computes a 64-bit key from this assembly's identity and caches it. The key goes only to callers
 * that pass two checks: the calling assembly must be this one, and a stack frame a few levels up
 * must belong to a type in this assembly; any other caller gets 0. The first accepted call hashes
 * the public key token, the assembly name, and a type metadata token interleaved with a seed from
 * SeedProvider. The result is kept in KeyStore in TEA-encrypted form, and access is serialized by
 * locking on the store.
 */
namespace OBVENO.Indicators.Technical
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Text;

  internal static partial class OptimizedReflectionSecureCache
  {
    private static KeyStore _store = new();

    /// <summary>
    /// NoInlining keeps this method as its own stack frame, which GetCallingAssembly and the fixed
    /// frame depth in IsCallerFromThisAssembly rely on.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long GetAssemblyKey()
    {
      if (Assembly.GetCallingAssembly() != typeof (OptimizedReflectionSecureCache).Assembly || !IsCallerTrusted())
      {
        return 0L;
      }
      lock (_store)
      {
        long key = _store.Read();
        // A zero from Read is taken to mean nothing has been computed yet, so the hash runs on the
        // first call and is cached afterwards.
        if (key == 0L)
        {
          Assembly assembly = Assembly.GetExecutingAssembly();
          List<byte> bytes = new ();
          AssemblyName assemblyName;
          // If GetName throws, the name is parsed from FullName instead.
          try
          {
            assemblyName = assembly.GetName();
          }
          catch
          {
            assemblyName = new AssemblyName(assembly.FullName);
          }
          var publicKeyToken = assemblyName.GetPublicKeyToken();
          // An empty token is treated the same as no token, so an unsigned assembly contributes
          // only its name.
          if (publicKeyToken != null && publicKeyToken.Length == 0)
          {
            publicKeyToken = null;
          }
          if (publicKeyToken != null)
          {
            bytes.AddRange((IEnumerable<byte>) publicKeyToken);
          }
          bytes.AddRange((IEnumerable<byte>) Encoding.Unicode.GetBytes(assemblyName.Name));
          int typeToken = GetToken(typeof(OptimizedReflectionSecureCache));
          int seed = SeedProvider.GetSeed();
          // Token and seed bytes alternate in the order token byte 3, seed byte 3, token byte 0,
          // seed byte 0, token byte 2, seed byte 2, token byte 1, seed byte 1.
          bytes.Add((byte) (typeToken >> 24));
          bytes.Add((byte) (seed >> 24));
          bytes.Add((byte) typeToken);
          bytes.Add((byte) seed);
          bytes.Add((byte) (typeToken >> 16));
          bytes.Add((byte) (seed >> 16));
          bytes.Add((byte) (typeToken >> 8));
          bytes.Add((byte) (seed >> 8));
          int count = bytes.Count;
          unchecked
          {
            ulong hash = 0UL;
            // Each byte is added to the hash, then mixed by a shift-add and a shift-xor, and each
            // buffer byte is zeroed once it has been consumed. The three final steps spread the
            // influence of the last bytes across all 64 bits.
            for (int i = 0; i != count; ++i)
            {
              hash += bytes[i];
              hash += hash << 20;
              hash ^= hash >> 12;
              bytes[i] = 0;
            }
            hash += hash << 6;
            hash ^= hash >> 22;
            hash += hash << 30;
            key = (long)hash;
            key ^= 1366150542450158030L;
          }
          _store.Write(key);
        }
        return key;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCallerTrusted()
    {
      if (!IsCallerFromThisAssembly())
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Counting this method as frame 0, frame 3 is whoever called GetAssemblyKey, Read or Write,
    /// reached through IsCallerTrusted. The check fails for a missing frame, method or type, for a
    /// method declared on RuntimeMethodHandle, and for a type from another assembly.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCallerFromThisAssembly()
    {
      StackTrace trace = new ();
      StackFrame? frame = trace.GetFrame(3);
      MethodBase? method = frame == null ? null : frame.GetMethod();
      Type? declaringType = method == null ? null : method.DeclaringType;
      if (declaringType == typeof (RuntimeMethodHandle))
      {
        return false;
      }
      if (declaringType == null)
      {
        return false;
      }
      if (declaringType.Assembly != typeof(OptimizedReflectionSecureCache).Assembly)
      {
        return false;
      }
      return true;
    }

    private static int GetToken(Type type) => type.MetadataToken;

    /// <summary>
    /// Keeps one 64-bit value as two 32-bit halves, encrypted by Write and decrypted by Read using
    /// 32 TEA rounds under a fixed 128-bit key. FinalSum is Delta times 32 in wrapping 32-bit
    /// arithmetic, the sum value that decryption starts from.
    /// </summary>
    private sealed class KeyStore
    {
      private const int KeyWord0 = 0x11111111;

      private const int KeyWord1 = 0x22222222;

      private const int KeyWord2 = 0x33333333;

      private const int KeyWord3 = 0x44444444;

      private const int Delta = unchecked((int)0x9E3779B9);

      private const int FinalSum = unchecked((int)0xC6EF3720);

      private int _low;

      private int _high;

      internal KeyStore()
      {
        Write(0L);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      internal long Read()
      {
        // A caller from another assembly, or one failing the frame check, gets a fixed nonzero
        // number instead of the stored value.
        if (Assembly.GetCallingAssembly() != typeof (KeyStore).Assembly)
        {
          return 2918384L;
        }
        if (!IsCallerTrusted())
        {
          return 2918384L;
        }
        int[] key = { KeyWord0, KeyWord1, KeyWord2, KeyWord3 };
        int low = _low;
        int high = _high;
        unchecked
        {
          int sum = FinalSum;
          for (int round = 0; round != 32; round++)
          {
            // The encryption rounds run backwards: high is undone before low, and sum steps down
            // from FinalSum to 0.
            high -= (((low << 4) ^ (low >> 5)) + low) ^ (sum + key[(sum >> 11) & 3]);
            sum -= Delta;
            low -= (((high << 4) ^ (high >> 5)) + high) ^ (sum + key[sum & 3]);
          }
          for (int i = 0; i != 4; i++)
          {
            key[i] = 0;
          }
          // The high half forms the upper 32 bits; the low half is cast through uint so its sign
          // bit does not spread into the upper half.
          ulong result = (ulong)high << 32;
          result |= (uint)low;
          return (long)result;
        }
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      internal void Write(long value)
      {
        // A rejected caller is ignored without any error, and the previously stored halves are
        // left unchanged.
        if (Assembly.GetCallingAssembly() != typeof (KeyStore).Assembly)
        {
          return;
        }
        if (!IsCallerTrusted())
        {
          return;
        }
        int[] key = { KeyWord0, KeyWord1, KeyWord2, KeyWord3 };
        unchecked
        {
          // The value is split into its low and high 32-bit halves, which form the two words of
          // the TEA block.
          int low = (int)value;
          int high = (int)(value >> 32);
          int sum = 0;
          for (int round = 0; round != 32; round++)
          {
            low += (((high << 4) ^ (high >> 5)) + high) ^ (sum + key[sum & 3]);
            sum += Delta;
            high += (((low << 4) ^ (low >> 5)) + low) ^ (sum + key[(sum >> 11) & 3]);
          }
          for (int i = 0; i != 4; i++)
          {
            key[i] = 0;
          }
          _low = low;
          _high = high;
        }
      }
    }

    /// <summary>
    /// Combines two ints with fixed offsets and XOR in wrapping arithmetic; for example,
    /// XorOffset(0, x) returns x minus its constant.
    /// </summary>
    private static class Mixer
    {
      internal static int XorOffset(int first, int second)
      {
        var value = first;
        var result = unchecked(value ^ (second - 2020177419));
        return result;
      }

      internal static int ShiftedXor(int first, int second)
      {
        var shifted = unchecked(first - 830997151);
        var result = unchecked(shifted ^ (second + 1448948379));
        return result;
      }

      internal static int Scramble(int first, int second)
      {
        var value = first;
        var offset = unchecked(second + 2130000508);
        var result = unchecked(value ^ (offset ^ (first - second)));
        return result;
      }
    }
  }
}
