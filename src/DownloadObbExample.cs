/*
 * On start, when the version file reports OBB use, finds the expansion-file folder and asks
 * GooglePlayDownloader to fetch if the main or patch OBB path is missing. When external storage is
 * unavailable it logs a message instead.
 */
using UnityEngine;
using CydaNix.Util;

public class DownloadObbExample : MonoBehaviour
{
	// Use this for initialization
	void Start()
    {
	    var obb = AppOBB.ReadVersionFile();
	    if (obb.UsingOBB)
	    {
	        var expansionPath = GooglePlayDownloader.GetExpansionFilePath();
	        if (expansionPath == null)
	        {
	            Debug.Log("External storage is not available!");
	        }
	        else
	        {
	            string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionPath);
	            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expansionPath);
	            if (mainPath == null || patchPath == null)
	            {
	                GooglePlayDownloader.FetchOBB();
	            }
	        }
	    }
	}
}
