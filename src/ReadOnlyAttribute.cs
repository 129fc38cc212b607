using UnityEngine;

// Marks a serialized field the inspector shows but does not let you edit.
public class ReadOnlyAttribute : PropertyAttribute
{
}
