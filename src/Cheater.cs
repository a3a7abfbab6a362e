/*
 * Opens the win popup on Escape in the editor, or on both Control keys plus A anywhere.
 */
using UnityEngine;
using SwissArmyKnife;

public class Cheater : MonoBehaviour
{
	void Update () {
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Escape)
			|| Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.A))
		{
            AlertWindow.Instance.OpenWinPopup();
		}
	}
}
