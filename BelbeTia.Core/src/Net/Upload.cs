using System.Net;

namespace BelbeTia.Core.Net
{
	/// <summary>
	/// Posts a local file to a URL (as a form upload) and keeps the headers of the answer.
	/// </summary>
	public class Upload : Transfer
	{
		private WebHeaderCollection responseHeaders;

		public Upload(string url, string file)
			: base(url, file)
		{
		}

		/// <summary>
		/// The headers the server answered with, or null before an answer came.
		/// </summary>
		public WebHeaderCollection ResponseHeaders
		{
			get { return responseHeaders; }
		}

		protected override void Run(WebClient client)
		{
			responseHeaders = null;
			client.UploadFile(Url, File);
			responseHeaders = client.ResponseHeaders;
		}
	}
}
