/*
 * Image helpers over the application's isolated storage, plus a debug dump of its contents.
 * CreateThumbnail loads a picture through CreateBitmapImage, scales it so its longer side is 114
 * pixels and writes it back as JPEG over the same file. DisplayIsolatedStorage logs the files of
 * every directory by recursing through its private overload.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using CYLEFEN.Utils;

using System.Windows;


namespace Utils
{
	public class Util
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static BitmapImage CreateBitmapImage(string localPath)
		{
			// Any failure, such as a missing file or undecodable data, is logged and becomes a
			// null return.
			try
			{
				IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
				{
					using(IsolatedStorageFileStream fs = store.OpenFile(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						BitmapImage img = new BitmapImage();
						img.SetSource(fs);
						return img;
					}
				}
			} catch(Exception ex)
			{
				Logger.Exception(ex);
			}
			return null;
		}

		/// <summary>
		/// Both synchronized methods lock the Util type, so only one image is processed at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static bool CreateThumbnail(string localPath, bool realThumbnail=false)
		{
			BitmapImage bmp = CreateBitmapImage(localPath);
			if(bmp==null) return false;
			ScaleTransform t = new ScaleTransform();
			// For example, a 1000x500 image has a longer side of 1000, so both scales are 0.114
			// and the result is 114x57. Smaller images are enlarged the same way.
			double longerSide = bmp.PixelHeight;
			if(bmp.PixelWidth>bmp.PixelHeight) longerSide = bmp.PixelWidth;
			t.ScaleX = 114/longerSide;
			t.ScaleY = 114/longerSide;

			// The Image is sized to the bitmap's pixels so WriteableBitmap renders it at full size
			// before applying the scale.
			Image i = new Image();
			i.Source = bmp;
			i.Height = bmp.PixelHeight;
			i.Width = bmp.PixelWidth;

			WriteableBitmap wb = new WriteableBitmap(i, t);

			// Save the file as a small resized image
			IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
			// FileMode.Create truncates the source file, so the original picture is replaced
			// rather than kept. The read stream is already closed at this point.
			using (var stream = isoStore.OpenFile(localPath, FileMode.Create, FileAccess.Write, FileShare.Write))
			{
				// Saves with orientation 0 and JPEG quality 85.
				wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 85);
			}

			return true;
		}

		public static void DisplayIsolatedStorage()
		{
			IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

		   // Walk the directories and files of the root directory.
			string[] fileNames = isoStore.GetDirectoryNames();
			// Subdirectories are walked before the root files are logged. Everything is logged at
			// DEBUG, so nothing appears unless DEBUG passes the logger's filter.
			foreach (string dir in fileNames)
			{
				DisplayIsolatedStorage("", dir);
			}

			fileNames = isoStore.GetFileNames();
			foreach (string file in fileNames)
			{
				Logger.Debug(file);
			}
		}

		/// <summary>
		/// path grows by one segment per level, e.g. "" and "a" give "a/", then "a/b/".
		/// </summary>
		private static void DisplayIsolatedStorage(string path, string name)
		{
			IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
			// Walk the directories and files of this directory.
			string[] fileNames = isoStore.GetDirectoryNames(path+=name+"/");
			foreach (string dir in fileNames)
			{
				DisplayIsolatedStorage(path, dir);
			}

			fileNames = isoStore.GetFileNames(path);
			foreach (string file in fileNames)
			{
				Logger.Debug(path + file);
			}
		}
	}
}
