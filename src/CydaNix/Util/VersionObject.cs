/*
 * Groups a version string with separate build and patch integer counters.
 */
using UnityEngine;

namespace CydaNix.Util
{
  public struct VersionObject
  {
    public string Version;
    public int BuildNumber;
    public int PatchNumber;
  }
}
