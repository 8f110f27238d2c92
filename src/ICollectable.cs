/*
 * Exposes only a Transform for anything that can be collected.
 */
using UnityEngine;
public interface ICollectable
{
    Transform MyTransform { get; }
}
