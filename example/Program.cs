// Does the app's part: sets the log, the home folder and the icon size, signs in, then makes a
// thumbnail of the image given as the argument in the isolated store and walks the store.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using CYLEFEN.Utils;
using GUIElements;
using Utils;

var log = Path.Combine(AppContext.BaseDirectory, "example.log");
File.Delete(log);
Logger.GetGlobalLogger().SetLogFile(log);
GlobalSettings.Home = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
GlobalSettings.CalculateIconSize(new Size(480, 800));
Console.WriteLine("Icon: " + GlobalSettings.GetIconName(Constants.DIRECTORY_ICON) + ", " + GlobalSettings.CreateIcon(Constants.DIRECTORY_ICON).PixelWidth + " px");

GlobalSettings.FullUsername = "bob@VTU2";
GlobalSettings.Password = "secret";
GlobalSettings.Save();
Console.WriteLine("Username: " + GlobalSettings.Username + ", endpoint: " + GlobalSettings.RESTURL + ", password: " + GlobalSettings.Password);

var name = Path.GetFileName(args[0]);
using (var source = File.OpenRead(args[0]))
using (var target = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(name))
{
    source.CopyTo(target);
}
Console.WriteLine("Thumbnail of " + name + ": " + Util.CreateThumbnail(name));
var thumbnail = Util.CreateBitmapImage(name);
Console.WriteLine("Thumbnail size: " + thumbnail.PixelWidth + "x" + thumbnail.PixelHeight);

Util.DisplayIsolatedStorage();
Console.WriteLine("Log:");
Console.Write(File.ReadAllText(log));
