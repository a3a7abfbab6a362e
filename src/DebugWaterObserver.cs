/*
 * Each LateUpdate sums the volume and influx of the observed water meshes. While _record is set,
 * it appends both to curves keyed by the time spent recording, which pauses along with recording.
 */
using UnityEngine;

public class DebugWaterObserver : MonoBehaviour
{
	public WaterMesh[] _observedWaterMeshes;
	
	public float _totalVolume;
	public float _totalInflux;

	public AnimationCurve _totalVolumeCurve;
	public AnimationCurve _totalInfluxCurve;
	public bool _record;
	float _recordTime;

	void LateUpdate()
	{
		_totalVolume = 0;
		_totalInflux = 0;

		foreach (WaterMesh waterMesh in _observedWaterMeshes)
		{
			_totalVolume += waterMesh.ComputeVolume();
			_totalInflux += waterMesh.ComputeInflux();
		}

		if (_record)
		{
			_recordTime += Time.deltaTime;
			_totalVolumeCurve.AddKey(_recordTime, _totalVolume);
			_totalInfluxCurve.AddKey(_recordTime, _totalInflux);
		}
	}
}
