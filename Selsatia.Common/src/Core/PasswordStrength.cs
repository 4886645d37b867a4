/*
 * Ranks passwords from Invalid (0) up to Strong (3), stored as bytes.
 */
namespace Selsatia.Common.Core
{
	public enum PasswordStrength : byte
	{
		Invalid = 0,
		Weak = 1,
		Fair = 2,
		Strong = 3,
	}
}
