/*
 * Checks the image helpers on files in the application's isolated store: loading a stored image,
 * null results and logged exceptions for missing or non-image files, thumbnails that overwrite the
 * file with a smaller JPEG, and a walk that logs each stored file with its folder path. The images
 * are random-pixel PNGs written straight into the store.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Utils;
using Xunit;

public class UtilTests
{
    // Asked for afresh at each use, as Util does, since a test of GlobalSettings removes the store.
    private static IsolatedStorageFile store
    {
        get { return IsolatedStorageFile.GetUserStoreForApplication(); }
    }

    // Stores a PNG of random pixels, which compresses badly, so the file is large.
    private static void StoreImage(string path, int width, int height)
    {
        var bytes = new byte[width * height * 4];
        // A fixed seed gives the same pixels, and so the same file, in every run.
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
        // Three logged exceptions split the text into four parts, and the first two come from the
        // two CreateBitmapImage calls.
        Assert.Equal(4, logged.Length);
        Assert.Contains("IsolatedStorageException", logged[1]);
        Assert.Contains("UnknownImageFormatException", logged[2]);
    }

    [Theory]
    [InlineData(456, 228, 114, 57)]
    [InlineData(200, 400, 57, 114)]
    public void ThumbnailReplacesTheImageWithASmallJpeg(int width, int height, int thumbnailWidth, int thumbnailHeight)
    {
        StoreImage("big.png", width, height);
        Assert.True(Util.CreateThumbnail("big.png"));
        using (var stream = store.OpenFile("big.png", FileMode.Open))
        {
            // The random-pixel PNG is far larger, so a short file shows it was rewritten, and
            // DetectFormat confirms that it is now JPEG.
            Assert.True(stream.Length < 20000);
            Assert.Equal("JPEG", Image.DetectFormat(stream).Name);
        }
        var thumbnail = Util.CreateBitmapImage("big.png");
        Assert.Equal(thumbnailWidth, thumbnail.PixelWidth);
        Assert.Equal(thumbnailHeight, thumbnail.PixelHeight);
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
        // Empty folders add no line, since only files are logged.
        Assert.DoesNotContain("empty", text);
    }
}
