/*
 * Writes the app's version and build number, read from the version file, into a label as
 * "v<version>-b<build>".
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayVersion : MonoBehaviour
{
    public Text versionText;
   
    private void Awake()
    {
        var v = CydaNix.Util.AppVersion.ReadVersionFile().Version.ToString();
        
        var build = CydaNix.Util.AppVersion.ReadVersionFile().BuildNumber;

        versionText.text = "v" + v + "-b" + build;
    }
}
