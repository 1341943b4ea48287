/*
 * Plain holder pairing a Request with isDone and fromCache flags, both starting false.
 */
using LitJson;

namespace HTTP
{
	public class DiskCacheOperation
	{
		public bool isDone = false;
		public bool fromCache = false;
		public Request request;
	}
}
