/*
 * Copies the public folder tree to hsupload\quad\public under the output path and records each
 * copied file in Systems.PublicFiles. Recursion goes only into subfolders that
 * Design.UseDesign.IsSelected accepts, while an unused design_0 contributes only its *.xaml.zip
 * files. The client package files and the net35 folder are copied only when UploadQuadClient is
 * set. A failure on any file or folder is logged as fatal and scanning continues.
 */
using System;
using System.IO;
using System.Linq;

namespace Quadconverter.OutputFiles
{
	internal static class Public
	{
		static Public()
		{
			QuadClientPackageNames = new string[] { "qcclient.zip", "qcfiles.txt" };
		}

		public static bool UploadQuadClient { get; internal set; }

		public static void ScanFolder()
		{
			ScanFolders(Program.PublicPath);
		}

		private static void ScanFolders(string folder)
		{
			Logger.LogInfo("ScanFolder: " + folder);
			DirectoryInfo dirInfo = null;
			try
			{
				dirInfo = new DirectoryInfo(folder);
				var files = dirInfo.GetFiles();
				foreach (FileInfo fi in files)
				{
					try
					{
						// The package names are checked at every folder level, not only at the
						// top.
						if (Public.UploadQuadClient || !Public.QuadClientPackageNames.Contains(fi.Name))
							Process(fi);
					}
					catch (Exception ex)
					{
						Logger.LogError("Public.ScanFolder.fi:\n" + ex.ToString(), Logger.ErrorType.Fatal, "public", Logger.ItemType.None, fi.FullName);
					}
				}
				var directories = dirInfo.GetDirectories();
				foreach(DirectoryInfo d in directories)
				{	
					try
					{
						// When design 0 is not in use, design_0 still supplies its common XAML
						// archives but nothing else.
						if (d.Name == "design_0" && !Design.UseDesign[0])
						{
							ScanCommonFolder(d.FullName);
						}
						else if (Design.UseDesign.IsSelected(d.Name))
						{
							ScanFolders(d.FullName);
						}
						// The net35 files are copied without recursion, in addition to any scan of
						// that folder above.
						if (Public.UploadQuadClient && d.Name == "net35")
						{
							var files35 = d.GetFiles();
							foreach (FileInfo fi in files35)
							{
								try
								{
									Process(fi);
								}
								catch (Exception ex)
								{
									Logger.LogError("Public.ScanFolder.fi:\n" + ex.ToString(), Logger.ErrorType.Fatal, "public/net35", Logger.ItemType.None, fi.FullName);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Logger.LogError("Public.ScanFolder.d:\n" + ex.ToString(), Logger.ErrorType.Fatal, "public", Logger.ItemType.None, d.FullName);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogError("Public.ScanFolder.di:\n" + ex.ToString(), Logger.ErrorType.Fatal, "public", Logger.ItemType.None, dirInfo != null ? dirInfo.FullName : folder);
			}
		}

		private static void ScanCommonFolder(string folder)
		{
			Logger.LogInfo("ScanFolder: " + folder);
			DirectoryInfo dirInfo = new DirectoryInfo(folder);
			FileInfo[] files = dirInfo.GetFiles("*.xaml.zip");
			foreach (FileInfo fi in files)
			{
				try
				{
					Process(fi);
				}
				catch (Exception ex)
				{
					Logger.LogError("Public.ScanCommonFolder.fi:\n" + ex.ToString(), Logger.ErrorType.Fatal, "public", Logger.ItemType.None, fi.FullName);
				}
			}
		}

		private static void Process(FileInfo fi)
		{
			// With PublicPath C:\pub, C:\pub\design_1\a.png is copied to
			// <output>\hsupload\quad\public\design_1\a.png and registered as
			// quad\public\design_1\a.png.
			var target = Program.OutputPath + @"\hsupload\quad\public" + fi.FullName.Replace(Program.PublicPath, "");
			FileIO.CheckDirectory(target);
			fi.CopyTo(target, true);
			Systems.PublicFiles.Add(@"quad\public" + fi.FullName.Replace(Program.PublicPath, ""));
		}

		private static readonly string[] QuadClientPackageNames;
	}
}
