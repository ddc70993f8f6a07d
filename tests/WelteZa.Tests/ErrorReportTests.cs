/*
 * Checks that a logged error reaches the log files copied for an error report. It also checks that
 * the exception window's copy command is enabled only by real error text.
 */
using WelteZa.Common.ExceptionHandler;
using WelteZa.Logger;

namespace WelteZa.Tests;

public class ErrorReportTests
{
    [Fact]
    public void LoggedErrorIsInTheCopyOfTheLogs()
    {
        LogFactory.GetLogger<ErrorReportTests>().Error("boom");
        // Flushing first makes sure the entry is written before the folder is copied.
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
        // Setting the same text again raises no second change, so the count stays at 1. Blank text
        // counted as no text.
        model.ExMessage = "System.Exception: boom";
        Assert.Equal(1, changes);
    }
}
