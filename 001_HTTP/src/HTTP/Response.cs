using System.Text;

namespace HTTP
{
	/// <summary>
	/// The answer to a Request: its status code and body. Any status, 4xx and 5xx too, is an answer;
	/// only a failed connection leaves Request.response null.
	/// </summary>
	public class Response
	{
		public int status;
		public string message;
		public byte[] bytes;

		public Response(int status, string message, byte[] bytes)
		{
			this.status = status;
			this.message = message;
			this.bytes = bytes ?? new byte[0];
		}

		/// <summary>The body read as UTF-8.</summary>
		public string Text
		{
			get { return Encoding.UTF8.GetString(this.bytes); }
		}
	}
}
