
/*
 * Declares a delegate that maps raw bytes to a string.
 */
namespace Qualarel.Api
{
	public delegate string SignString(byte[] data);
}
