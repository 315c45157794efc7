/*
 * Keeps statistics text per bucket behind an abstract store. The base class routes Load, Save and
 * Fetch to the abstract Read and Write, and DeleteAll to Delete for each bucket. The file store
 * maps each bucket to a .txt file under the cache directory, by server folder, optional year and
 * month folders, and bucket key. A path over 248 characters is rebuilt with an MD5 of that path as
 * the server folder, and if still too long an error is logged and an empty path is returned.
 */
namespace Support
{
	using System;

	using Zennetia.SyraLor;
	
	using System.Collections.Generic;
	using System.IO;
	using System.Text;


internal abstract class StatisticsStore
{
	public const string AggregatedType = "Aggregated";
	public const string NeedsCollationType = "Needs Collation";

	private string statisticsType;
	private bool distributed;

	public abstract bool Exists(StatsBucket bucket);

	public abstract string Read(StatsBucket bucket);

	public abstract void Write(StatsBucket bucket, string content);

	protected StatisticsStore(string statisticsType)
	{
		Distributed = false;
		StatisticsType = statisticsType;
	}

	public virtual void Delete(StatsBucket bucket)
	{
		// Because the base Delete throws, DeleteAll stops at the first bucket unless a subclass
		// overrides Delete.
		throw new Exception("Operation not supported.");
	}

	public virtual void DeleteAll(List<StatsBucket> buckets)
	{
		foreach (StatsBucket item in buckets)
		{
			Delete(item);
		}
	}

	public virtual string Load(StatsBucket bucket)
	{
		return Read(bucket);
	}

	public virtual void Save(StatsBucket bucket, string content)
	{
		Write(bucket, content);
	}

	public virtual void Prepare(StatsBucket bucket)
	{
	}

	public virtual List<string> GetNames()
	{
		return new List<string>();
	}

	public virtual Dictionary<string, string> GetProperties(StatsBucket bucket)
	{
		return new Dictionary<string, string>();
	}

	public virtual string Fetch(StatsBucket bucket)
	{
		return Read(bucket);
	}

	public string StatisticsType
	{
		get
		{
			return statisticsType;
		}
		private set
		{
			statisticsType = value;
		}
	}

	public bool Distributed
	{
		get
		{
			return distributed;
		}
		set
		{
			distributed = value;
		}
	}
}



internal class FileStatisticsStore : StatisticsStore
{
	private string cacheDirectory;

	private Zennetia.SyraLor.Diagnostics.ILogger logger;

	public FileStatisticsStore(string cacheDirectory, Zennetia.SyraLor.Diagnostics.ILogger logger, string statisticsType)
		: base(statisticsType)
	{
		this.cacheDirectory = cacheDirectory;
		this.logger = logger;
	}

	public override void Delete(StatsBucket bucket)
	{
		string path = GetPath(bucket);
		try
		{
			File.Delete(path);
		}
		catch (DirectoryNotFoundException)
		{
		}
	}

	public override bool Exists(StatsBucket bucket)
	{
		string path = GetPath(bucket);
		// A zero-length file counts as absent, so Exists is false even though Read would return an
		// empty string.
		return File.Exists(path) && new FileInfo(path).Length > 0;
	}

	public override string Read(StatsBucket bucket)
	{
		string path = GetPath(bucket);
		try
		{
			return File.ReadAllText(path);
		}
		catch (DirectoryNotFoundException)
		{
			// A missing directory or file gives null rather than an exception.
			return null;
		}
		catch (FileNotFoundException)
		{
			return null;
		}
	}

	public override void Write(StatsBucket bucket, string content)
	{
		string path = GetPath(bucket);
		// Creates any missing server, year or month folders before writing.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		ASCIIEncoding encoding = new ASCIIEncoding();
		File.WriteAllText(path, content, encoding);
	}

	private string GetPath(StatsBucket bucket)
	{
		// Only letters and digits are kept, lowercased, so a base directory of C:\Apps\Web1\ gives
		// the folder name cappsweb1.
		string serverName = StripNonAlphanumeric(AppDomain.CurrentDomain.BaseDirectory);

		string path = GetPath(serverName, bucket);
		if (path.Length > 248)
		{
			serverName = StringUtil.GetMD5String(Encoding.UTF8.GetBytes(path));
			path = GetPath(serverName, bucket);

			// Still too long
			if (path.Length > 248)
			{
				logger.Error("Tile cache path is {0} characters too long to store statistics", path.Length - 248);
				return string.Empty;
			}
		}

		return path;
	}

	private string GetPath(string defaultServer, StatsBucket bucket)
	{
		if (!Distributed)
		{
			// This clears Server on the caller's bucket, so every non-distributed bucket uses the
			// default server folder.
			bucket.Server = null;
		}

		string server = bucket.Server ?? defaultServer;
		string relativePath;
		// Year 5 and month 3 give server/5/3/key.txt, while a Year of 1 or less gives
		// server/key.txt.
		if (bucket.Year > DateTime.MinValue.Year)
		{
			relativePath = string.Format("{0}/{1}/{2}/{3}.txt", server, bucket.Year, bucket.Month, bucket.Key);
		}
		else
		{
			relativePath = string.Format("{0}/{1}.txt", server, bucket.Key);
		}
		return Path.Combine(cacheDirectory, relativePath);
	}

	private string StripNonAlphanumeric(string value)
	{
		string text = string.Empty;
		for (int i = 0; i < value.Length; i++)
		{
			if (char.IsLetterOrDigit(value[i]))
			{
				text += char.ToLower(value[i]);
			}
		}
		return text;
	}
}



}
