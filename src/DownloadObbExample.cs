using UnityEngine;
using CydaNix.Util;

public class DownloadObbExample : MonoBehaviour
{
	// Use this for initialization
	void Start()
    {
	    // Checks only when the build uses expansion files.
	    var vx = AppOBB.ReadVersionFile();
	    if (vx.UsingOBB)
	    {
	        var oExpPath = GooglePlayDownloader.GetExpansionFilePath();
	        if (oExpPath == null)
	        {
	            Debug.Log("External storage is not available!");
	        }
	        else
	        {
	            string mainPath = GooglePlayDownloader.GetMainOBBPath(oExpPath);
	            string patchPath = GooglePlayDownloader.GetPatchOBBPath(oExpPath);
	            // A fetch starts if either the main or the patch file path is missing.
	            if (mainPath == null || patchPath == null)
	            {
	                GooglePlayDownloader.FetchOBB();
	            }
	        }
	    }
	}
}
