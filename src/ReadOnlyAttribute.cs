using UnityEngine;

/// <summary>
/// Marks a field that the inspector shows but does not let anyone edit. Nothing at run time.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
