/*
 * Static file helpers: reading inputs relative to Program.ProjectPath, writing outputs relative to
 * Program.OutputPath, copying, moving, deleting and merging zip archives. Copy, move and delete
 * failures are caught and logged as fatal errors instead of thrown, so callers carry on after
 * them. Text is ASCII unless a caller passes another encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using ICSharpCode.SharpZipLib.Zip;
using Selsatia.Common.IO;

namespace Quadconverter
{
    public static class FileIO
    {
        public const int BufferSize = 4096;
        private static readonly Encoding Encoding = Encoding.ASCII;

        /// <summary>
        /// Creates the parent directory of a file path, not the path itself, which is why callers
        /// pass the target file name.
        /// </summary>
        public static void CheckDirectory(string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        public static void CopyFile(string source, string target)
        {
            CheckDirectory(target);
            try
            {
                // Overwrites an existing target.
                File.Copy(source, target, true);
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("File [{1} -> {2}] copy error.{0}{3}", Environment.NewLine, source, target, e.Message),
                                Logger.ErrorType.Fatal, "error.project.save", Logger.ItemType.None, 0);
            }
        }

        public static void MoveFile(string source, string target)
        {
            CheckDirectory(target);
            try
            {
                // File.Move throws when the target already exists; that ends up in the log.
                File.Move(source, target);
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("File [{1} -> {2}] move error.{0}{3}", Environment.NewLine, source, target, e.Message),
                                Logger.ErrorType.Fatal, "error.project.save", Logger.ItemType.None, 0);
            }
        }

        public static void Delete(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("File [{1}] deletion error.{0}{2}", Environment.NewLine, file, e.Message),
                                Logger.ErrorType.Fatal, "error.project.save", Logger.ItemType.None, 0);
            }
        }

        /// <summary>
        /// Deletes the whole HSUpload tree recursively, files included.
        /// </summary>
        public static void ClearHSUpload()
        {
            try
            {
                if (Directory.Exists(Program.HSUpload))
                    Directory.Delete(Program.HSUpload, true);
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format("Directory [{1}] deletion error.{0}{2}" , Environment.NewLine, Program.HSUpload, e.Message),
                                Logger.ErrorType.Fatal, "error.project.save", Logger.ItemType.None, 0);
            }
        }

        public static ICollection<string> ReadFromFile(string file)
        {
            string fullyQualified = Program.ProjectPath + file;
            Logger.LogInfo("READ file: " + fullyQualified);
            // A missing input gives an empty list, so callers see no rows instead of an exception.
            if (!File.Exists(fullyQualified))
                return new List<string>();
            return new List<string>(File.ReadAllLines(fullyQualified, Encoding));
        }

        public static void WriteToFile(ICollection<string> content, string file)
        {
            WriteToFile(content, file, Encoding);
        }

        public static void WriteToFile(ICollection<string> content, string file, Encoding encoding)
        {
            string fullyQualified = Program.OutputPath + file;
            Logger.LogInfo("WRITE file: " + fullyQualified);
            CheckDirectory(fullyQualified);
            // Lines are joined with the platform newline and one more is appended, so an empty
            // collection writes a single newline.
            File.WriteAllText(fullyQualified, String.Join(Environment.NewLine, content.ToArray()) + Environment.NewLine, encoding);
        }

        /// <summary>
        /// Copies entries from each source zip, in order, into one new zip under
        /// Program.OutputPath; source paths are used as given. When two sources hold the same entry
        /// name the first one wins and later ones are skipped unread. Returns the names written.
        /// </summary>
        public static HashSet<string> MergeArchives(ICollection<string> sources, string target)
        {
            HashSet<string> names = new HashSet<string>();

            byte[] buffer = new byte[BufferSize];
            int length = 0;

            CheckDirectory(Program.OutputPath + target);
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Program.OutputPath + target)))
            {
                zip.SetLevel(9);
                
                foreach (string source in sources)
                {
                    Logger.LogInfo("MERGE '" + source + "' to '" + target + "'");
                    using (ZipInputStream input = new ZipInputStream(File.OpenRead(source)))
                    {
                        ZipEntry entry = null;
                        while ((entry = input.GetNextEntry()) != null)
                        {
                            // HashSet.Add returns false for a name already written.
                            if (names.Add(entry.Name))
                            {
                                zip.PutNextEntry(new ZipEntry(entry.Name) { DateTime = entry.DateTime });

                                // Streams the entry in BufferSize chunks until the input reports
                                // no more bytes.
                                while ((length = input.Read(buffer, 0, buffer.Length)) > 0)
                                    zip.Write(buffer, 0, length);
                            }
                        }
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Returns null when FileUtils.TryOpen yields no stream, so callers must check before
        /// writing.
        /// </summary>
        public static StreamWriter TryCreate(string file, int maximumAttempts, int attemptWaitMilliseconds)
        {
            StreamWriter writer = null;
            FileStream stream = FileUtils.TryOpen(file, FileMode.Create, FileAccess.Write, FileShare.None,
                                                  maximumAttempts, attemptWaitMilliseconds);
            if (stream != null)
                writer = new StreamWriter(stream);
            return writer;
        }
    }
}
