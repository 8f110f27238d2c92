// Stand-in for Google's Play expansion-file (OBB) downloader plug-in: plain, it answers from a folder on this machine and downloads nothing.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>The folder that holds the expansion files: "obb" under Application.persistentDataPath.</summary>
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	/// <summary>The main expansion file (main.*.obb) in the folder, or null when there is none.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "main.*.obb");
	}

	/// <summary>The patch expansion file (patch.*.obb) in the folder, or null when there is none.</summary>
	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "patch.*.obb");
	}

	/// <summary>Would start the download from Google Play; here it only says so.</summary>
	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: expansion files missing in " + GetExpansionFilePath() + "; nothing is downloaded here");
	}

	static string Find(string folder, string pattern)
	{
		if (folder == null || !Directory.Exists(folder)) return null;
		return Directory.GetFiles(folder, pattern).OrderBy(f => f).FirstOrDefault();
	}
}
