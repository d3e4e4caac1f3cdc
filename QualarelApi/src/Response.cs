/*
 * Holds a call's status code, message, payload stream and payload length.
 */
using System.IO;

namespace Qualarel.Api
{
	public class Response
	{
		public int code;
		public string message;
		public MemoryStream result;
		public int length;
	}
}
