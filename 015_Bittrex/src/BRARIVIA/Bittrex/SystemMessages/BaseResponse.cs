/*
 * Base for server responses; each subclass fixes its channel kind once, through the protected
 * constructor.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SystemMessages
{
	public class BaseResponse
	{
		private readonly MessageChanelTypes mChanelType;

		protected BaseResponse(MessageChanelTypes chanelType)
		{
			mChanelType = chanelType;
		}

		public MessageChanelTypes ChanelType
		{
			get { return mChanelType; }
		}

		public object UserData { get; set; }

		/// <summary>
		/// Renders the public properties as single-line JSON text.
		/// </summary>
		public override string ToString()
		{
			return JsonConvert.SerializeObject(this, Formatting.None);
		}
	}
}
