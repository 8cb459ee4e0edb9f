using LivingRoom;
using UnityEngine;

/// <summary>
/// A furniture box: the box (the Model's own renderer) holds a copy of the furniture. The
/// focused box turns see-through so the furniture shows, and a closer look hides the box.
/// FurnitureBoxFactory gives each box its own copies of both materials.
/// </summary>
public class FurnitureBoxManager : GameBoxManager
{
	public Material _fadeBoxMaterial;
	public Material _opaqueBoxMaterial;
	/// <summary>
	/// The furniture inside the box; on purchase its transform is what leaves the box.
	/// </summary>
	public RoomItem _roomItem;

	MeshRenderer _box;

	public void SetRoomItem(RoomItem item)
	{
		_roomItem = item;
		_box = transform.Find("Model").GetComponent<MeshRenderer>();
		_box.material = _opaqueBoxMaterial;
	}

	public override void OnFocused(bool willBeFocused)
	{
		base.OnFocused(willBeFocused);
		_box.material = willBeFocused ? _fadeBoxMaterial : _opaqueBoxMaterial;
	}

	public void LookingCloselyAt(bool state)
	{
		_box.enabled = !state;
	}
}
