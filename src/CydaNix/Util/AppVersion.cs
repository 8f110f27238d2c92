/*
 * Keeps the version, build number and patch number as one comma-separated line in the version text
 * resource. ReadVersionFile splits that line in the same order that WriteVersionFile writes it.
 */
using System.IO;
using UnityEngine;

namespace CydaNix.Util
{
	public static class AppVersion
	{
		public static VersionObject ReadVersionFile()
		{
			TextAsset vinfo = (TextAsset)Resources.Load("version");
			string val = vinfo.text;

			string[] splittedVersion = val.Split(new char[] { ',' });

			return new VersionObject
			{
				Version = splittedVersion[0],
				BuildNumber = int.Parse(splittedVersion[1]),
				PatchNumber = int.Parse(splittedVersion[2])
			};
		}

		public static void WriteVersionFile(VersionObject vo)
		{
			string rpath = Path.Combine(Application.dataPath, "Resources/version.txt");

			StreamWriter sw = new StreamWriter(rpath);
			sw.WriteLine(string.Format("{0},{1},{2}", vo.Version, vo.BuildNumber, vo.PatchNumber));
			sw.Close();
		}
	}
}
