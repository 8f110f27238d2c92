/*
 * Stores whether OBB data is used as a single integer in the obb text resource. Any value above
 * zero reads as true, and writing stores 1 or 0.
 */
using System.IO;
using UnityEngine;

namespace CydaNix.Util
{
	public static class AppOBB
	{
		public static ObbObject ReadVersionFile()
		{
			TextAsset vinfo = (TextAsset)Resources.Load("obb");
			string val = vinfo.text;

			int resource_state = int.Parse(val);

			return new ObbObject
			{
				UsingOBB = resource_state > 0
			};
		}

		public static void WriteVersionFile(ObbObject oo)
		{
			string rpath = Path.Combine(Application.dataPath, "Resources/obb.txt");

			string newInfo = oo.UsingOBB ? "1":"0";

			StreamWriter sw = new StreamWriter(rpath);
			sw.WriteLine(string.Format("{0}", newInfo));
			sw.Close();
		}
	}
}
