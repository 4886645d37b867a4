/*
 * Declares a contract that rates a password, optionally given an account.
 */
namespace Selsatia.Common.Core
{
	public interface IPasswordValidator
	{
		PasswordStrength Validate(string password, string account = null);
	}
}
