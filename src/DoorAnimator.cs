using UnityEngine;

/// <summary>
/// The state of a gate's door and valve. Their openings, from 0 to 1, follow the state at
/// AutoBoat.GATE_SPEED per second and pose the Door.
/// </summary>
[RequireComponent(typeof(Door))]
public class DoorAnimator : MonoBehaviour
{
	public bool isDoorOpen;
	public bool isVanneOpen;

	Door _door;
	float _doorAperture;
	float _valveAperture;

	public bool DoorOpen
	{
		get { return isDoorOpen; }
	}

	public bool ValveOpen
	{
		get { return isVanneOpen; }
	}

	public float DoorAperture
	{
		get { return _doorAperture; }
	}

	public float ValveAperture
	{
		get { return _valveAperture; }
	}

	public void SetDoorState(bool open)
	{
		isDoorOpen = open;
	}

	public void SetVanneState(bool open)
	{
		isVanneOpen = open;
	}

	void Awake()
	{
		_door = GetComponent<Door>();
		// A gate that starts open stands open.
		_doorAperture = isDoorOpen ? 1f : 0f;
		_valveAperture = isVanneOpen ? 1f : 0f;
	}

	void Update()
	{
		_doorAperture = Mathf.MoveTowards(_doorAperture, isDoorOpen ? 1f : 0f, AutoBoat.GATE_SPEED * Time.deltaTime);
		_valveAperture = Mathf.MoveTowards(_valveAperture, isVanneOpen ? 1f : 0f, AutoBoat.GATE_SPEED * Time.deltaTime);

		_door.door.localEulerAngles = new Vector3(0, _door.maxRotation * _doorAperture, 0);
		Vector3 vannePosition = _door.vanne.localPosition;
		vannePosition.y = Mathf.Lerp(_door.minVanneHeight, _door.maxVanneHeight, _valveAperture);
		_door.vanne.localPosition = vannePosition;
		if (_door.containValve)
		{
			_door.valve.localEulerAngles = new Vector3(0, 0, _door.maxValveRotation * _valveAperture);
		}
	}
}
