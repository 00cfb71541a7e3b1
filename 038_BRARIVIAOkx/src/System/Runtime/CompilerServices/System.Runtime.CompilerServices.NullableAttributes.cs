/*
 * Internal attribute types that record nullable reference annotations in metadata, declared inside
 * this assembly under the framework namespace. NullableAttribute holds per-position flags, and
 * NullableContextAttribute holds one default flag for a whole type or method.
 */
using System;
using System.ComponentModel;

#pragma warning disable CS1591

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false
    )]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag for each type position, or a single flag that covers every position.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single flag in a one-element array, so readers handle NullableFlags as an
        /// array.
        /// </summary>
        public NullableAttribute(byte value) => NullableFlags = new[] { value };

        public NullableAttribute(byte[] value) =>
            NullableFlags = value;
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false
    )]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default for members of the annotated type or method that carry no NullableAttribute of
        /// their own.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte value) => Flag = value;
    }
}

#pragma warning restore CS1591
