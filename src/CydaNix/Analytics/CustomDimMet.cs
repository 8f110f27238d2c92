/*
 * Pairs a string key with an integer index, both set by the constructor.
 */
namespace CydaNix.Analytics
{
    using UnityEngine;

    public struct CustomDimMet
    {
        public string Key;
        public int Index;
        public CustomDimMet(string k, int i)
        {
            Key = k;
            Index = i;
        }
    }
}
