// Stand-in for the NGUI widget kit (2.x names): NGUIMath, the layout arithmetic that the game calls.
using UnityEngine;

/// <summary>
/// Layout helpers.
/// </summary>
public static class NGUIMath
{
	/// <summary>
	/// Bounds, in the local space of <paramref name="root"/>, of the active widgets under
	/// <paramref name="child"/> (itself included). A widget is the unit square centred on its
	/// position and scaled by its transform (NGUI 2.x). Empty bounds when there is none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget widget in widgets)
		{
			for (int corner = 0; corner < 4; ++corner)
			{
				Vector3 p = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, 0f);
				p = root.InverseTransformPoint(widget.transform.TransformPoint(p));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
