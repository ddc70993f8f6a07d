using WelteZa.Common.ExceptionHandler;
using WelteZa.Logger;

namespace WelteZa.Tests;

public class ErrorReportTests
{
    [Fact]
    public void LoggedErrorIsInTheCopyOfTheLogs()
    {
        LogFactory.GetLogger<ErrorReportTests>().Error("boom");
        LogFactory.Flush();

        var copy = Path.Combine(TestFolder.Create(), "exceptionFolder");
        FileExtension.CopyDirectory(LogFactory.TryGetCurrentLogsPath(), copy);

        var text = string.Concat(Directory.GetFiles(copy).Select(File.ReadAllText));
        Assert.Contains("ERROR ErrorReportTests - boom", text);
    }

    [Fact]
    public void CopyIsEnabledOnlyWithErrorText()
    {
        var model = new ExceptionHandlerWindowViewModel { ExMessage = " " };
        var changes = 0;
        model.CopyCommand.CanExecuteChanged += (_, _) => changes++;
        Assert.False(model.CopyCommand.CanExecute(null));

        model.ExMessage = "System.Exception: boom";
        Assert.True(model.CopyCommand.CanExecute(null));
        model.ExMessage = "System.Exception: boom";
        Assert.Equal(1, changes);
    }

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
