/*
 * Collects plugin packages from a data directory, matches them with the plugin instances read from
 * project XML, and copies the files they need into the output upload tree, registering each copied
 * path in Systems.Files. Availables holds every discovered plugin, and AddInstance accepts an
 * instance only when its parent ID is found there, so ReadPluginsPath has to run before Read.
 * SetPlugins then puts each available plugin that has at least one instance into ProjectPlugins,
 * which CopyContent and Write both iterate. ReadCOs merges each linked instance's user-group bits
 * into maps keyed by object ID, some held here and some on Converter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
	public static class Plugins
	{
		/// <summary>
		/// Root of the per-plugin folders; each plugin's files sit in basePath plus its ID, the
		/// same folder that CopyDesignsAndIcons and the common-file evaluations build inline from
		/// Program.PluginPath.
		/// </summary>
		private static string basePath = Path.Combine(Program.PluginPath, @"data\");
		private const string PluginsDir = @"hsupload\quad\plugins\";
		private const string AssemblyDir = @"hsupload\quad\plugins\assembly";
		private const string LanguageDir = @"hsupload\quad\plugins\language";
		private const string QuadPluginFile = @"\hsupload\quad\client\quad_plugin.xml";

		static Plugins()
		{
			Availables = new List<Plugin>();
			ProjectPlugins = new List<Plugin>();
			Instances = new List<PluginInstance>();
		}

		/// <summary>
		/// Every plugin found on disk, whether or not the project uses it.
		/// </summary>
		public static ICollection<Plugin> Availables { get; private set; }

		/// <summary>
		/// Filled only by SetPlugins, which appends without clearing the list first.
		/// </summary>
		public static IList<Plugin> ProjectPlugins { get; private set; }

		public static IList<PluginInstance> Instances { get; private set; }

		/// <summary>
		/// Key is the link ID from links.xml, for archives archive * 100 + column. The value is the
		/// OR of the user-group bits of every instance linked to that key.
		/// </summary>
		internal static Dictionary<long, ulong> ArchivesToUserGroups { get; private set; }

		internal static Dictionary<long, ulong> MessagesToUserGroups { get; private set; }

		internal static Dictionary<long, ulong> CameraArchivesToUserGroups { get; private set; }

		/// <summary>
		/// Each subdirectory of dataPath becomes one plugin whose ID is the directory's last path
		/// segment, so ".../data/dimmer" yields ID "dimmer". A missing path or a path with no
		/// subdirectories only logs a warning.
		/// </summary>
		public static void ReadPluginsPath(string dataPath)
		{
			if (Directory.Exists(dataPath))
			{
				var dirs = Directory.GetDirectories(dataPath);
				for (var i = 0; i < dirs.Length; i++)
				{
					if (dirs[i].CompareTo(".") != 0 && dirs[i].CompareTo("..") != 0)
					{
						var path = Path.Combine(dataPath, dirs[i]);
						var pathParts = dirs[i].Split(Path.DirectorySeparatorChar);
						var id = pathParts[pathParts.Length - 1];
						AddPlugin(path, id);
					}
				}
				
				if (dirs.Length == 0)
				{
					Logger.LogError("Keine plugins gefunden in Pfad: " + dataPath, Logger.ErrorType.Warning, "kwplunopat", Logger.ItemType.None, 0);
				}
			}
			else
			{
				Logger.LogError("Pluginspfad wurde nicht gefunden (" + dataPath + ")", Logger.ErrorType.Warning, "kwplupatnf", Logger.ItemType.None, 0);
			}
		}

		public static void SetPlugins()
		{
			foreach (var plugin in Availables)
			{
				// Reference comparison with the Plugin object that AddInstance assigned, so only
				// instances that passed AddInstance count.
				if (Instances.Any(x => x.ParentPlugin == plugin))
				{
					ProjectPlugins.Add(plugin);
				}
			}
		}

		private static void AddPlugin(string path, string id)
		{
			var plugin = Plugin.Create(path, id);
			Availables.Add(plugin);
		}

		/// <summary>
		/// An instance whose parent ID matches no available plugin is logged as fatal and dropped,
		/// so it is neither copied nor written.
		/// </summary>
		private static void AddInstance(PluginInstance instance)
		{
			var plugin = Plugin.GetPluginByID(instance.Parent, Availables);
			if (plugin != null)
			{
				instance.ParentPlugin = plugin;
				Instances.Add(instance);
			}
			else
			{
				Logger.LogError("Plugin '" + instance.Parent + "' not found.", Logger.ErrorType.Fatal, "kfplupanf", Logger.ItemType.PluginInstance, instance.ID);
			}
		}

		/// <summary>
		/// Iterates ProjectPlugins, so SetPlugins must have run first or no plugin files are
		/// copied.
		/// </summary>
		internal static void CopyContent()
		{
			ProcessPlugins();
			ProcessPluginInstances();
		}

		private static void ProcessPlugins()
		{
			foreach (var plugin in ProjectPlugins)
			{
				var path = Path.Combine(basePath, plugin.ID);
				CopyAssembly(plugin, path);
				CopyLanguageResource(plugin, path);
				// Must come before CommonIconsEvaluation, because the icon zips it finds set
				// IconSource, which that method reads.
				CopyDesignsAndIcons(plugin);
				CommonIconsEvaluation(plugin);
				CommonComponentsEvaluation(plugin);
			}
		}

		private static void CopyAssembly(Plugin plugin, string path)
		{
			// Plugins with a MasterID get no assembly of their own. A missing DLL is logged as
			// fatal, but the remaining copies still run.
			if (string.IsNullOrEmpty(plugin.MasterID))
			{
				var clientFile = plugin.ID + "_client.dll";
				var target = Path.Combine(Program.OutputPath, AssemblyDir);
				target = Path.Combine(target, clientFile);
				var source = Path.Combine(path, clientFile);
				
				if (File.Exists(source))
				{
					CopyAndRegisterFile(target, source);
				}
				else
				{
					Logger.LogError("Assembly '" + source + "' not found.", Logger.ErrorType.Fatal, "kfasnf", Logger.ItemType.Plugin, plugin.ID);
				}
			}
		}

		private static void CopyLanguageResource(Plugin plugin, string path)
		{
			const string fileName = "_lang.xml";
			var languageFile = plugin.ID + fileName;
			var target = Path.Combine(Program.OutputPath, LanguageDir);
			target = Path.Combine(target, languageFile);
			var source = Path.Combine(path, languageFile);
				
			// The language file is optional; when it is absent nothing is copied or logged.
			if (File.Exists(source))
			{
				CopyAndRegisterFile(target, source);
			}
		}

		private static void CopyDesignsAndIcons(Plugin plugin)
		{
			const string designFileName = "_design.xml";
			const string iconsFileName = "_icons.zip";

			// Each row pairs a source file name with its target subfolder; row index 1 is the
			// icons archive, which the i == 1 test below relies on.
			var fileList = new string[][]
			{
				new string[] { plugin.ID + designFileName, @"\design" },
				new string[] { plugin.ID + iconsFileName, @"\icons" }
			};
			// For ID "x" and design "design_2", the icons row copies data\x\design_2\x_icons.zip
			// to plugins\design_2\icons\x_icons.zip under the output path.
			foreach (var design in Design.Designs)
			{
				var i = 0;
				foreach (var fileItem in fileList)
				{
					var targetFile = fileItem[0];
					var designDir = fileItem[1];
					var source = Path.Combine(Program.PluginPath, @"data\" + plugin.ID + @"\" + design);
					source = Path.Combine(source, targetFile);
					var target = Path.Combine(Program.OutputPath, PluginsDir);
					target = Path.Combine(target, design + designDir);
					target = Path.Combine(target, targetFile);
					if (File.Exists(source))
					{
						CopyAndRegisterFile(target, source);
						if (i == 1)
						{
							IconSourceInitialization(plugin, design);
							plugin.HasIconsZip = true;
						}
					}
					i++;
				}
			}
		}

		/// <summary>
		/// Only the first design that supplies an icons zip decides the source, because any value
		/// other than None returns early: design_0 gives Common, any other design gives Design.
		/// </summary>
		private static void IconSourceInitialization(Plugin plugin, string design)
		{
			const string design_0 = "design_0";
			var iconSource = plugin.IconSource;
			if (iconSource != Plugin.GraphicsSource.None) return;
			
			switch (design)
			{
				case design_0:
					plugin.IconSource = Plugin.GraphicsSource.Common;
					break;
				default:
					plugin.IconSource = Plugin.GraphicsSource.Design;
					break;
			}
		}

		/// <summary>
		/// Common and Mixed plugins are left unchanged. For None or Design, a design_0
		/// *_icons.xaml.zip is copied once; after a copy, Design becomes Mixed and None becomes
		/// Common.
		/// </summary>
		private static void CommonIconsEvaluation(Plugin plugin)
		{
			const string iconsZip = "_icons.xaml.zip";
			const string design_0 = "design_0";
			const string icons = @"icons\";

			var iconSource = plugin.IconSource;
			switch (iconSource)
			{
				case Plugin.GraphicsSource.None:
				case Plugin.GraphicsSource.Design:
					var source = Path.Combine(Program.PluginPath, @"data\" + plugin.ID + @"\" + design_0 + @"\" + plugin.ID + iconsZip);
					if (File.Exists(source))
					{
						var target = Path.Combine(Program.OutputPath, PluginsDir + "design_0" + @"\" + icons + plugin.ID + iconsZip);
						// When the target already exists, the file is neither copied nor
						// registered and IconSource stays as it is, but HasIconsZip is still set.
						if (!File.Exists(target))
						{
							CopyAndRegisterFile(target, source);
							plugin.IconSource = plugin.IconSource == Plugin.GraphicsSource.Design ? Plugin.GraphicsSource.Mixed : Plugin.GraphicsSource.Common; 
						}
						plugin.HasIconsZip = true;
					}
					break;
			}
		}

		private static void CommonComponentsEvaluation(Plugin plugin)
		{
			const string componentsZip = "_components.xaml.zip";
			const string design_0 = "design_0";
			const string design = @"design\";

			var source = Path.Combine(Program.PluginPath, @"data\" + plugin.ID + @"\" + design_0 + @"\" + plugin.ID + componentsZip);
			if (File.Exists(source))
			{
				var target = Path.Combine(Program.OutputPath, PluginsDir + "design_0" + @"\" + design + plugin.ID + componentsZip);
				if (!File.Exists(target))
				{
					CopyAndRegisterFile(target, source);
				}
				// Set whenever the source archive exists, even when the copy was skipped because
				// the target was already present.
				plugin.UseComponents = true;
			}
		}

		private static void ProcessPluginInstances()
		{
			string target;
			string source;
			foreach (var instance in Instances)
			{
				target = Path.Combine(Program.OutputPath, @"hsupload\quad\plugins\project\" + instance.ParentPlugin.ID + "_" + instance.ID + ".xml");
				source = Path.Combine(Program.OutputPath, @"quadconfig\plugins\" + instance.ParentPlugin.ID + "_" + instance.ID + ".xml");
				if (System.IO.File.Exists(source))
				{
					instance.HasConfiguration = true;
					CopyAndRegisterFile(target, source);
				}
			}
		}

		/// <summary>
		/// Creates the target directory if needed and overwrites an existing file. The registered
		/// path is relative to OutputPath with backslashes, so C:\out\hsupload\x.dll is registered
		/// as \hsupload\x.dll.
		/// </summary>
		private static void CopyAndRegisterFile(string target, string source)
		{
			FileIO.CheckDirectory(target);
			File.Copy(source, target, true);
			Systems.Files.Add(target.Replace(Program.OutputPath, "").Replace('/', '\\'));
		}

		internal static void Read(XmlReader xml)
		{
			xml.MoveToContent();
			// Every "plugin" element below the root becomes an instance, at any depth; all other
			// elements are ignored.
			while (xml.Read())
			{
				switch (xml.NodeType)
				{
					case XmlNodeType.Element:
						switch (xml.Name)
						{
							case "plugin":
								// reading plugin instances
								var instance = PluginInstance.Create(xml);
								AddInstance(instance);
								break;
						}
						break;
				}
			}
		}
		
		internal static void Write()
		{
			Write(Program.OutputPath + QuadPluginFile);
			// Registered with a leading backslash, in the same form CopyAndRegisterFile produces.
			Systems.Files.Add(QuadPluginFile);
		}

		private static void Write(string file)
		{
			using (XmlTextWriter writer = new XmlTextWriter(file, System.Text.Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("plugins");

				//class settings
				writer.WriteStartElement("classes");
				// Plugin classes are written before instances, each under its own wrapper element.
				foreach (var plugin in ProjectPlugins)
				{
					plugin.Write(writer);
				}
				writer.WriteEndElement();  // of classes

				//instance settings
				writer.WriteStartElement("instances");
				foreach (var instance in Instances)
				{
					instance.Write(writer);
				}
				writer.WriteEndElement();  // of instances

				writer.WriteEndElement();	// of plugins
			}
		}

		/// <summary>
		/// The three local maps are recreated on each call, so earlier contents are lost and they
		/// stay empty when links.xml is missing; the Converter maps are only added to. Instances
		/// must already be read.
		/// </summary>
		internal static void ReadCOs()
		{
			var links = Path.Combine(Program.OutputPath, @"quadconfig\plugins\links.xml");
			ArchivesToUserGroups = new Dictionary<long, ulong>();
			MessagesToUserGroups = new Dictionary<long, ulong>();
			CameraArchivesToUserGroups = new Dictionary<long, ulong>();
			if (File.Exists(links))
			{
				using (XmlReader xml = XmlReader.Create(links))
				{
					xml.MoveToContent();
					if (!xml.IsEmptyElement)
					{
						while (xml.Read())
						{
							if (xml.NodeType == XmlNodeType.Element)
							{
								switch (xml.Name)
								{
									case "link":
										var pluginId = 0L;
										var coID = 0L;
										// An attribute that is missing or not a number leaves the
										// ID at 0.
										long.TryParse(xml.GetAttribute("plugin_id"), out pluginId);
										long.TryParse(xml.GetAttribute("id"), out coID);

										var type = xml.GetAttribute("type");
										var instance = PluginInstance.GetPluginInstanceByID(pluginId, Instances);
										// A link to an unknown instance is skipped without
										// logging, and so is any type not listed below.
										if (instance != null)
										{
											switch (type)
											{
												// These types are keyed by the external ID that
												// Converter.InternalToExternalCOs gives for the
												// internal ID; an ID with no mapping logs a mapping
												// error.
												case "911001":
												case "11001":
												case "11002":
													if (Converter.InternalToExternalCOs.ContainsKey(coID) && instance != null)
													{
														var externalId = Converter.InternalToExternalCOs[coID];
														if (Converter.COsToUsergroups.ContainsKey(externalId))
														{
															Converter.COsToUsergroups[externalId] |= instance.UserGroups;
														}
														else
														{
															Converter.COsToUsergroups[externalId] = instance.UserGroups;
														}
													}
													else
													{
														Converter.LogCOMappingError(6, Logger.ItemType.PluginInstance, instance.ID, coID);
													}
													break;
												case "16201": //partial mapping (column scope)
													// For example, coID 1203 gives archive 12, column 3,
													// which is accepted when archive 12 has at least 3
													// columns. The full coID stays the key.
													var archiveId = coID / 100;
													var columnId = coID % 100;
													if (Converter.InternalArchivesToColumns.ContainsKey(archiveId) && columnId <= Converter.InternalArchivesToColumns[archiveId])
													{
														if (ArchivesToUserGroups.ContainsKey(coID))
														{
															ArchivesToUserGroups[coID] |= instance.UserGroups;
														}
														else
														{
															ArchivesToUserGroups[coID] = instance.UserGroups;
														}
													}
													else
													{
														Logger.LogError("Konnte Archivspalte " + columnId + " von Archiv " + archiveId + " nicht finden.", Logger.ErrorType.Fatal, "kfarcnf", Logger.ItemType.Archive, instance.ID);
													}
													break;
												case "16300":
													if (MessagesToUserGroups.ContainsKey(coID))
													{
														MessagesToUserGroups[coID] |= instance.UserGroups;
													}
													else
													{
														MessagesToUserGroups[coID] = instance.UserGroups;
													}
													break;
												case "16100":
													// The camera archive is recorded even when it is
													// unknown; the fatal error is logged after the entry
													// is stored.
													if (CameraArchivesToUserGroups.ContainsKey(coID))
													{
														CameraArchivesToUserGroups[coID] |= instance.UserGroups;
													}
													else
													{
														CameraArchivesToUserGroups[coID] = instance.UserGroups;
													}
													if (!Converter.InternalToExternalCamArchives.ContainsKey(coID))
													{
														Logger.LogError("Konnte Kameraarchiv " + coID + " nicht finden.", Logger.ErrorType.Fatal, "kfcanf2", Logger.ItemType.MsgArchive, instance.ID);
													}
													break;
												case "19001":
													// Scenes and sequences are keyed directly by coID,
													// without an existence check.
													if (Converter.ScenesToUsergroups.ContainsKey(coID))
													{
														Converter.ScenesToUsergroups[coID] |= instance.UserGroups;
													}
													else
													{
														Converter.ScenesToUsergroups[coID] = instance.UserGroups;
													}
													break;
												case "19101":
													if (Converter.SequencesToUsergroups.ContainsKey(coID))
													{
														Converter.SequencesToUsergroups[coID] |= instance.UserGroups;
													}
													else
													{
														Converter.SequencesToUsergroups[coID] = instance.UserGroups;
													}
													break;
											}
										}
										break;
								}
							}
						}
					}
				}
			}
		}
	}
}
