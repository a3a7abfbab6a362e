using UnityEngine;

/// <summary>
/// Something the boat must not touch; BoatControl shows its message when it does.
/// </summary>
public class WorldWall : MonoBehaviour
{
	public string errorMessage;
}
