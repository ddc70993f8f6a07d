using WelteZa.Common.ExceptionHandler;

namespace WelteZa.Tests;

public class FileExtensionTests
{
    [Fact]
    public void CopyDirectoryCopiesTreeMergesAndThrowsOnExistingFile()
    {
        var source = TestFolder.Create();
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        File.WriteAllText(Path.Combine(source, "a.log"), "a");
        File.WriteAllText(Path.Combine(source, "sub", "b.log"), "b");

        var destination = TestFolder.Create();
        File.WriteAllText(Path.Combine(destination, "kept.txt"), "k");

        FileExtension.CopyDirectory(source, destination);

        Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "a.log")));
        Assert.Equal("b", File.ReadAllText(Path.Combine(destination, "sub", "b.log")));
        Assert.True(File.Exists(Path.Combine(destination, "kept.txt")));

        Assert.Throws<IOException>(() => FileExtension.CopyDirectory(source, destination));
    }
}
