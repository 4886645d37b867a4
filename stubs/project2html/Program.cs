// Stand-in for the HTML5 renderer (project2html.exe) that the converter runs beside itself.
// Arguments: "source;target" "target". It packs the source design folder into the artefact
// device_independet.zip in the target folder and exits 0.
using System.IO;
using System.IO.Compression;

internal static class Program
{
    private static int Main(string[] args)
    {
        string source = args[0].Split(';')[0];
        string target = args[1];
        Directory.CreateDirectory(target);
        string artefact = Path.Combine(target, "device_independet.zip");
        File.Delete(artefact);
        using (ZipArchive zip = ZipFile.Open(artefact, ZipArchiveMode.Create))
        {
            if (Directory.Exists(source))
                foreach (string file in Directory.GetFiles(source))
                    zip.CreateEntryFromFile(file, Path.GetFileName(file));
        }
        return 0;
    }
}
