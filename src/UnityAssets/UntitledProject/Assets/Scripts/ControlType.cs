/*
 * Serializable enum of two control modes: Passive and Active.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum ControlType
{
	Passive,
	Active
}
