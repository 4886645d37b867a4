/*
 * Defines a byte-backed enumeration of two brand values, numbered 0 and 1.
 */
namespace Selsatia.Common
{
	public enum Brand : byte
	{
		Selsatia = 0,
		Feller = 1,
	}
}
