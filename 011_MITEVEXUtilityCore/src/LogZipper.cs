/*
 * Builds bug-report zip archives from the log folder that Logger exposes, and offers standalone
 * zip and unzip helpers. ZipLastLog first runs ZipLogInit, which checks the folder, lists its
 * files into the log and deletes leftover .enc files. It then runs ZipLogStart, which gathers log,
 * com-log and database files, writes a .enc copy of each into the log folder and adds those copies
 * to the archive. Logger.BugReportStart and BugReportStop pause and then rebuild the logger around
 * this work, so messages written in between go to the console. Dispose deletes the .enc copies
 * that remain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace MITEVEX.Utility.Core;

public sealed class LogZipper : IDisposable
{
	/// <summary>
	/// Writes a new archive named prefix + "log.zip" in Logger.Folder, so the default prefix gives
	/// "log.zip". Returns its path, or null when the checks fail, nothing was added or an exception
	/// was caught.
	/// </summary>
	public string ZipLastLog(bool reverse, bool comFile, bool allLogs, string logFileNamePrefix = "", string dbPath = null, bool dbOnly = false)
	{
		string zipPath = ZipLogInit(logFileNamePrefix);
		if (string.IsNullOrEmpty(zipPath))
		{
			return null;
		}

		try
		{
			// With dbOnly the logger keeps running. BugReportStop in the finally block still runs;
			// it rebuilds nothing while a logger exists, but it resets the level to the default.
			if (!dbOnly)
			{
				Logger.BugReportStart();
			}

			bool zipped = false;
			using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
			{
				zipped = ZipLogStart(zip, zipPath, reverse, comFile, allLogs, dbPath, dbOnly);
			}

			// The archive has already been disposed at this point, so its central directory is
			// written before the path is returned.
			if (zipped && File.Exists(zipPath))
			{
				Logger.F("LOG_ZIPPER | Returning {zip}", zipPath);
				return zipPath;
			}
		}
		catch (Exception ex)
		{
			Logger.E("LOG_ZIPPER | Generic", ex, "ZipLastLog");
		}
		finally
		{
			Logger.BugReportStop();
		}

		return null;
	}

	/// <summary>
	/// Adds the same files to an existing archive opened in Update mode. ZipLogInit receives no
	/// prefix here, so it only runs its checks and cleanup, and its result is ignored. Returns true
	/// only when at least one file was added.
	/// </summary>
	public bool ZipLastLog(string zipFile, bool reverse, bool comFile, bool allLogs, string dbPath = null)
	{
		try
		{
			ZipLogInit();
			Logger.BugReportStart();
			bool zipped = false;
			using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Update))
			{
				zipped = ZipLogStart(zip, zipFile, reverse, comFile, allLogs, dbPath);
			}

			if (zipped && File.Exists(zipFile))
			{
				Logger.F("LOG_ZIPPER | Returning {zip}", zipFile);
				return true;
			}
		}
		catch (Exception ex)
		{
			Logger.E("LOG_ZIPPER | Generic", ex, "ZipLastLog");
		}
		finally
		{
			Logger.BugReportStop();
		}

		return false;
	}

	/// <summary>
	/// Removes the .enc copies left in the log folder. Errors are logged, never thrown.
	/// </summary>
	public void Dispose()
	{
		try
		{
			if (string.IsNullOrWhiteSpace(Logger.Folder))
			{
				Logger.E("LOG_ZIPPER | Logger not inited", null, "Dispose");
				return;
			}

			if (!Directory.Exists(Logger.Folder))
			{
				Logger.E("LOG_ZIPPER | Logger folder not exists", null, "Dispose");
				return;
			}

			string[] files = Directory.GetFiles(Logger.Folder, "*.enc");
			foreach (string path in files)
			{
				File.Delete(path);
			}
		}
		catch (Exception ex)
		{
			Logger.E("LOG_ZIPPER | Failed disposing", ex, "Dispose");
		}
	}

	/// <summary>
	/// Writes the bytes to a temporary file and zips it with the path overload. The temporary file
	/// is deleted on both success and failure, and any exception is rethrown.
	/// </summary>
	public static void Zip(byte[] contentToZip, string fullZipPath)
	{
		string tempFile = null;
		try
		{
			tempFile = Path.GetTempFileName();
			File.WriteAllBytes(tempFile, contentToZip);
			Zip(tempFile, fullZipPath);
			File.Delete(tempFile);
		}
		catch (Exception exception)
		{
			if (!string.IsNullOrWhiteSpace(tempFile) && File.Exists(tempFile))
			{
				File.Delete(tempFile);
			}

			throw exception;
		}
	}

	/// <summary>
	/// ZipArchiveMode.Create requires that fullZipPath does not exist yet. The single entry is
	/// named after the zip file without its extension, so "report.txt.zip" holds "report.txt".
	/// </summary>
	public static void Zip(string fullSourcePath, string fullZipPath)
	{
		if (string.IsNullOrEmpty(fullZipPath))
		{
			throw new ArgumentNullException("Zip path missing");
		}

		if (string.IsNullOrEmpty(fullSourcePath))
		{
			throw new ArgumentNullException("Source path missing");
		}

		using ZipArchive zip = ZipFile.Open(fullZipPath, ZipArchiveMode.Create);
		zip.CreateEntryFromFile(fullSourcePath, Path.GetFileNameWithoutExtension(fullZipPath), CompressionLevel.Optimal);
	}

	/// <summary>
	/// Reuses a fresh temporary file name as a directory: the file that GetTempFileName creates is
	/// deleted and a directory with that name is made in its place. The archive is extracted there,
	/// and the caller must remove the directory.
	/// </summary>
	public static string UnZip(string fullZipPath)
	{
		if (string.IsNullOrEmpty(fullZipPath))
		{
			throw new ArgumentNullException("Zip path missing");
		}

		string tempFileName = Path.GetTempFileName();
		File.Delete(tempFileName);
		Directory.CreateDirectory(tempFileName);
		using (ZipArchive zip = ZipFile.Open(fullZipPath, ZipArchiveMode.Read))
		{
			zip.ExtractToDirectory(tempFileName);
		}

		return tempFileName;
	}

	/// <summary>
	/// Returns the zip path to create. It returns null when no prefix is given or when any check
	/// fails, and callers that pass a prefix treat null as failure.
	/// </summary>
	private string ZipLogInit(string logZipFileNamePrefix = null)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(Logger.Folder))
			{
				Logger.E("LOG_ZIPPER | Logger not inited", null, "ZipLogInit");
				return null;
			}

			if (!Directory.Exists(Logger.Folder))
			{
				Logger.E("LOG_ZIPPER | Logger folder not exists", null, "ZipLogInit");
				return null;
			}

			string zipPath = null;
			// An earlier archive with this name is removed here because the Create mode used
			// afterwards cannot open an existing file.
			if (logZipFileNamePrefix != null)
			{
				zipPath = Path.Combine(Logger.Folder, logZipFileNamePrefix + "log.zip");
				if (File.Exists(zipPath))
				{
					File.Delete(zipPath);
				}
			}

			// Lists every file in the log folder with its size as warnings, so the log records
			// what was present when the report was made.
			string[] files = Directory.GetFiles(Logger.Folder);
			foreach (string logFile in files)
			{
				FileInfo fileInfo = new FileInfo(logFile);
				Logger.W("LOG_ZIPPER | Log files: " + logFile + " " + fileInfo.Length.ToString("N"), "ZipLogInit");
			}

			if (!string.IsNullOrWhiteSpace(Logger.DatabaseFullPath))
			{
				if (!File.Exists(Logger.DatabaseFullPath))
				{
					Logger.E("LOG_ZIPPER | Can't zip database '" + Logger.DatabaseFullPath + "'", null, "ZipLogInit");
				}

				string directoryName = Path.GetDirectoryName(Logger.DatabaseFullPath);
				if (Directory.Exists(directoryName))
				{
					Logger.W("LOG_ZIPPER | DB files in " + directoryName + ": ", "ZipLogInit");
					string[] files2 = Directory.GetFiles(directoryName);
					foreach (string dbFile in files2)
					{
						FileInfo fileInfo2 = new FileInfo(dbFile);
						Logger.W("LOG_ZIPPER | DB files: " + dbFile + " " + fileInfo2.Length.ToString("N0"), "ZipLogInit");
					}
				}
				else
				{
					Logger.E("LOG_ZIPPER | DB files not found. Directory not existent", null, "ZipLogInit");
				}
			}

			// Stale .enc copies must be removed before ZipLogStart runs. File.Copy without
			// overwrite throws if the target exists, and FileMode.OpenOrCreate does not truncate,
			// so an older, longer copy would leave trailing bytes.
			string[] files3 = Directory.GetFiles(Logger.Folder, "*.enc");
			foreach (string oldLog in files3)
			{
				Logger.W("LOG_ZIPPER | Logs cleaning: " + oldLog, "ZipLogInit");
				File.Delete(oldLog);
			}

			return zipPath;
		}
		catch (Exception ex)
		{
			Logger.E("LOG_ZIPPER | Failed log zipping checks", ex, "ZipLogInit");
			return null;
		}
	}

	/// <summary>
	/// Returns true if at least one file was added. When dbPathOverride is not null, it replaces
	/// Logger.DatabaseFullPath.
	/// </summary>
	private bool ZipLogStart(ZipArchive zip, string zipFile, bool reverse, bool comFile, bool allLogs, string dbPathOverride = null, bool dbOnly = false)
	{
		var list = new List<string>();
		bool result = false;
		string dbPath = dbPathOverride ?? Logger.DatabaseFullPath;
		// With allLogs, every .log file is taken regardless of dbOnly. Otherwise dbOnly skips the
		// logs, and the default takes only the path that sorts last.
		if (allLogs)
		{
			var files = Directory.GetFiles(Logger.Folder, "*.log");
			foreach (string item in files)
			{
				list.Add(item);
			}
		}
		else if (!dbOnly)
		{
			string lastLog = Directory.GetFiles(Logger.Folder, "*.log").OrderBy((string s) => s).LastOrDefault();
			if (!string.IsNullOrWhiteSpace(lastLog))
			{
				list.Add(lastLog);
			}
		}

		// Com logs depend on comFile alone, so dbOnly does not exclude them.
		if (comFile)
		{
			if (allLogs)
			{
				var files2 = Directory.GetFiles(Logger.Folder, "*.logcom");
				foreach (string item2 in files2)
				{
					list.Add(item2);
				}
			}
			else
			{
				string lastComLog = Directory.GetFiles(Logger.Folder, "*.logcom").OrderBy((string s) => s).LastOrDefault();
				if (!string.IsNullOrWhiteSpace(lastComLog))
				{
					list.Add(lastComLog);
				}
			}
		}

		if (!string.IsNullOrWhiteSpace(dbPath))
		{
			// With allLogs, every .db3 file in the database's directory is added, not only the
			// configured one.
			if (allLogs)
			{
				string directoryName = Path.GetDirectoryName(dbPath);
				if (Directory.Exists(directoryName))
				{
					var files3 = Directory.GetFiles(directoryName, "*.db3");
					foreach (string dbFile in files3)
					{
						list.Add(dbFile);
						Logger.I("LOG_ZIPPER | Added to zip database " + dbFile);
					}
				}
			}
			else if (!File.Exists(dbPath))
			{
				Logger.E("LOG_ZIPPER | Can't zip database '" + dbPath + "'", null, "ZipLogStart");
			}
			else
			{
				list.Add(dbPath);
				Logger.I("LOG_ZIPPER | Added to zip database " + dbPath);
			}
		}

		foreach (string item3 in list)
		{
			// Database files are copied byte for byte under their name plus ".enc", without the
			// line processing below. The extension check ignores case.
			if (Path.GetExtension(item3).ToUpperInvariant() == ".DB3")
			{
				string encCopy = Path.Combine(Logger.Folder, Path.GetFileName(item3) + ".enc");
				File.Copy(item3, encCopy);
				zip.CreateEntryFromFile(encCopy, Path.GetFileName(encCopy), CompressionLevel.Optimal);
				Logger.F("LOG_ZIPPER | Zipped db={Db} into {Zip}", encCopy, zipFile);
				result = true;
				continue;
			}

			string encFile = item3 + ".enc";
			// FileShare.ReadWrite allows the file to be read while a logger still holds it open
			// for writing.
			using (FileStream stream = File.Open(item3, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				StreamReader streamReader = new StreamReader(stream);
				using FileStream fileStream = new FileStream(encFile, FileMode.OpenOrCreate);
				string line;
				do
				{
					line = streamReader.ReadLine();
					// Blank lines are dropped, and each kept line is written with a CR LF ending
					// whatever its original ending was.
					if (!string.IsNullOrWhiteSpace(line))
					{
						byte[] bytes = Encoding.UTF8.GetBytes(line);
						byte b = 13;
						byte b2 = 10;
						// Reverse inverts every bit, including the line ending. For example, 'A'
						// (0x41) becomes 0xBE, CR (13) becomes 242 and LF (10) becomes 245;
						// inverting again restores the text.
						if (reverse)
						{
							for (int j = 0; j < bytes.Length; j++)
							{
								bytes[j] = (byte)(~bytes[j]);
							}

							b = (byte)(~b);
							b2 = (byte)(~b2);
						}

						fileStream.Write(bytes, 0, bytes.Length);
						fileStream.WriteByte(b);
						fileStream.WriteByte(b2);
					}
				}
				while (line != null);
			}

			zip.CreateEntryFromFile(encFile, Path.GetFileName(encFile), CompressionLevel.Optimal);
			Logger.F("LOG_ZIPPER | Zipped log={Log} into {Zip}", encFile, zipFile);
			result = true;
		}

		return result;
	}
}
