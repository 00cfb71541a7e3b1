/*
 * Computes a 64-bit value from the executing assembly's identity and the metadata tokens of its
 * own nested types, and returns it only to callers inside the same assembly. Compute puts the
 * public key token, the assembly's simple name and two interleaved 32-bit words into a byte list.
 * It hashes that list, XORs in a constant and stores the result in a shared ProtectedValue, which
 * keeps it encrypted between calls. The seed word comes from a chain of Seed classes whose Value
 * methods combine type tokens through Mix. Compute, Read and Write each begin with the
 * calling-assembly and stack-frame checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

// ReSharper disable once CheckNamespace
internal static class AssemblyFingerprint {
    /// <summary>
    /// Single shared cache; Compute also locks on it, so only one thread at a time computes and
    /// stores the value.
    /// </summary>
    private static AssemblyFingerprint.ProtectedValue cache = new AssemblyFingerprint.ProtectedValue();

    /// <summary>
    /// NoInlining keeps this method as its own stack frame, which GetCallingAssembly and the fixed
    /// frame index in IsCalledFromOwnAssembly both depend on.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static long Compute(  ) 
    {
        // A caller from another assembly, or one failing the stack check, gets 0 and nothing is
        // cached.
        if ( ( object )Assembly.GetCallingAssembly(  ) != ( object )typeof (AssemblyFingerprint).Assembly ||
             !IsTrustedCaller(  ) )
            return 0L;

        lock ( cache ) {
            long value = cache.Read(  );
            // Zero marks an empty cache, since the ProtectedValue constructor writes 0, so any
            // non-zero read is returned without rehashing.
            if ( value != 0 )
                return value;

            Assembly assembly = Assembly.GetExecutingAssembly(  );
            List< byte > bytes = new List< byte >(  );

            AssemblyName name;
            // If GetName throws, the name is rebuilt by parsing FullName instead.
            try {
                name = assembly.GetName (  );
            } catch {
                name = new AssemblyName ( assembly.FullName );
            }

            byte[] publicKeyToken = name.GetPublicKeyToken (  );
            // An empty token, as an unsigned assembly has, is treated like no token, so it adds no
            // bytes.
            if ( publicKeyToken != null && publicKeyToken.Length == 0 )
                publicKeyToken = null;

            if ( publicKeyToken != null ) 
            {
                bytes.AddRange ( publicKeyToken );
            }

            // Encoding.Unicode is UTF-16 little-endian, two bytes per character of the simple
            // name.
            bytes.AddRange ( Encoding.Unicode.GetBytes ( name.Name ) );

            int typeToken = GetToken ( typeof (AssemblyFingerprint) );
            int seed = SeedC.Value (  );

            // The token and seed bytes alternate in the order top byte, low byte, byte 2, byte 1;
            // for a type token of 0x02000003 the token contributes 0x02, 0x03, 0x00, 0x00 at
            // positions 0, 2, 4 and 6 of this eight-byte block.
            bytes.Add ( ( byte ) ( typeToken >> 24 ) );
            bytes.Add ( ( byte ) ( seed >> 24 ) );

            bytes.Add ( ( byte ) typeToken );
            bytes.Add ( ( byte ) seed );

            bytes.Add ( ( byte ) ( typeToken >> 16 ) );
            bytes.Add ( ( byte ) ( seed >> 16 ) );

            bytes.Add ( ( byte ) ( typeToken >> 8 ) );
            bytes.Add ( ( byte ) ( seed >> 8 ) );

            int count = bytes.Count;
            ulong hash = 0UL;
            // Each byte is added in, spread with a left shift and folded with a right shift, and
            // its list slot is then overwritten with zero.
            for ( int index = 0; index != count; index++ )  
            {
                hash += bytes[index];
                hash += hash << 20;
                hash ^= hash >> 12;
                bytes[index] = ( byte ) 0;
            }

            // A final round of shifts mixes the whole 64 bits once more before the fixed XOR.
            hash += hash << 6;
            hash ^= hash >> 22;
            hash += hash << 30;
            value = ( long ) hash;
            value ^= 1763835264170680865L;
            cache.Write ( value );

            return value;
        }
    } 

    [MethodImpl( MethodImplOptions.NoInlining )]
    private static bool IsTrustedCaller(  ) 
    {
        if ( !IsCalledFromOwnAssembly (  ) )
            return false;

        return true;
    } 

    [MethodImpl( MethodImplOptions.NoInlining )]
    private static bool IsCalledFromOwnAssembly(  ) 
    {
        StackTrace trace = new StackTrace (  );

        // Frame 0 is this method, 1 is IsTrustedCaller, 2 is the guarded method (Compute, Read or
        // Write), so frame 3 is whoever called that method; a shallower stack yields null and the
        // check fails.
        StackFrame frame = trace.GetFrame ( 3 );

        MethodBase method = frame == null ? null : frame.GetMethod (  );

        Type declaringType = method == null ? null : method.DeclaringType;
        if ( declaringType == typeof ( RuntimeMethodHandle ) )
            return false;

        if ( declaringType == null )
            return false;

        if ( declaringType.Assembly != typeof (AssemblyFingerprint).Assembly )
            return false;

        return true;
    } 

    private static int GetToken( Type type ) 
    {
        return type.MetadataToken;
    }

    /// <summary>
    /// The Seed classes call one another in the chain SeedC, SeedA, SeedB, then SeedD and SeedF,
    /// ending in SeedE, which reads tokens only, so the chain has no cycle and the result is fixed
    /// for a given compiled assembly.
    /// </summary>
    private sealed class SeedA
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            return Mix.Combine1 ( GetToken ( typeof (SeedA) ), Mix.Combine3 ( Mix.Combine2 ( GetToken ( typeof (SeedB) ), GetToken ( typeof (SeedC) ) ), Mix.Combine3 ( GetToken ( typeof (SeedD) ) ^ -909237519, SeedB.Value (  ) ) ) );
        } 
    } 

    private sealed class SeedB
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            return Mix.Combine2 ( Mix.Combine2 ( SeedD.Value (  ), Mix.Combine1 ( GetToken ( typeof (SeedB) ), SeedF.Value (  ) ) ), GetToken ( typeof (SeedA) ) );
        } 
    } 

    /// <summary>
    /// Stores one long as two encrypted int halves, using 32 rounds of an XTEA-style cipher with a
    /// four-word key; Write encrypts and Read decrypts.
    /// </summary>
    private sealed class ProtectedValue
    {
        private const int KeyPlaceholder0 = 0x11111111;
        private const int KeyPlaceholder1 = 0x22222222;
        private const int KeyPlaceholder2 = 0x33333333;
        private const int KeyPlaceholder3 = 0x44444444;

        private int low;
        private int high;

        internal ProtectedValue(  ) 
        {
            // Starts out holding an encrypted 0, the empty marker that Compute tests for.
            this.Write ( 0L ); 
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        internal long Read(  ) 
        {
            // A rejected caller gets a fixed non-zero number instead of the stored value.
            if ( ( object )Assembly.GetCallingAssembly(  ) != ( object )typeof (ProtectedValue).Assembly )
                return 2918384L;

            if ( !IsTrustedCaller (  ) )
                return 2918384L;

            int[] key = new int[4];
            key[3] = KeyPlaceholder3;
            key[1] = KeyPlaceholder1;
            key[2] = KeyPlaceholder2;
            key[0] = KeyPlaceholder0;

            int first = low;
            int second = high;

            int delta = -1640531527;
            // sum starts at delta times 32, wrapped to 32 bits, which is where Write's loop ends.
            // It then steps backwards, so each round undoes one of Write's rounds in reverse
            // order.
            int sum = -957401312;
            for ( int round = 0; round != 32; round++ )
            {
                second -= ( ( first << 4 ) ^ ( first >> 5 ) ) + first ^ ( sum + key[sum >> 11 & 3] );

                sum -= delta;

                first -= ( ( second << 4 ) ^ ( second >> 5 ) ) + second ^ ( sum + key[sum & 3] );
            }

            // The key words are cleared once the rounds are done.
            for ( int index = 0; index != 4; index++ ) 
            {
                key[index] = 0;
            }

            // Rebuilds the long with second as the high half, matching how Write split the value.
            ulong result = ( ulong ) ( uint ) second << 32;
            result |= ( uint ) first;
            return ( long ) result;
        } 

        [MethodImpl( MethodImplOptions.NoInlining )]
        internal void Write( long value ) 
        {
            if ( ( object )Assembly.GetCallingAssembly(  ) != ( object )typeof (ProtectedValue).Assembly )
                return;

            if ( !IsTrustedCaller (  ) )
                return;

            int[] key = new int[4];
            key[1] = KeyPlaceholder1;
            key[0] = KeyPlaceholder0;
            key[2] = KeyPlaceholder2;
            key[3] = KeyPlaceholder3;

            int delta = -1640531527;
            // The low 32 bits go to first and the high 32 bits to second.
            int first = ( int ) value;
            int second = ( int ) ( value >> 32 );
            int sum = 0;
            for ( int round = 0; round != 32; round++ )
            {
                first += ( ( second << 4 ) ^ ( second >> 5 ) ) + second ^ ( sum + key[sum & 3] );
                sum += delta;

                second += ( ( first << 4 ) ^ ( first >> 5 ) ) + first ^ ( sum + key[sum >> 11 & 3] );
            }

            for ( int index = 0; index != 4; index++ ) 
            {
                key[index] = 0;
            }

            this.low = first;
            this.high = second;
        } 
    } 

    private sealed class SeedC
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            // This is the seed Compute uses; through SeedA it reaches every other Seed class.
            return Mix.Combine3 ( Mix.Combine2 ( GetToken ( typeof (SeedF) ), Mix.Combine3 ( GetToken ( typeof (SeedC) ), GetToken ( typeof (SeedB) ) ) ), SeedA.Value (  ) );
        } 
    } 

    /// <summary>
    /// Three two-input mixers built from add, subtract and XOR with fixed offsets. None of them
    /// gives the same result with its arguments swapped, so argument order in the Seed expressions
    /// matters.
    /// </summary>
    private static class Mix
    {
        internal static int Combine1( int first, int second ) 
        {
            return first ^ ( second - 280065749 );
        } 

        internal static int Combine2( int first, int second ) 
        {
            return ( first - 946159978 ) ^ ( second - 563609334 );
        } 

        internal static int Combine3( int first, int second ) 
        {
            return first ^ ( ( second + 1960019224 ) ^ ( first - second ) );
        } 
    }

    private sealed class SeedD
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            return Mix.Combine3 ( Mix.Combine1 ( SeedF.Value (  ) ^ 527758446, GetToken ( typeof (SeedE) ) ), Mix.Combine2 ( GetToken ( typeof (SeedC) ) ^ GetToken ( typeof (SeedA) ), -814870483 ) );
        } 
    } 

    private sealed class SeedE
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            // The only Seed method that calls no other Value method, so every chain ends here.
            return Mix.Combine3 ( GetToken ( typeof (SeedE) ), Mix.Combine1 ( GetToken ( typeof (SeedC) ), Mix.Combine2 ( GetToken ( typeof (SeedF) ), Mix.Combine3 ( GetToken ( typeof (SeedD) ), Mix.Combine1 ( GetToken ( typeof (SeedB) ), GetToken ( typeof (SeedA) ) ) ) ) ) );
        } 
    } 

    private sealed class SeedF
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static int Value(  ) 
        {
            return Mix.Combine1 ( GetToken ( typeof (SeedD) ), GetToken ( typeof (SeedE) ) ^ Mix.Combine2 ( GetToken ( typeof (SeedF) ), Mix.Combine3 ( GetToken ( typeof (SeedA) ), SeedE.Value (  ) ) ) );
        } 
    } 
} 
