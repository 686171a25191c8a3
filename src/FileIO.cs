using System.IO;

/// <summary>Whole-file text reads and writes for the local saves.</summary>
public static class FileIO
{
	/// <summary>The file's text, or an empty string when there is no such file.</summary>
	public static string ReadFileToStrings(string path)
	{
		return File.Exists(path) ? File.ReadAllText(path) : "";
	}

	public static void WriteStringToFile(string path, string text, bool append)
	{
		string dir = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		if (append) File.AppendAllText(path, text); else File.WriteAllText(path, text);
	}
}
