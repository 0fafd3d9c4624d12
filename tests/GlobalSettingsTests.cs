/*
 * Checks the global settings: how a full user name splits into a user name and an endpoint, which
 * values survive a restart, how the password is kept and removed, which icon sizes the screen
 * picks, and the fixed links and defaults. A restart means loading the library assembly and the
 * runtime assembly again in a separate load context, so their statics start empty and must be read
 * back from the isolated store. The tests share that store and those statics, so parallel runs are
 * turned off.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows;
using CYLEFEN.Utils;
using GUIElements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GlobalSettingsTests
{
    // The next start of the program: the library and the stand-in loaded anew, with new statics.
    private class NextStart : AssemblyLoadContext
    {
        /// <summary>
        /// Only the assemblies named Program and Phone load anew from the output folder; returning
        /// null for every other name lets the default context supply them, so shared framework
        /// types stay the same.
        /// </summary>
        protected override Assembly Load(AssemblyName name)
        {
            if (name.Name != "Program" && name.Name != "Phone")
            {
                return null;
            }
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    private static Func<string, object> Restart()
    {
        // Any reference from the new Program to Phone also resolves through Load, so the settings
        // class there reads the saved file afresh. The returned function reads a static property
        // by name through reflection, because this type is not the one the test was compiled
        // against.
        var settings = new NextStart().LoadFromAssemblyName(new AssemblyName("Program")).GetType("CYLEFEN.Utils.GlobalSettings");
        return name => settings.GetProperty(name).GetValue(null);
    }

    [Fact]
    public void FullUsernameSetsUsernameAndEndpointAndComesBackAfterRestart()
    {
        GlobalSettings.FullUsername = "bob@VTU2";
        // The asserts still see the earlier name, so setting null after a value is expected to
        // keep that value.
        GlobalSettings.FullUsername = null;
        Assert.Equal("bob", GlobalSettings.Username);
        Assert.Equal("https://staging.example:44302/pssi/", GlobalSettings.RESTURL);
        GlobalSettings.Save();
        var next = Restart();
        Assert.Equal("bob@VTU2", next("FullUsername"));
        Assert.Equal("bob", next("Username"));
        Assert.Equal("https://staging.example:44302/pssi/", next("RESTURL"));
    }

    [Theory]
    [InlineData("ann@VTU", "ann", "https://staging.example:44300/pssi/")]
    [InlineData("ann@VTU0", "ann", "https://staging.example:44300/pssi/")]
    [InlineData("ann@VTUS", "ann", "https://sandbox.example/mobile/pssi/")]
    [InlineData("ann@VTU3", "ann@VTU3", "https://storage.example/pssi/")]
    public void EachSuffixSelectsItsEndpoint(string fullName, string username, string endpoint)
    {
        GlobalSettings.FullUsername = fullName;
        Assert.Equal(username, GlobalSettings.Username);
        Assert.Equal(endpoint, GlobalSettings.RESTURL);
    }

    [Fact]
    public void PasswordIsStoredEncryptedAndDeleteRemovesIt()
    {
        // With the whole store removed, the restarted settings find no saved file and show the
        // defaults: saving enabled and no password.
        IsolatedStorageFile.GetUserStoreForApplication().Remove();
        var first = Restart();
        Assert.True((bool)first("SaveSettings"));
        Assert.Null(first("Password"));

        GlobalSettings.Password = "pa55 word";
        GlobalSettings.SaveSettings = false;
        GlobalSettings.Save();
        var next = Restart();
        Assert.Equal("pa55 word", next("Password"));
        Assert.False((bool)next("SaveSettings"));

        // Save follows Delete so that the restart, which only reads the stored file, sees the
        // removal.
        GlobalSettings.Delete();
        GlobalSettings.Save();
        Assert.Null(Restart()("Password"));
    }

    [Fact]
    public void IconsComeInTheSizeOfTheScreen()
    {
        GlobalSettings.Home = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        GlobalSettings.CalculateIconSize(new Size(480, 800));
        Assert.Equal(GlobalSettings.Home + @"\Resources\wvga\wvga_folder.png", GlobalSettings.GetIconName(Constants.DIRECTORY_ICON));
        Assert.Equal(100, GlobalSettings.CreateIcon(Constants.DIRECTORY_ICON).PixelWidth);
        Assert.Same(GlobalSettings.CreateIcon(Constants.DIRECTORY_ICON), GlobalSettings.CreateIcon(Constants.DIRECTORY_ICON));
        GlobalSettings.CalculateIconSize(new Size(240, 320));
        Assert.Equal(40, GlobalSettings.CreateIcon(Constants.BACK_ICON).PixelWidth);
        GlobalSettings.CalculateIconSize(new Size(480, 640));
        Assert.Equal(80, GlobalSettings.CreateIcon(Constants.VIDEO_ICON).PixelWidth);
    }

    [Theory]
    [InlineData(400, 300, 40, "qvga")]
    [InlineData(300, 401, 80, "vga")]
    [InlineData(640, 480, 80, "vga")]
    [InlineData(480, 641, 100, "wvga")]
    public void TheLongerSidePicksTheIconBand(double width, double height, double iconSize, string prefix)
    {
        // A 400x300 screen gets 40 and a 300x401 screen gets 80, so the band follows the longer
        // side, whichever way round the screen is held.
        GlobalSettings.CalculateIconSize(new Size(width, height));
        Assert.Equal(iconSize, GlobalSettings.IconSize.Width);
        Assert.Equal(iconSize, GlobalSettings.IconSize.Height);
        Assert.EndsWith(@"\" + prefix + "_back.png", GlobalSettings.GetIconName("back"));
    }

    [Fact]
    public void LinksAndDefaults()
    {
        Assert.Equal("http://www.portal.example/service/redir/app_faq.htm", GlobalSettings.FaqUrl);
        Assert.Equal("https://register.example/service/mail/bookmail_secure.html", GlobalSettings.RegisterUrl.AbsoluteUri);
        Assert.Equal(52428800, GlobalSettings.UpperLimitCacheSize);
        Assert.Equal(10485760, GlobalSettings.LowerLimitCacheSize);
        Assert.Equal(150, GlobalSettings.DefaultThumbnailWidth);
        Assert.Equal(150, GlobalSettings.DefaultThumbnailHeight);
    }
}
