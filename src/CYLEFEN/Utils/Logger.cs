/*
 * Writes levelled, timestamped lines to one log file through a single static instance. The static
 * helpers forward to PrivLog, which filters by bitmask, rotates the file to a ".old" copy once it
 * passes the size limit, then writes and flushes the line. Until SetLogFile succeeds, every
 * message is dropped.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CYLEFEN.Utils
{
	public class Logger
	{
		/// <summary>
		/// Each severity ORs one more bit onto the one below, giving 24, 56, 120 and 248. A
		/// severity passes only if currentLevel also holds all lower bits; for example, a level of
		/// WARNING (56) drops ERROR (120).
		/// </summary>
		public static readonly int INFORMATION = ((1 << 3) | (1 << 4));
		public static readonly int WARNING = (INFORMATION | (1 << 5));
		public static readonly int ERROR = (WARNING | (1 << 6));
		public static readonly int EXCEPTION = (ERROR | (1 << 7));
		// Levels
		public const int NONE = 0;
		public const int WEBDAV = 1;
		public const int REST = (1 << 1);
		public const int GUI = (1<<2);
		public const int DEBUG = (1 << 3);
		public const int WEBDAV_XML = ((1 << 4) | (1 << 6));
		public const int ALL = 0xffff;

		private int currentLevel = EXCEPTION;

		/// <summary>
		/// Static initializers run in text order, so INSTANCE must stay below the level fields.
		/// Declared earlier, its currentLevel would read EXCEPTION as 0 and drop everything but
		/// level 0.
		/// </summary>
		private static readonly Logger INSTANCE= new Logger();


		private StreamWriter outStream;
		private string path = "";
		private int maxLogSize = 1024*1024;
		public Logger()
		{
		}
		~Logger()
		{
			if(outStream==null)return;
			try
			{
				outStream.Close();
			} catch(Exception)
			{
			}
		}
		public int CurrentLogLevel
		{
			get{ return currentLevel; }
			set{ currentLevel=value; }
		}
		/// <summary>
		/// Opens the file in append mode and keeps its name for rotation; a null or empty name
		/// turns logging off. An open failure is swallowed and leaves the previous writer in place.
		/// </summary>
		public void SetLogFile(string filename)
		{
			try
			{
				StreamWriter old=outStream;
				if(!String.IsNullOrEmpty(filename))
				{
					outStream=new StreamWriter(filename, true);
					path = filename;
				}
				else
				{
					outStream=null;
				}
				// The previous file is released once the new writer is set.
				if(old!=null) old.Close();
			} catch(Exception) {
			}
		}
		public void SetMaxLogSize(int kb)
		{
			maxLogSize = kb * 1024;
		}
		public static void Log(String data, int level)
		{
			INSTANCE.PrivLog(data,level);
		}
		/// <summary>
		/// The lock on the one instance keeps rotation and writes from different threads from
		/// interleaving.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void PrivLog(String data, int level)
		{
			// A message passes only if every bit of its level is set in currentLevel; with the
			// default 248, DEBUG (8) and WEBDAV_XML (80) pass but REST (2) does not.
			if((level & currentLevel) != level) return;
			if(outStream==null) return;
			FileInfo fi = new FileInfo(path);
			// Size is checked before writing, so the file can exceed the limit by one line. Only a
			// single ".old" copy is kept, and it replaces the previous one.
			if(fi.Length > maxLogSize)
			{
				outStream.Close();
				if(File.Exists(path + ".old"))
					File.Delete(path + ".old");
				if(File.Exists(path))
					File.Move(path, path + ".old");
				outStream = new StreamWriter(path,true);
			}
			
			// Only exact severities get a tag; DEBUG, WEBDAV_XML and mixed levels get two spaces.
			string lev = "  ";
			if(level==EXCEPTION) lev = "! ";
			else if(level==ERROR) lev = "E ";
			else if(level==WARNING) lev = "W ";
			else if(level==INFORMATION) lev = "I ";
			outStream.WriteLine(lev + DateTime.Now + " " + data);
			outStream.Flush();
		}

		public static void Debug(String data)
		{
		 INSTANCE.PrivLog(data,DEBUG);
		}

		public static void Error(String data)
		{
		 INSTANCE.PrivLog(data,ERROR);
		}

		public static void Warn(String data)
		{
		 INSTANCE.PrivLog(data,WARNING);
		}

		public static void Info(String data)
		{
		 INSTANCE.PrivLog(data,INFORMATION);
		}

		public static void Critical(String data)
		{
		 INSTANCE.PrivLog(data,EXCEPTION);
		}

		public static void Exception(Exception e)
		{
		 String data = "An Exception occurred:" +e + "\n"+ e.StackTrace;
		 INSTANCE.PrivLog(data,EXCEPTION);
		}

		public static Logger GetGlobalLogger()
		{
			return INSTANCE;
		}

	}
}
