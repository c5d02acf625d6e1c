/*
 * Serializable mover states: STILL, TARGET and DIRECTION.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum MoverState {
	STILL,
	TARGET,
	DIRECTION
}
