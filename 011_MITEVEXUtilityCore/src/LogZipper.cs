using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace MITEVEX.Utility.Core;

public sealed class LogZipper : IDisposable
{
	public string ZipLastLog(bool reverse, bool comFile, bool allLogs, string logFileNamePrefix = "", string dbPath = null, bool dbOnly = false)
	{
		string text = ZipLogInit(logFileNamePrefix);
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}

		try
		{
			if (!dbOnly)
			{
				Logger.BugReportStart();
			}

			bool flag = false;
			using (ZipArchive zip = ZipFile.Open(text, ZipArchiveMode.Create))
			{
				flag = ZipLogStart(zip, text, reverse, comFile, allLogs, dbPath, dbOnly);
			}

			if (flag && File.Exists(text))
			{
				Logger.F("LOG_ZIPPER | Returning {zip}", text);
				return text;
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

	public bool ZipLastLog(string zipFile, bool reverse, bool comFile, bool allLogs, string dbPath = null)
	{
		try
		{
			ZipLogInit();
			Logger.BugReportStart();
			bool flag = false;
			using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Update))
			{
				flag = ZipLogStart(zip, zipFile, reverse, comFile, allLogs, dbPath);
			}

			if (flag && File.Exists(zipFile))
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

	public static void Zip(byte[] contentToZip, string fullZipPath)
	{
		string text = null;
		try
		{
			text = Path.GetTempFileName();
			File.WriteAllBytes(text, contentToZip);
			Zip(text, fullZipPath);
			File.Delete(text);
		}
		catch (Exception exception)
		{
			if (!string.IsNullOrWhiteSpace(text) && File.Exists(text))
			{
				File.Delete(text);
			}

			throw exception;
		}
	}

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

			string text = null;
			if (logZipFileNamePrefix != null)
			{
				text = Path.Combine(Logger.Folder, logZipFileNamePrefix + "log.zip");
				if (File.Exists(text))
				{
					File.Delete(text);
				}
			}

			string[] files = Directory.GetFiles(Logger.Folder);
			foreach (string text2 in files)
			{
				FileInfo fileInfo = new FileInfo(text2);
				Logger.W("LOG_ZIPPER | Log files: " + text2 + " " + fileInfo.Length.ToString("N"), "ZipLogInit");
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
					foreach (string text3 in files2)
					{
						FileInfo fileInfo2 = new FileInfo(text3);
						Logger.W("LOG_ZIPPER | DB files: " + text3 + " " + fileInfo2.Length.ToString("N0"), "ZipLogInit");
					}
				}
				else
				{
					Logger.E("LOG_ZIPPER | DB files not found. Directory not existent", null, "ZipLogInit");
				}
			}

			string[] files3 = Directory.GetFiles(Logger.Folder, "*.enc");
			foreach (string text4 in files3)
			{
				Logger.W("LOG_ZIPPER | Logs cleaning: " + text4, "ZipLogInit");
				File.Delete(text4);
			}

			return text;
		}
		catch (Exception ex)
		{
			Logger.E("LOG_ZIPPER | Failed log zipping checks", ex, "ZipLogInit");
			return null;
		}
	}

	private bool ZipLogStart(ZipArchive zip, string zipFile, bool reverse, bool comFile, bool allLogs, string dbPathOverride = null, bool dbOnly = false)
	{
		var list = new List<string>();
		bool result = false;
		string text = dbPathOverride ?? Logger.DatabaseFullPath;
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
			string text2 = Directory.GetFiles(Logger.Folder, "*.log").OrderBy((string s) => s).LastOrDefault();
			if (!string.IsNullOrWhiteSpace(text2))
			{
				list.Add(text2);
			}
		}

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
				string text3 = Directory.GetFiles(Logger.Folder, "*.logcom").OrderBy((string s) => s).LastOrDefault();
				if (!string.IsNullOrWhiteSpace(text3))
				{
					list.Add(text3);
				}
			}
		}

		if (!string.IsNullOrWhiteSpace(text))
		{
			if (allLogs)
			{
				string directoryName = Path.GetDirectoryName(text);
				if (Directory.Exists(directoryName))
				{
					var files3 = Directory.GetFiles(directoryName, "*.db3");
					foreach (string text4 in files3)
					{
						list.Add(text4);
						Logger.I("LOG_ZIPPER | Added to zip database " + text4);
					}
				}
			}
			else if (!File.Exists(text))
			{
				Logger.E("LOG_ZIPPER | Can't zip database '" + text + "'", null, "ZipLogStart");
			}
			else
			{
				list.Add(text);
				Logger.I("LOG_ZIPPER | Added to zip database " + text);
			}
		}

		foreach (string item3 in list)
		{
			if (Path.GetExtension(item3).ToUpperInvariant() == ".DB3")
			{
				string text5 = Path.Combine(Logger.Folder, Path.GetFileName(item3) + ".enc");
				File.Copy(item3, text5);
				zip.CreateEntryFromFile(text5, Path.GetFileName(text5), CompressionLevel.Optimal);
				Logger.F("LOG_ZIPPER | Zipped db={Db} into {Zip}", text5, zipFile);
				result = true;
				continue;
			}

			string text6 = item3 + ".enc";
			using (FileStream stream = File.Open(item3, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				StreamReader streamReader = new StreamReader(stream);
				using FileStream fileStream = new FileStream(text6, FileMode.OpenOrCreate);
				string text7;
				do
				{
					text7 = streamReader.ReadLine();
					if (!string.IsNullOrWhiteSpace(text7))
					{
						byte[] bytes = Encoding.UTF8.GetBytes(text7);
						byte b = 13;
						byte b2 = 10;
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
				while (text7 != null);
			}

			zip.CreateEntryFromFile(text6, Path.GetFileName(text6), CompressionLevel.Optimal);
			Logger.F("LOG_ZIPPER | Zipped log={Log} into {Zip}", text6, zipFile);
			result = true;
		}

		return result;
	}
}
