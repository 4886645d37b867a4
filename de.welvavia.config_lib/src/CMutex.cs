using System;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.IO;

namespace de.welvavia.config_lib
{
    public class CMutex
	{
		private static object _lockObj = new object();
		private static Mutex _mutex = null;

		public static string CreateKey(string _Tag,string _file)
		{
			// Upper-casing makes the key ignore the case of the file path. Equal tag and path
			// always give the same name.
			return "[QC" + _Tag + "!MUTEX!" + getMd5Hash(_file.ToUpper()).ToUpper() + "]";
		}
			
		public static bool Exist(string _key)
		{
			try
			{
				Mutex.OpenExisting(_key).Close();
				return true;
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				return false;
			}
			catch(Exception e)
			{
				// Errors other than "not found" also report no lock.
				CLog.Error.LogFile(e.Message);
				return false;
			}
		}

		public static bool Create(string _key)
		{
			bool _new = false;
			try
			{
				// Only a new mutex is acquired, once, and kept until Free. If the mutex already
				// existed, its handle is closed and false is returned.
				_mutex = new Mutex(false, _key, out _new);
				if (_new)
				{
					_mutex.WaitOne();
					return true;
				}
				_mutex.Close();
				_mutex = null;
			}
			catch(Exception e)
			{
				CLog.Error.Log("#error.project.lock",e);
				_mutex = null;
			}
			
			return false;
		}

		public static void Free()
		{
			if (_mutex != null)
			{
				// ReleaseMutex must run on the thread that created the mutex, or it throws.
				_mutex.ReleaseMutex();
				_mutex.Close();
				_mutex = null;
			}
		}

		private static string getMd5Hash(string input)
		{
             // Encoding.Default depends on the system code page, so keys for non-ASCII paths can
             // differ between machines.
             MD5 md5Hash = MD5.Create();

			// Convert the input string to a byte array and compute the hash.
			byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}

			// Return the hexadecimal string.
			return sBuilder.ToString();
		}
    }
}
