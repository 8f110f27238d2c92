using UnityEngine;
using Evdarel;

/// <summary>
/// Global-namespace MonoBehaviour sharing its name with the serializable class in the Evdarel
/// namespace.
/// </summary>
public class AnimatorDecision : MonoBehaviour
{
}
