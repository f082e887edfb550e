/*
 * Reuses UIDragCamera unchanged under its own menu path, also running in edit mode.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Drag Camera")]
[ExecuteInEditMode]
public class NGUIExUIDragCamera : UIDragCamera
{
}
