/*
 * Exception for a type that could not be found. It keeps that type for GetSourceType and puts the
 * type's full name in the message.
 */
using System;

internal sealed class TypeLookupException : Exception
{
    private readonly Type _setupWorkspaceDataSourcePageType;

    public TypeLookupException(Type setupWorkspaceDataSourcePageType) :
        base($@"Type not found {setupWorkspaceDataSourcePageType.FullName}")
    {
        _setupWorkspaceDataSourcePageType = setupWorkspaceDataSourcePageType;
    }

    public Type GetSourceType()
    {
        return _setupWorkspaceDataSourcePageType;
    }
}
