// What the test files share: the engine's log captured around a call, frames run, and near-equal positions.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public static class Check
{
	// what Debug.Log and Debug.LogError wrote while act ran
	public static string Errors (Action act) {
		TextWriter old = Console.Error;
		StringWriter sw = new StringWriter();
		Console.SetError(sw);
		// The old writer is restored in finally, even when act throws.
		try { act(); } finally { Console.SetError(old); }
		return sw.ToString();
	}

	public static void Frames (int n) {
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	public static void Near (Vector3 expected, Vector3 actual) {
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	public static void Near (float x, float y, Vector2 actual) {
		// Vector2s widen to Vector3 with z 0, so only x and y are compared.
		Near(new Vector2(x, y), actual);
	}
}
