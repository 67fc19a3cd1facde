using System;

/// <summary>
/// One category of the clothing shop: the store category whose items it lists, the camera view that
/// shows them and the height of the lock mark.
/// </summary>
[Serializable]
public class ClothSegment
{
	public int categoryId;
	public float anchorY;
	public int cameraPositionId;

	public Store.Category category
	{
		get
		{
			return Store.StoreManager.Instance.getCategoryById(categoryId);
		}
	}
}
