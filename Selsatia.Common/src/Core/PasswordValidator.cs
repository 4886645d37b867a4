using System.Linq;

namespace Selsatia.Common.Core
{
	/// <summary>
	/// Invalid when empty, shorter than MinimumLength or holding the account name (ignoring case);
	/// else Weak, Fair or Strong as it mixes up to two, three or all four of lower case, upper case,
	/// digits and other characters.
	/// </summary>
	public class PasswordValidator : IPasswordValidator
	{
		public const int MinimumLength = 8;

		public PasswordStrength Validate(string password, string account = null)
		{
			if (string.IsNullOrEmpty(password) || password.Length < MinimumLength)
				return PasswordStrength.Invalid;
			if (!string.IsNullOrEmpty(account) && password.ToLowerInvariant().Contains(account.ToLowerInvariant()))
				return PasswordStrength.Invalid;

			int classes = (password.Any(char.IsLower) ? 1 : 0) + (password.Any(char.IsUpper) ? 1 : 0)
				+ (password.Any(char.IsDigit) ? 1 : 0) + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
			if (classes == 4)
				return PasswordStrength.Strong;
			return classes == 3 ? PasswordStrength.Fair : PasswordStrength.Weak;
		}
	}
}
