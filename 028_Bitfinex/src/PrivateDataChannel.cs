/*
 * Base for channel handlers whose private data arrives either as a single TItem record or as a
 * TListItem array. The constructor builds one JSON serializer holding a new instance of each
 * record converter. It then registers a message factory that wraps arrays in
 * PrivateDataWebSocketResponse for the list channel, and an alternate factory that wraps single
 * items for the item channel.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common;

internal abstract class PrivateDataChannel<TItem, TListItem, TItemConverter, TListItemConverter> 
        : ChannelHandlerBase where TItem : class
    where TListItem : class where TItemConverter : RecordConverter<TItem>, new() where TListItemConverter : RecordConverter < TListItem >, new ( )
{
        protected PrivateDataChannel ( MessageChannelTypes listChannel , MessageChannelTypes itemChannel , string name , params string [ ] names ) : base ( typeof ( TItem ) , typeof ( TListItem [ ] ) , typeof ( TItemConverter ) , typeof ( TListItemConverter ) , name , names )
        {
            // Set first: the next two lines add the converters to whatever GetSerializer returns.
            SetSerializer ( new JsonSerializer ( ) ) ;
            GetSerializer ( ).Converters.Add ( Activator.CreateInstance < TItemConverter > ( ) ) ;
            GetSerializer ( ).Converters.Add ( Activator.CreateInstance < TListItemConverter > ( ) ) ;
            SetMessageFactory ( BitfinexExtensions.CreateMessageFactory<TListItem[]> ( typeof ( PrivateDataWebSocketResponse<TListItem[]> ) , listChannel ) ) ;
            SetAltMessageFactory ( BitfinexExtensions.CreateMessageFactory<TItem> ( typeof ( PrivateDataWebSocketResponse<TItem> ) , itemChannel ) ) ;
        }
}
