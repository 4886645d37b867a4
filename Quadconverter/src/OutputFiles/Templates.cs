/*
 * Gathers the available templates from the template data folder and merges the given templates
 * into one client_templates.xml per design. For each design, MergeTemplates opens the output file,
 * adds its path to Systems.Files so that Systems.Register lists it, and writes each template, or
 * each of its sub-templates, through WriteTemplate. WriteTemplate picks the source XML through
 * DetermineSourceXML, which prefers a design-specific copy, and drops the template if that file is
 * missing or fails validation. Write then copies the content of the source root into a new
 * template element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Quadconverter.Datatypes;
using System.Runtime.InteropServices;

namespace Quadconverter.OutputFiles
{
    public static class Templates
    {
        /// <summary>
        /// Both names begin with a backslash, so they are appended straight to a folder path
        /// without adding a separator.
        /// </summary>
        private const string TemplatesFile = "\\client_templates.xml";
        private const string XmlTemplateFile = "\\template.xml";

        /// <summary>
        /// Filled by AddTemplate, one entry per template folder read.
        /// </summary>
        public static ICollection<Template> Availables
        {
            get; private set;
        }

        /// <summary>
        /// Alle von diesem Projekt genutzte Templates. Eine eindeutige Template-ID gefunden in
        /// client_templates.xml trotzdem mehrmals vorkommen. Wird ein Template mehr als einmal 
        /// ausgegeben (default, default_2, default_3, etc.) wird es hier nur einmal angegeben.
        /// </summary>
        public static IList<Template> ProjectTemplates
        {
            get; private set;
        }
        
        static Templates()
        {
            Availables = new List<Template>();
            ProjectTemplates = new List<Template>();
        }

        /// <summary>
        /// Each subdirectory of dataPath counts as one template and takes the last segment of its
        /// path as its ID, so a folder ending in \default gives the ID default.
        /// </summary>
        public static void ReadTemplatesPath(string dataPath)
        {
            if(Directory.Exists(dataPath))
            {
                var folders = Directory.GetDirectories(dataPath);

                for (var i = 0; i < folders.Length; i++)
                {
                    // Wenn der Ordner Name nicht "." oder ".." ist, dann ist es ein Template
                    if (folders[i].CompareTo(".") != 0 && folders[i].CompareTo("..") != 0)
                    {
                        var completePath = Path.Combine(dataPath, folders[i]);
                        // Der Name des Ordners ist der Templatename
                        var templateFolders = folders[i].Split(Path.DirectorySeparatorChar);
                        var templateName = templateFolders[templateFolders.Length - 1];

                        // Füge zur Liste hinzu
                        AddTemplate(completePath, templateName);
                    }
                }

                // An empty folder only raises a warning, and the run goes on with no templates
                // added.
                if (folders.Length == 0)
                {
                    Logger.LogError("Keine Templates gefunden in Pfad: " + dataPath, Logger.ErrorType.Warning, "kwtemnopat", Logger.ItemType.None, 0);
                }
            }
            else
            {
                // A missing templates path is only a warning, not a fatal error.
                Logger.LogError("Templatespfad wurde nicht gefunden (" + dataPath + ")", Logger.ErrorType.Warning, "kwtempatnf", Logger.ItemType.None, 0);
            }
            
        }

        internal static void AddTemplate(string path, string id)
        {
            var template = Template.Create(path, id);
            Availables.Add(template);
        }

        public static void MergeTemplates(ICollection<Template> templates)
        {
            foreach (string designString in Design.Designs)
            {
                Logger.LogInfo("write client_templates for design " + designString);
                var folder = Program.OutputPath + "\\hsupload\\quad\\client\\" + designString;
                FileIO.CheckDirectory(folder);

                var output = "\\hsupload\\quad\\client\\" + designString + TemplatesFile;
                using (var xml = new XmlTextWriter(Program.OutputPath + output, Encoding.UTF8))
                {
                    xml.Formatting = Formatting.Indented;
                    // The path is added before any content is written, so index_fix lists this
                    // file even if no template ends up in it.
                    Systems.Files.Add(output);

                    xml.WriteStartDocument();
                    xml.WriteStartElement("templates");

                    foreach (var template in templates)
                    {
                        // A template with SubTemplates set to 3 is written three times, with
                        // indexes 1, 2 and 3; index 0 marks a template that has no sub-templates.
                        if (template.SubTemplates > 0)
	                    {
                            var templateIndex = 1;
                            for (int i = 0; i < template.SubTemplates; i++)
                            {
                                WriteTemplate(xml, designString, template, templateIndex);
                                templateIndex++;
                            }
	                    }
                        else
                        {
                            WriteTemplate(xml, designString, template, 0);
                        }
                    }

                    xml.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// A missing or invalid source file leaves that template out of the output, and nothing is
        /// logged here.
        /// </summary>
        private static void WriteTemplate(XmlTextWriter xml, string design, Template template, int index)
        {
            // determine source xml
            var path = DetermineSourceXML(design, template, index);

            // brich unnötige ausführungen ab
            if (!File.Exists(path) || !Validator.ValidateXML(path))
                return;

            // schreibe
            Write(xml, path, template, index);
        }

        /// <summary>
        /// Ermittelt die Platzierung von der template.xml datei. Sie Prüft ob das gewünschte
        /// Template ein "Sub-Template" ist und erstellt den Pfad entsprechend.
        /// </summary>
        private static string DetermineSourceXML(string design, Template template, int index)
        {
            string xmlPath = null;

            // For ID default and design dark, index 0 tries data\default\dark\template.xml and
            // then data\default\\template.xml; index 2 tries data\default\dark\template_2.xml and
            // then data\default\\template_2.xml. The fallback path is returned even if it does not
            // exist, because WriteTemplate checks for that.
            if (index < 1) // für keine sub templates
            {
                // Zuerst design-spezifisch suchen
                xmlPath = Program.TemplatePath + "data\\" + template.ID + "\\" + design + XmlTemplateFile;
                if (!File.Exists(xmlPath))
                {
                    xmlPath = Program.TemplatePath + "data\\" + template.ID + "\\" + XmlTemplateFile;
                }
            }
            else
            {
                // Zuerst design-spezifisch suchen
                xmlPath = Program.TemplatePath + "data\\" + template.ID + "\\" + design + "\\template_" + index + ".xml";
                if(!File.Exists(xmlPath))
                {
                    xmlPath = Program.TemplatePath + "data\\" + template.ID + "\\" + "\\template_" + index + ".xml";
                }
                
            }
            return xmlPath;
        }

        private static void Write(XmlTextWriter xml, string sourceXML, Template template, int index)
        {
            // lade sourcexml
            var sourceDoc = new System.Xml.XmlDocument();
            // With no resolver set, Load does not fetch external DTDs or entities that the source
            // file refers to.
            sourceDoc.XmlResolver = null;
            sourceDoc.Load(sourceXML);
            System.Xml.XmlElement root = sourceDoc.DocumentElement;

            xml.WriteStartElement("template");
            
            // Only a top-level template gets the plain InternalID and the encoding attribute
            // copied from the source root. A sub-template gets InternalID_index, such as
            // default_2, and no encoding attribute.
            if (index < 1)
            {
                // aufgrund vorherige Anpassungen an der template.xml müssen den Attributename ergänzt werden
                // bitte aufpassen beim Upgrade von Template_s
                xml.WriteAttributeString("id", template.InternalID);
                var encoding = root.GetAttribute("encoding");
                if (!String.IsNullOrEmpty(encoding))
                {
                    xml.WriteAttributeString("encoding", encoding);
                }
            }
            else
            {
                xml.WriteAttributeString("id", template.InternalID + "_" + index);
            }

            // Copies only the child nodes of the root; the source root's own attributes are not
            // carried over.
            root.WriteContentTo(xml);
      
            xml.WriteEndElement();
            sourceDoc.Clone();
        }
    }
}
