using System;
using System.IO;
using System.IO.IsolatedStorage;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Utils;
using Xunit;

public class UtilTests
{
    private static readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

    // Stores a PNG of random pixels, which compresses badly, so the file is large.
    private static void StoreImage(string path, int width, int height)
    {
        var bytes = new byte[width * height * 4];
        new Random(1).NextBytes(bytes);
        using (var image = Image.LoadPixelData<Rgba32>(bytes, width, height))
        using (var stream = store.CreateFile(path))
        {
            image.SaveAsPng(stream);
        }
    }

    [Fact]
    public void StoredImageLoadsWithItsSize()
    {
        StoreImage("photo.png", 30, 20);
        var image = Util.CreateBitmapImage("photo.png");
        Assert.Equal(30, image.PixelWidth);
        Assert.Equal(20, image.PixelHeight);
    }

    [Fact]
    public void MissingFileOrNoImageGivesNullAndLogsTheException()
    {
        var log = LoggerTests.NewLog();
        using (var writer = new StreamWriter(store.CreateFile("note.txt")))
        {
            writer.Write("no image");
        }
        Assert.Null(Util.CreateBitmapImage("missing.png"));
        Assert.Null(Util.CreateBitmapImage("note.txt"));
        Assert.False(Util.CreateThumbnail("missing.png"));
        var logged = File.ReadAllText(log).Split("An Exception occurred:");
        Assert.Equal(4, logged.Length);
        Assert.Contains("IsolatedStorageException", logged[1]);
        Assert.Contains("UnknownImageFormatException", logged[2]);
    }

    [Fact]
    public void ThumbnailReplacesTheImageWithASmallJpeg()
    {
        StoreImage("wide.png", 456, 228);
        Assert.True(Util.CreateThumbnail("wide.png"));
        using (var stream = store.OpenFile("wide.png", FileMode.Open))
        {
            Assert.True(stream.Length < 20000);
            Assert.Equal("JPEG", Image.DetectFormat(stream).Name);
        }
        var thumbnail = Util.CreateBitmapImage("wide.png");
        Assert.Equal(114, thumbnail.PixelWidth);
        Assert.Equal(57, thumbnail.PixelHeight);
    }

    [Fact]
    public void ThumbnailOfAPortraitImageIs114High()
    {
        StoreImage("tall.png", 200, 400);
        Assert.True(Util.CreateThumbnail("tall.png"));
        var thumbnail = Util.CreateBitmapImage("tall.png");
        Assert.Equal(57, thumbnail.PixelWidth);
        Assert.Equal(114, thumbnail.PixelHeight);
    }

    [Fact]
    public void DisplayIsolatedStorageLogsEveryFileInEveryFolder()
    {
        var log = LoggerTests.NewLog();
        store.CreateDirectory("walk/b");
        store.CreateDirectory("walk/empty");
        store.CreateFile("x.txt").Dispose();
        store.CreateFile("walk/y.txt").Dispose();
        store.CreateFile("walk/b/z.txt").Dispose();
        Util.DisplayIsolatedStorage();
        var text = File.ReadAllText(log);
        Assert.Contains(" x.txt\n", text);
        Assert.Contains(" walk/y.txt\n", text);
        Assert.Contains(" walk/b/z.txt\n", text);
        Assert.DoesNotContain("empty", text);
    }
}
