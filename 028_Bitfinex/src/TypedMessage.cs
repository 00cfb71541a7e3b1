/*
 * Base for requests whose reply type is TResponse. It passes that type and the route details to
 * ApiRequestBase, and sets ResponseFactory to build an empty TResponse. ToString gathers
 * parameters through AddParameters and renders the request type name, path, kind and every
 * key-value pair, joined with text pieces that ResourceStrings looks up by id.
 */
using System.Collections.Generic;
using System.Linq;
using Utils.Common;

internal abstract class TypedMessage<TResponse> : ApiRequestBase where TResponse : ResponseData, new()
{
    protected TypedMessage(bool hasCode, string path, ChannelDescriptor kind, HttpMethod method) : base ( typeof ( TResponse ) , hasCode , path , kind , method )
    {
        ResponseFactory = ( ) => new TResponse ( ) ;
    }

    public override string ToString()
    {
        var parameters = new Dictionary < string , string > ( );
        AddParameters ( parameters ) ;
        return $"{ResourceStrings.LookupString(106672036)}{RequestType.Name}{ResourceStrings.LookupString(106672028)}{Path}{ResourceStrings.LookupString(106672119)}{Kind}{ResourceStrings.LookupString(106672099)}" + StringExtensions.Join(parameters.Select ( delegate ( KeyValuePair < string , string > keyValuePair )
        {
            return keyValuePair.Key + ResourceStrings.LookupString(106672060) + keyValuePair.Value;
        } ), ResourceStrings.LookupString(106672106));
    }
}
