using UnityEngine;

using System;

/**
json object storing some details about reflect event
*/
[System.Serializable()]
public class ReflectEventDetails {
	public float mirrorAngle;
	public float[] mirrorPos;
	public float[] playerPos; // where player end up on reflect event

	public ReflectEventDetails() {
	}
	
	public virtual string ToJson()
	{
		// LitJson writes the public fields, so renaming a field changes the JSON keys.
		return LitJson.JsonMapper.ToJson(this);
	}
	
	public static string CreateToJson(float _mirrorAngle, Vector3 _mirrorPos, Vector3 _playerPos)
	{
		ReflectEventDetails details = new ReflectEventDetails();
		details.mirrorAngle = _mirrorAngle;
		// Positions are stored as float arrays from Utils.To2Array, not as Vector3.
		details.mirrorPos = Utils.To2Array(_mirrorPos);
		details.playerPos = Utils.To2Array(_playerPos);
		return details.ToJson();
	}
}
