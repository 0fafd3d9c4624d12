/*
 * Checks the global logger, giving each test a new temporary log file: each line starts with its
 * level letter, exceptions carry their stack trace, levels are filtered by bits, and a full file
 * is renamed with an .old suffix.
 */
using System;
using System.IO;
using CYLEFEN.Utils;
using Xunit;

public class LoggerTests
{
    // Points the log at a new file and returns its path.
    public static string NewLog()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
        Logger.GetGlobalLogger().SetLogFile(path);
        return path;
    }

    [Fact]
    public void LinesCarryTheLetterOfTheirLevelAndExceptionsTheirStackTrace()
    {
        var path = NewLog();
        Logger.Info("an info");
        Logger.Error("an error");
        Logger.Debug("a debug");
        try
        {
            throw new InvalidOperationException("boom");
        }
        catch (Exception e)
        {
            Logger.Exception(e);
        }
        var lines = File.ReadAllLines(path);
        Assert.StartsWith("I ", lines[0]);
        Assert.EndsWith(" an info", lines[0]);
        Assert.StartsWith("E ", lines[1]);
        Assert.StartsWith("  ", lines[2]);
        Assert.StartsWith("! ", lines[3]);
        Assert.Contains("InvalidOperationException: boom", lines[3]);
        // The text after the exception's first line must contain this test's name, which only the
        // stack trace can supply.
        Assert.Contains(nameof(LinesCarryTheLetterOfTheirLevelAndExceptionsTheirStackTrace), File.ReadAllText(path).Substring(lines[3].Length));
    }

    [Fact]
    public void OnlyLevelsWhoseEveryBitIsSetAreKept()
    {
        var path = NewLog();
        var logger = Logger.GetGlobalLogger();
        logger.CurrentLogLevel = Logger.WARNING;
        Logger.Info("kept");
        Logger.Log("dropped", Logger.REST);
        Logger.Critical("dropped");
        logger.CurrentLogLevel = Logger.EXCEPTION;
        Logger.Log("kept too", Logger.WEBDAV_XML);
        Logger.Log("dropped", Logger.GUI);
        var lines = File.ReadAllLines(path);
        Assert.Equal(2, lines.Length);
        Assert.EndsWith(" kept", lines[0]);
        Assert.EndsWith(" kept too", lines[1]);
    }

    [Fact]
    public void PassingTheMaximumSizeRollsTheFileOverToOld()
    {
        var path = NewLog();
        var logger = Logger.GetGlobalLogger();
        // With a limit of 1 and 600-character lines, the roll comes only at the third write: the
        // test expects the first two lines in the .old file and just the third in the new file.
        logger.SetMaxLogSize(1);
        var line = new string('x', 600);
        Logger.Info(line);
        Logger.Info(line);
        Assert.False(File.Exists(path + ".old"));
        Logger.Info("third");
        // The larger limit is set back so that later tests writing through the shared logger do
        // not roll their files.
        logger.SetMaxLogSize(1024);
        Assert.Equal(2, File.ReadAllLines(path + ".old").Length);
        Assert.EndsWith(" third", Assert.Single(File.ReadAllLines(path)));
    }
}
