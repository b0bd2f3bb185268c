// A plain stand-in for the maker's CoreKit, which cannot be had: urls of local files, lists and strings.
using System;
using System.Collections.Generic;
using System.IO;

namespace TELTATRO.CoreKit
{
	public interface IProject
	{
	}

	public interface IUrl
	{
		string Name { get; }
		string OpenAs { get; set; }
		object Tag { get; set; }
		IUrl ToFolder();
		string ToFileSystemPath();
		bool DoesFileExist();
		DateTime TryGetLastWriteTime();
		bool HasExtensionIn(string extensions);
	}

	public class Url : IUrl
	{
		private string mPath;

		public Url(string path)
		{
			mPath = Path.GetFullPath(path);
		}

		public Url(IUrl folder, string relativeLink) : this(Path.Combine(folder.ToFileSystemPath(), relativeLink))
		{
		}

		public Url(IUrl other) : this(other.ToFileSystemPath())
		{
			OpenAs = other.OpenAs;
			Tag = other.Tag;
		}

		public string Name { get { return Path.GetFileName(mPath); } }

		public string OpenAs { get; set; }

		public object Tag { get; set; }

		public IUrl ToFolder()
		{
			return new Url(Path.GetDirectoryName(mPath));
		}

		public string ToFileSystemPath()
		{
			return mPath;
		}

		public bool DoesFileExist()
		{
			return File.Exists(mPath);
		}

		public DateTime TryGetLastWriteTime()
		{
			return GetLastWriteTime(mPath);
		}

		/// Extensions without dots, separated by ';'
		public bool HasExtensionIn(string extensions)
		{
			string ext = Path.GetExtension(mPath).TrimStart('.').ToLowerInvariant();
			return Array.IndexOf(extensions.ToLowerInvariant().Split(';'), ext) >= 0;
		}

		public static DateTime GetLastWriteTime(string path)
		{
			return File.GetLastWriteTimeUtc(path);
		}
	}

	public class UrlList : List<IUrl>
	{
		public IUrl FindFileWithExtensionIn(string extensions)
		{
			return Find(delegate(IUrl url) { return url.HasExtensionIn(extensions); });
		}
	}

	public class StringList : List<string>
	{
	}

	/// The kit ships no string table: each text is the one it is handed.
	public abstract class StringManager
	{
		public static string Get(Type owner, int id, string s)
		{
			return s;
		}

		public static string Get(StringList langs, Type owner, int id, string s)
		{
			return s;
		}

		public static string GetSL(Type owner, int id, string s)
		{
			return s;
		}
	}
}
