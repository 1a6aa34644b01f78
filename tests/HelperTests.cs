/*
 * Tests the smaller helpers of the core library: the legacy XML writer and reader, drive items
 * built from files and folders, calendar arithmetic, HTTP status checks and query editing,
 * file-size text, log levels, aspect ratios, asynchronous operations and the profiler. Each test
 * either writes a value and reads it back or checks a calculation against worked dates and
 * numbers.
 */
using System.Globalization;
using System.Net;
using System.Xml;
using Nordaria.Core.Common;
using Nordaria.Core.Data.Legacy;
using Nordaria.Core.Datamodel;
using Nordaria.Core.Extensions;
using Nordaria.Core.Logging;
using Data = Nordaria.Core.Data.XmlExtension;

namespace Nordaria.Tests;

public class HelperTests
{
    [Fact]
    public void LegacyXmlHelpersReadWhatTheyWrite()
    {
        var doc = new XmlDocument();
        // Each legacy append call returns the node it was called on, so every value lands as a
        // child of Root.
        doc.AppendElement("Root")
            .AppendValue(42, "Int")
            .AppendValue(true, "Bool")
            .AppendValue(TimeSpan.FromSeconds(1.5), "Span")
            .AppendValue(new byte[] { 1, 2 }, "Binary")
            .AppendDateTime(new DateTime(2026, 12, 14, 10, 30, 0), "Date")
            .AppendValue((long?)null, "Empty")
            .AppendList(["a", "b"], "List");
        var root = doc.ToBytes().ToXmlDocument().DocumentElement;

        Assert.Equal((42, true, 1.5), (root.ReadInt("Int"), root.ReadBool("Bool"), root.ReadTimespan("Span")!.Value.TotalSeconds));
        Assert.Equal(new byte[] { 1, 2 }, root.ReadBinary("Binary"));
        Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0), root.ReadDateTime("Date"));
        Assert.Null(root.ReadNullableLong("Empty"));
        // The Bool element does not hold an integer, so ReadInt falls back to the given default,
        // 7.
        Assert.Equal(7, root.ReadInt("Bool", 7));
        Assert.Equal(["a", "b"], root.ReadList("List", n => n.InnerText));

        var items = new[] { new ZalranorDriveItem(new DirectoryInfo(Path.GetTempPath()), "x") }.SerializeListXml()
            .DeserializeListXml(n => n["Id"].InnerText);
        Assert.Equal(["x"], items);
    }

    [Fact]
    public void DriveItemFromAFileOrFolderSurvivesXml()
    {
        using var dir = new TempDir();
        File.WriteAllText(dir["a.txt"], "hello");
        var modified = new DateTime(2026, 12, 14, 9, 30, 15, DateTimeKind.Utc);
        File.SetLastWriteTimeUtc(dir["a.txt"], modified);

        var file = Data.DeserializeXml<ZalranorDriveItem>(Data.SerializeXml(new ZalranorDriveItem(new FileInfo(dir["a.txt"]), "f1")));
        var folder = Data.DeserializeXml<ZalranorDriveItem>(Data.SerializeXml(new ZalranorDriveItem(new DirectoryInfo(dir.Path), "d1")));

        // The file's size is the five bytes of "hello", and its modification time comes back as
        // the UTC time set on it.
        Assert.Equal(("a.txt", "f1", 5L, true), (file.Name, file.Id, file.Size, file.IsFile));
        Assert.Equal(new DateTimeOffset(modified), file.LastModifiedDateTime);
        // A folder item keeps its Id but has no size and no modification time.
        Assert.Equal(("d1", null, null, true), (folder.Id, folder.Size, folder.LastModifiedDateTime, folder.IsFolder));
    }

    [Fact]
    public void DatesFollowTheIsoWeekAndTheCalendar()
    {
        // An ISO week belongs to the year of its Thursday. 1 January 2021 is a Friday and falls in
        // week 53 of 2020, while Monday 30 December 2024 opens week 1 of 2025.
        Assert.Equal((53, 2020), new DateTime(2021, 1, 1).WeekOfYear());
        Assert.Equal((1, 2025), new DateTime(2024, 12, 30).WeekOfYear());
        Assert.Equal((51, 2026), new DateTime(2026, 12, 14).WeekOfYear());

        var day = new DateTime(2024, 2, 10, 13, 0, 0);
        Assert.Equal(new DateTime(2024, 2, 1), day.FirstDayOfMonth());
        Assert.Equal(new DateTime(2024, 2, 29), day.LastDayOfMonth());
        Assert.Equal((new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)), (day.FirstDayOfYear(), day.LastDayOfYear()));
        // Both calls give the first day of the named month. PreviousMonth counts the current
        // month, so asking for month 2 in February 2024 stays there, while NextMonth skips it and
        // gives February 2025.
        Assert.Equal(new DateTime(2023, 5, 1), day.PreviousMonth(5));
        Assert.Equal(new DateTime(2024, 2, 1), day.PreviousMonth(2));
        Assert.Equal(new DateTime(2025, 2, 1), day.NextMonth(2));
        Assert.Equal(new DateTime(2024, 5, 1), day.NextMonth(5));
    }

    [Fact]
    public void HttpHelpersValidateCodesAndSetQueryParameters()
    {
        HttpStatusCode.Created.Validate(HttpStatusCode.OK, HttpStatusCode.Created);
        HttpStatusCode.OK.Validate(200);
        Assert.Throws<ApplicationException>(() => HttpStatusCode.NotFound.Validate(HttpStatusCode.OK));
        Assert.Throws<ApplicationException>(() => HttpStatusCode.OK.Validate(404));

        // The existing a is replaced and moved after the repeated b values, which stay as they
        // were, and the space is encoded as a plus.
        var uri = new Uri("http://localhost/p?a=1&b=2&b=3").AddQueryParameter("a", "x y");
        Assert.Equal("x y", uri.GetQueryParameter("a"));
        Assert.Equal("?b=2&b=3&a=x+y", uri.Query);
    }

    [Fact]
    public void FileSizesStopAtTheLargestUnit()
    {
        // 500 bytes shows as 1 KB. Without an argument, 5 GB stays in MB as 5120 MB; with "PB", 2
        // PB stays in TB as 2048 TB. Null gives an empty string.
        Assert.Equal("1 KB", 500L.ToFileSize());
        Assert.Equal("5 MB", (5L << 20).ToFileSize());
        Assert.Equal("5120 MB", (5L << 30).ToFileSize());
        Assert.Equal("2048 TB", (2L << 50).ToFileSize("PB"));
        Assert.Equal("", ((long?)null).ToFileSize());
    }

    [Fact]
    public void LogLevelsParseAndCompare()
    {
        Assert.Same(LogLevel.INFO, LogLevel.FromLevel(20));
        // An unknown level number or name gives OFF, and Parse ignores case.
        Assert.Same(LogLevel.OFF, LogLevel.FromLevel(15));
        Assert.Same(LogLevel.ERROR, LogLevel.Parse("error"));
        Assert.Same(LogLevel.OFF, LogLevel.Parse("verbose"));
        Assert.True(LogLevel.ERROR >= LogLevel.INFO && LogLevel.TRACE <= LogLevel.INFO);
        // ALL ranks below TRACE, and OFF compares equal to ALWAYS in both directions.
        Assert.False(LogLevel.ALL >= LogLevel.TRACE);
        Assert.True(LogLevel.OFF >= LogLevel.ALWAYS && LogLevel.OFF <= LogLevel.ALWAYS);
    }

    [Fact]
    public async Task SmallHelpersDoTheirWork()
    {
        var ratio = new Ratio(1920, 1080);
        // 1920:1080 reduces to 16:9, so width 32 gives height 18 and height 18 gives width 32.
        Assert.Equal(("16:9", 18, 32), (ratio.ToString(), ratio.GetHeight(32), ratio.GetWidth(18)));

        // A throwing delegate does not make Finish throw. The operation reports HasError and keeps
        // the code and state it was begun with.
        var failed = await new AsyncOperation("op").Begin(() => throw new InvalidOperationException(), 1, "state").Finish();
        Assert.True(failed.HasError);
        Assert.Equal((1, "state"), (failed.Code, failed.State));
        var done = new AsyncOperation("op").Begin(() => Task.FromResult(5), 2, null);
        Assert.Equal(5, (await done.Finish()).Value);
        Assert.True(done.IsCompleted);

        Profiler.Start();
        Profiler.Measure("step");
        // Each result line holds a name and an elapsed time separated by a tab, and the first line
        // is the Start mark at 0.
        string[] lines = Profiler.ToResults().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("Start\t0", lines[0]);
        Assert.StartsWith("step\t", lines[1]);
    }
}
