/*
 * Opens a file, sleeping and retrying while the open fails on a sharing or lock violation, and
 * returns null after too many such failures.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Selsatia.Common.IO
{
	public static class FileUtils
	{
		public const int ERROR_SHARING_VIOLATION = 32;
		public const int ERROR_LOCK_VIOLATION = 33;

		public static FileStream TryOpen(string file, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, int maximumAttempts, int attemptWaitMilliseconds)
		{
			FileStream stream = null;
			int attempt = 0;
			while (true)
			{
				try
				{
					stream = File.Open(file, fileMode, fileAccess, fileShare);
				}
				catch (IOException ioex)
				{
					// Keeps the low 16 bits of the HRESULT, the Win32 error code, so 0x80070020
					// gives 32.
					int hr = Marshal.GetHRForException(ioex) & ((1 << 16) - 1);
					if (hr == ERROR_SHARING_VIOLATION || hr == ERROR_LOCK_VIOLATION)
					{
						attempt++;
						// With maximumAttempts 3, up to four opens and three sleeps occur before
						// null is returned.
						if (attempt > maximumAttempts)
						{
							stream = null;
							break;
						}

						Thread.Sleep(attemptWaitMilliseconds);
					}
					else
						throw ioex; // unexpected error, rethrow
					continue;
				}
				break;
			}
			return stream;
		}
	}
}
