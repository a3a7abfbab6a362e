using UnityEngine;

/// <summary>
/// A body of water: the lock chamber or a reach of the canal. Its surface stands at its object's
/// height, and the volume its gates move raises or lowers it over its area.
/// </summary>
public class WaterMesh : MonoBehaviour
{
	public float _surface = 1f;
	public float _bottom = -5f;

	float _influx;
	float _influxTime = -1f;

	public float AverageWaterLevel
	{
		get { return transform.position.y; }
	}

	public float ComputeVolume()
	{
		return (AverageWaterLevel - _bottom) * _surface;
	}

	/// <summary>
	/// What the gates brought in over the last fixed step, per second.
	/// </summary>
	public float ComputeInflux()
	{
		return _influxTime == Time.fixedTime ? _influx / Time.fixedDeltaTime : 0f;
	}

	public void Receive(float volume)
	{
		if (_influxTime != Time.fixedTime)
		{
			_influxTime = Time.fixedTime;
			_influx = 0f;
		}
		_influx += volume;
		transform.position = transform.position + new Vector3(0, volume / _surface, 0);
	}
}
