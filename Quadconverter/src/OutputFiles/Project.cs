/*
 * Writes the transfer result as XML under the given root: the global status as its byte value,
 * then one msg element per entry in Logger.Failures. The content goes to a temporary file first,
 * and only after the writer is closed does it replace the final log.
 */
using System.Text;
using System.IO;
using System.Xml;
using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
	/// <summary>
	/// Contains global informations about project and status.
	/// </summary>
	public class Project
	{
		/// <summary>
		/// Gets or sets the global status of action. (Project)
		/// </summary>
		/// <value>The global status.</value>
		public static Status GlobalStatus { get; internal set; }

		public const string StatusLogBasePath = @"\quadconfig\transfer\";
		private const string LogFile = @"\quadconfig\transfer\transfer.log";
		private const string LogFileTemporary = @"\quadconfig\transfer\transfer_.log";

		public static void WriteStatus(string path)
		{
			string destFile = path + LogFile;
			string destTempFile = path + LogFileTemporary;
			if (File.Exists(destFile))
			{
				FileIO.Delete(destTempFile);
			}
			
			XmlWriterSettings settings = new XmlWriterSettings();
			// Code page 28591 is ISO-8859-1 (Latin-1).
			settings.Encoding = Encoding.GetEncoding(28591);
			using (XmlWriter writer = XmlWriter.Create(destTempFile, settings))
			{
				writer.WriteStartElement("transfer");
				writer.WriteStartElement("state");
				// Written as a number: OK is 0, Warnings 1, Errors 2.
				writer.WriteString(((byte)GlobalStatus).ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("msgs");
				foreach (string[] failure in Logger.Failures)
				{
					writer.WriteStartElement("msg");
					writer.WriteAttributeString("type", failure[0]);
					writer.WriteAttributeString("key", failure[1]);
					writer.WriteAttributeString("itemtype", failure[2]);
					writer.WriteAttributeString("id", failure[3]);
					// Each failure is an array of at least five strings; the optional fifth
					// becomes the opt attribute only when it is non-empty.
					if (failure[4] != "")
					{
						writer.WriteAttributeString("opt", failure[4]);
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.Flush();
			}
			FileIO.Delete(destFile);
			FileIO.MoveFile(destTempFile, destFile);
		}

		public enum Status : byte
		{
			OK,
			Warnings,
			Errors
		}
	}
}
