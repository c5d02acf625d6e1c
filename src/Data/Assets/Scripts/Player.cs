/*
 * Serializable enum of the three player states: idle, walking and jumping.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum PlayerState {
	Idle,
	Walking,
	Jumping
}
