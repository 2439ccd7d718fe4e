// The analyzer's class cache and the console that the host uses are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiroTro.Tests;

/// <summary>
/// Copies the sample project (Sample/Tienda) to a new temporary folder, so that each test scans
/// and writes its own copy.
/// </summary>
internal static class SampleProject
{
    public static string Copy()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "Sample", "Tienda");
        string target = Directory.CreateTempSubdirectory("tienda").FullName;
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string destination = Path.Combine(target, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            File.Copy(file, destination);
        }
        return Path.Combine(target, "Tienda.csproj");
    }
}
