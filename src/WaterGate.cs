using UnityEngine;

/// <summary>
/// The water side of a gate: its door and valve let water from the upstream body down to the
/// downstream one, the faster the higher the difference of levels, until both stand level.
/// </summary>
[RequireComponent(typeof(DoorAnimator))]
public class WaterGate : MonoBehaviour
{
	/// <summary>
	/// Volume per second through a fully open door or valve for a difference of 1.
	/// </summary>
	const float DOOR_FLOW = 20f;
	const float VALVE_FLOW = 4f;

	public WaterMesh _upstreamWater;
	public WaterMesh _downstreamWater;

	DoorAnimator _animator;

	void Awake()
	{
		_animator = GetComponent<DoorAnimator>();
	}

	public float Aperture
	{
		get { return Mathf.Max(_animator.DoorAperture, _animator.ValveAperture); }
	}

	public bool WaterJointVisibleWhenOpen
	{
		get { return _animator.DoorAperture == 1f; }
	}

	/// <summary>
	/// Door and valve together; positive downstream.
	/// </summary>
	public float CumulatedFlow
	{
		get
		{
			float difference = _upstreamWater.AverageWaterLevel - _downstreamWater.AverageWaterLevel;
			return (DOOR_FLOW * _animator.DoorAperture + VALVE_FLOW * _animator.ValveAperture) * Mathf.Sign(difference) * Mathf.Sqrt(Mathf.Abs(difference));
		}
	}

	void FixedUpdate()
	{
		// Never more than brings both bodies level, so the water does not swing.
		float difference = _upstreamWater.AverageWaterLevel - _downstreamWater.AverageWaterLevel;
		float levelling = difference / (1f / _upstreamWater._surface + 1f / _downstreamWater._surface);
		float volume = CumulatedFlow * Time.fixedDeltaTime;
		if (Mathf.Abs(volume) > Mathf.Abs(levelling))
		{
			volume = levelling;
		}
		_upstreamWater.Receive(-volume);
		_downstreamWater.Receive(volume);
	}
}
