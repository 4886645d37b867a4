/*
 * Writes the converted project only in Submit mode, running every output step of WriteProject in
 * one fixed order that ends with registration.
 */
using Quadconverter.OutputFiles;


namespace Quadconverter
{
    public static class Writer
    {
        internal static void Write()
        {
            // In any other mode nothing is written.
            if ((Program.Mode == Mode.Submit))
            {
                WriteProject();
            }
        }



        private static void WriteProject()
        {
            FileIO.ClearHSUpload();

            Systems.Write();

            // Copy designfiles
            Client.MergeIcons(Templates.ProjectTemplates);

            // Icons are merged from the same project template list before the templates
            // themselves. That list is complete only after every Device.Read has run.
            Templates.MergeTemplates(Templates.ProjectTemplates);

            // Create directories
            Client.WriteProject(BuildingStructure.RootFloors);

            Client.MergeLanguageResources(Templates.ProjectTemplates);

            Client.CopyDesignContent();

            Client.CopyXamlComponents();

            // Copy external plugins to Transfer.gp
            Plugins.CopyContent();

            // The Plugins must be XML-Writetn
            Plugins.Write();

            // Public Sites scannen
            Public.ScanFolder();

            // C-Cemp scripts
            CTemp.write_timer_txt();
            CTemp.write_logic_xml();

            // HTML5
            Html5Processor.Run();

            // Register the project
            Systems.Register();
        }
    }
}
