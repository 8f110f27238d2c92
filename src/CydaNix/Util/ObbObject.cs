/*
 * Carries one flag, UsingOBB, as a plain value-type container.
 */
using UnityEngine;

namespace CydaNix.Util
{
    public struct ObbObject
    {
        public bool UsingOBB;
    }

}
