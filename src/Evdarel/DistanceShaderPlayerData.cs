/*
 * MonoListener subclass that adds no members of its own.
 */
using UnityEngine;

namespace Evdarel
{
    public class DistanceShaderPlayerData : MonoListener
    {
    }
}
