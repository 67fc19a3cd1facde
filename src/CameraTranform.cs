using System;
using UnityEngine;

/// <summary>
/// One menu camera view: where the camera stands (in the world, or relative to an anchor) and what
/// it looks at.
/// </summary>
[Serializable]
public class CameraTranform
{
	public Transform lookAt;
	public Transform anchor;
	public Vector3 lookAtOffset;
	public Vector3 localPosition;
	public Vector3 position;
	private int index;

	/// <summary>
	/// Records the view's index and, with an anchor, its position relative to that anchor.
	/// </summary>
	public void updateLocal(int index)
	{
		this.index = index;
		if (anchor != null)
		{
			localPosition = position - anchor.position;
		}
	}

	public override string ToString()
	{
		return index + " - " + (lookAt != null ? lookAt.name : "none");
	}
}
