using System;
using System.IO;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static Check;

public class RuleTests
{
	[Fact]
	public void ProfileUnlocksInsideGroupsAndAtAFinishedGroupsEnd () {
		Engine.Reset();
		// A fresh prefs file, so no earlier unlocks carry over.
		PlayerPrefs.path = Path.GetTempFileName();
		Profile p = new GameObject("profile").AddComponent<Profile>();
		Assert.True(p.IsLevelUnlocked(0) && !p.IsLevelUnlocked(1));
		// Group 2 holds levels 8..12. Group 6 holds only level 21.
		Assert.True(p.GetFirstLevel(2) == 8 && p.GetLastLevel(2) == 12 && p.GetFirstLevel(6) == 21 && p.GetLastLevel(6) == 21);
		Assert.True(p.IsLastLevelOfGroup(12) && !p.IsLastLevelOfGroup(11) && !p.IsLastLevelOfGroup(13));
		// inside a group: beating or skipping a level unlocks the next
		p.OnBeatLevel(0);
		Assert.True(p.IsLevelUnlocked(1) && !p.IsLevelUnlocked(2));
		Assert.True(!p.CanSkipLevel(0) && p.CanSkipLevel(1));
		p.OnSkipLevel(1);
		Assert.True(p.IsLevelUnlocked(2) && !p.CanSkipLevel(1));
		p.OnSkipLevel(2);
		// a group's last level can't be skipped, and beating it with the group unfinished opens nothing
		Assert.False(p.CanSkipLevel(3));
		// Skipped levels don't finish a group, so beating level 3 after skipping 1 and 2 opens
		// nothing.
		p.OnBeatLevel(3);
		Assert.False(p.GetIsGroupFinished(0) || p.IsLevelUnlocked(4));
		p.OnBeatLevel(1);
		p.OnBeatLevel(2);
		Assert.True(p.GetIsGroupFinished(0) && !p.GetIsGroupFinished(1));
		// Beating the last level again once the group is finished opens the next group.
		p.OnBeatLevel(3);
		Assert.True(p.IsLevelUnlocked(4) && !p.IsLevelUnlocked(5));
		// the rest of the game: the last group's level opens, nothing past it
		for (int i = 4; i < 21; i++) p.OnBeatLevel(i);
		Assert.True(p.IsLevelUnlocked(21) && !p.HasBeatGame());
		p.OnBeatLevel(21);
		p.OnSkipLevel(21);
		// Nothing exists past level 21, so levelAvail22 is never written.
		Assert.True(p.HasBeatGame() && PlayerPrefs.GetInt("levelAvail22", 0) == 0);
	}

	[Fact]
	public void ParameterAnimationWaitsLoopsClampsAndCycles () {
		ParameterAnimation a = new ParameterAnimation { duration = 1, delay = 0.5f };
		a.Play();
		// At 0.02 s an update, 20 updates make 0.4 s, still inside the 0.5 s delay.
		for (int i = 0; i < 20; i++) a.Update();
		Assert.Equal(0, a.GetFraction());
		// At 1.0 s, half the duration has run past the delay.
		for (int i = 0; i < 30; i++) a.Update();
		Assert.Equal(0.5f, a.GetFraction(), 3);
		// At 1.8 s it has passed the end, clamps at 1 and stops.
		for (int i = 0; i < 40; i++) a.Update();
		Assert.True(!a.IsPlaying() && a.GetFraction() == 1);
		// A linear fraction past 1 is clamped.
		a.SetLinearFraction(3);
		Assert.Equal(1, a.GetLinearFraction(), 5);
		// looping: it waits too, keeps playing and wraps
		ParameterAnimation loop = new ParameterAnimation { duration = 0.4f, looping = true, delay = 0.1f };
		loop.Play();
		// 0.06 s, still inside the 0.1 s delay.
		for (int i = 0; i < 3; i++) loop.Update();
		Assert.Equal(0, loop.GetFraction());
		// At 0.6 s, 0.5 s has run past the delay. 0.5 mod 0.4 = 0.1, which is 0.25 of the
		// duration.
		for (int i = 0; i < 27; i++) loop.Update();
		Assert.True(loop.IsPlaying() && Math.Abs(loop.GetFraction() - 0.25f) < 1e-3f);
		// sincycle: from 0 up to 1 at the middle and back
		ParameterAnimation sin = new ParameterAnimation { tweening = "sincycle" };
		float[] at = { 0, 0.25f, 0.5f, 0.75f, 1 }, want = { 0, 0.5f, 1, 0.5f, 0 };
		for (int i = 0; i < at.Length; i++) {
			sin.SetLinearFraction(at[i]);
			Assert.Equal(want[i], sin.GetFraction(), 4);
		}
	}

	[Fact]
	public void SlidingValueSnapsAtItsGoalAndSlidesInAGivenTime () {
		SlidingValue v = new SlidingValue();
		v.SetSpeed(3);
		v.SlideTo(1);
		// 3 per second for 0.2 s gives 0.6.
		v.Update(0.2f);
		Assert.True(Math.Abs(v.Get() - 0.6f) < 1e-4f && v.GetIsSliding());
		// Another step would reach 1.2, so it stops at the goal instead.
		v.Update(0.2f);
		Assert.True(v.Get() == 1 && !v.GetIsSliding());
		// the speed's sign follows the goal
		v.SlideTo(-1);
		// The speed keeps its size of 3 but heads down: 1 - 0.3 = 0.7.
		v.Update(0.1f);
		Assert.Equal(0.7f, v.Get(), 4);
		v.SlideTo(0.7f);
		Assert.False(v.GetIsSliding());
		// SlideTo with a time arrives in that time whatever the distance
		v.SlideTo(4.7f, 2);
		// A distance of 4 in 2 s gives 2 per second, so after 1 s the value is 2.7.
		v.Update(1);
		Assert.True(Math.Abs(v.Get() - 2.7f) < 1e-4f && v.GetIsSliding());
		v.Update(1.01f);
		Assert.True(v.Get() == 4.7f && !v.GetIsSliding());
	}

	[Fact]
	public void FadeableSourceAttacksReleasesStopsAndFades () {
		Engine.Reset();
		AudioSource src = new GameObject("music").AddComponent<AudioSource>();
		// From the numbers below: the level climbs 0 to 1 in 1 s, falls 1 to 0 in 0.5 s, and the
		// volume is the level times 0.8.
		FadeableSource f = new FadeableSource(src, 1, 0.5f, 0.8f);
		f.Play();
		f.FadeIn();
		// 0.25 s into the 1 s rise. The volume is 0.25 * 0.8 = 0.2.
		f.Update(0.25f);
		Assert.Equal(0.25f, f.GetLevel(), 4);
		Assert.Equal(0.2f, src.volume, 4);
		f.Update(1);
		Assert.True(f.GetLevel() == 1 && f.state == "sustain");
		f.SetStopOnFadeOut(true);
		f.FadeOut();
		f.Update(0.25f);
		Assert.True(f.GetLevel() == 0.5f && src.isPlaying);
		// The level reaches 0, and with stop on fade out set the source stops.
		f.Update(0.3f);
		Assert.True(f.GetLevel() == 0 && f.state == "stopped" && !src.isPlaying);
		// a fade slides to its level in its time, then sustains
		f.FadeTo(0.5f, 0.5f);
		f.Update(0.25f);
		Assert.True(f.GetLevel() == 0.25f && f.state == "fade");
		f.Update(0.5f);
		Assert.True(f.GetLevel() == 0.5f && f.state == "sustain");
		// A level of 0.5 times 0.8.
		Assert.Equal(0.4f, src.volume, 4);
	}

	[Fact]
	public void PositionAnimationOscillatesAndDecays () {
		Engine.Reset();
		PositionAnimation pa = new GameObject("shaker").AddComponent<PositionAnimation>();
		pa.transform.localPosition = new Vector3(2, 1, 0);
		pa.offset = new Vector3(1, 0.5f, 0);
		Engine.Load();
		pa.Play();
		// two cycles: the crests at 1/8 and 5/8, shrunk by 1 - f^2
		pa.anim.SetLinearFraction(0.125f);
		// Two cycles over the run put the crests at 1/8 and 5/8. The decay factor 1 - f^2 shrinks
		// them.
		Near(new Vector3(1, 0.5f, 0) * (1 - 0.125f * 0.125f), pa.GetCurrentOffset());
		pa.anim.SetLinearFraction(0.625f);
		Near(new Vector3(1, 0.5f, 0) * (1 - 0.625f * 0.625f), pa.GetCurrentOffset());
		pa.anim.SetLinearFraction(1);
		Near(Vector3.zero, pa.GetCurrentOffset());
		pa.doDecay = false;
		pa.anim.SetLinearFraction(0.625f);
		Near(new Vector3(1, 0.5f, 0), pa.GetCurrentOffset());
		// played, it moves its object about where it was
		pa.doDecay = true;
		pa.Play();
		// The offset after the frames is added to the starting position (2, 1, 0).
		Frames(6);
		Near(new Vector3(2, 1, 0) + pa.GetCurrentOffset(), pa.transform.localPosition);
		Assert.True(pa.transform.localPosition.x > 2.5f);
	}

	/// <summary>
	/// BeginUpdate must come first each frame. The order of the CheckSlice calls sets the slice
	/// order, with lengths 0.11, 0.045 and 0.1 s.
	/// </summary>
	static int Slice (SlicedAnimation a) {
		a.BeginUpdate();
		if (a.CheckSlice(0.11f)) return 0;
		if (a.CheckSlice(0.045f)) return 1;
		if (a.CheckSlice(0.1f)) return 2;
		return -1;
	}

	[Fact]
	public void SlicedAnimationStepsThroughItsSlicesInTime () {
		Engine.Reset();
		SlicedAnimation a = new SlicedAnimation();
		Assert.Equal(-1, Slice(a));
		a.Play();
		string seen = "", starts = "";
		for (int i = 0; i < 15; i++) {
			Engine.Frame();
			seen += Slice(a) + " ";
			starts += a.JustStartedSlice() ? i + " " : "";
		}
		// frames at 0.02 s: slice 0 up to 0.11 s, slice 1 up to 0.155 s, slice 2 up to 0.255 s
		Assert.Equal("0 0 0 0 0 1 1 2 2 2 2 2 -1 -1 -1 ", seen);
		// Frame 12, where the last slice ends, also counts as a start.
		Assert.Equal("0 5 7 12 ", starts);
		a.Play();
		Frames(3);
		Assert.Equal(0, Slice(a));
		// 3 frames give 0.06 s into the first slice, which is 0.11 s long.
		Assert.Equal(0.06f / 0.11f, a.GetSliceFraction(), 3);
		a.Stop();
		Assert.Equal(-1, Slice(a));
	}

	[Fact]
	public void PulserSwellsATextOrAScaleAndStopsAtItsEnd () {
		Engine.Reset();
		GUIText text = new GameObject("label").AddComponent<GUIText>();
		text.fontSize = 20;
		Pulser tp = text.gameObject.AddComponent<Pulser>(), bp = new GameObject("box").AddComponent<Pulser>(), lp = new GameObject("spin").AddComponent<Pulser>();
		Transform box = bp.transform, spin = lp.transform;
		box.localScale = new Vector3(1, 2, 1);
		bp.scales = new Vector3(2, 3, 1);
		lp.looping = true;
		Engine.Load();
		foreach (Pulser p in new Pulser[] { tp, bp, lp }) {
			p.duration = 0.2f;
			p.Play();
		}
		int maxFont = 0;
		// 5 frames of 0.02 s reach 0.1 s, the middle of the 0.2 s pulse.
		for (int i = 0; i < 5; i++) {
			Engine.Frame();
			maxFont = Math.Max(maxFont, text.fontSize);
		}
		// at the middle of the pulse: the font near its maximum, the scale times scales
		Assert.True(maxFont >= 29, "font grew to " + maxFont);
		// The starting scale (1, 2, 1) times scales (2, 3, 1).
		Near(new Vector3(2, 6, 1), box.localScale);
		// past its end: stopped at its start size, while the looping one goes on
		Frames(7);
		Assert.Equal(20, text.fontSize);
		Near(new Vector3(1, 2, 1), box.localScale);
		Frames(3);
		Assert.Equal(20, text.fontSize);
		Near(new Vector3(1, 2, 1), box.localScale);
		Assert.True(spin.localScale.x > 1.5f, "loop at " + spin.localScale);
	}

	// a step's record of the messages Footprints sends it
	public class Seen : MonoBehaviour
	{
		/// <summary>
		/// Static so every step writes to one log. Each test clears it first.
		/// </summary>
		public static List<string> log = new List<string>();
		public void Play () { log.Add("play " + name); }
		public void SkipToEnd () { log.Add("end " + name); }
	}

	[Fact]
	public void FootprintsLayStepsAlongTheCurveAndTriggerThemInOrder () {
		Engine.Reset();
		Seen.log.Clear();
		SubdivisionCurve sc = new GameObject("curve").AddComponent<SubdivisionCurve>();
		for (int i = 0; i < 3; i++) {
			Transform pt = new GameObject("00" + i).transform;
			pt.parent = sc.transform;
			pt.position = new Vector3(1, 2 * i, 0);
		}
		GameObject step = new GameObject("step");
		step.AddComponent<Pulser>().playOnAwake = true;
		step.AddComponent<Seen>();
		Engine.MakePrefab(step);
		Footprints fp = new GameObject("prints").AddComponent<Footprints>();
		// Step positions come from the curve through the three child points, a straight line from
		// y 0 to 4 at x 1.
		fp.curveGen = new CurveGenInfo { enabled = true, curve = sc, stepPrefab = step, stepDistance = 0.45f, stepsPerSec = 4 };
		Engine.Load();
		fp.Play();
		// up a line 4 long: 8 steps, 0.45 apart, right and left of it in turn, turned to face along it
		Assert.Equal(8, fp.transform.childCount);
		for (int i = 0; i < 8; i++) {
			Transform t = fp.transform.GetChild(i);
			Assert.Equal("prints_print" + i, t.name);
			// Steps alternate 0.1 to the right and 0.1 to the left of the line.
			Near(new Vector3(i % 2 == 0 ? 1.1f : 0.9f, 0.45f * i, 0), t.position);
			Near(new Vector3(-1, 0, 0), t.up);
		}
		// 2 s of playback: a step each 1/8 of it, in order
		Frames(30);
		// At 4 steps a second, 30 frames (0.6 s) reach the steps at 0, 0.25 and 0.5 s.
		Assert.Equal(new List<string> { "play prints_print0", "play prints_print1", "play prints_print2" }, Seen.log);
		Assert.True(fp.transform.GetChild(0).localScale.x > 1.2f);
		// stopped, the steps not yet reached rest at their own scale
		fp.Stop();
		// Only the steps already played may be scaled.
		for (int i = Seen.log.Count; i < 8; i++) Near(Vector3.one, fp.transform.GetChild(i).localScale);
		// skipped to the end: every step told so, in order, and none played after
		Seen.log.Clear();
		fp.SkipToEnd();
		Frames(100);
		Assert.Equal(8, Seen.log.Count);
		for (int i = 0; i < 8; i++) Assert.Equal("end prints_print" + i, Seen.log[i]);
		// with no curve generation and no curve, it plays the steps it already has
		Seen.log.Clear();
		Footprints own = new GameObject("own").AddComponent<Footprints>();
		new GameObject("mark").AddComponent<Seen>().transform.parent = own.transform;
		own.Play();
		Frames(5);
		Assert.Equal(new List<string> { "play mark" }, Seen.log);
	}

	[Fact]
	public void UtilsShiftAndFind () {
		// a square poking out of another is moved back inside, on each side
		Square2D a = new Square2D { center = new Vector2(0, 0), radius = 1 };
		// The outer square spans y 1..5, so the inner one's bottom moves from -1 up to 1.
		Utils.ShiftSquare(a, new Square2D { center = new Vector2(0.5f, 3), radius = 2 });
		Assert.Equal(new Vector2(0, 2), a.center);
		Square2D b = new Square2D { center = new Vector2(2.5f, 4.5f), radius = 1 };
		Utils.ShiftSquare(b, new Square2D { center = new Vector2(0, 0), radius = 3 });
		// Both coordinates overshoot the limit 3 by 0.5 and are pulled back to 2.
		Assert.Equal(new Vector2(2, 2), b.center);
		Assert.Equal(1, Utils.FindFirst(new bool[] { false, true, true }));
		Assert.Equal(-1, Utils.FindFirst(new bool[] { false, false }));
		// the nearest ancestor with the component, never the start itself
		Engine.Reset();
		GameObject top = new GameObject("top"), mid = new GameObject("mid"), low = new GameObject("low"), leaf = new GameObject("leaf");
		mid.transform.parent = top.transform;
		low.transform.parent = mid.transform;
		leaf.transform.parent = low.transform;
		foreach (GameObject go in new GameObject[] { top, mid, leaf }) go.AddComponent<Light>();
		// The search starts at the parent: leaf's own Light is skipped and low has none.
		Assert.Same(mid, Utils.FindAncestorWithComponent(typeof(Light), leaf));
		Assert.Same(top, Utils.FindAncestorWithComponent(typeof(Light), mid));
		Assert.Null(Utils.FindAncestorWithComponent(typeof(Light), top));
		Assert.Null(Utils.FindAncestorWithComponent(typeof(Camera), leaf));
	}

	[Fact]
	public void MatrixGrowsOnResetAndWritesItsRows () {
		Matrix m = new Matrix();
		// Growing allocates anew and logs it.
		Assert.Contains("Re-allocating", Errors(() => m.Reset(2, 3)));
		Assert.Equal(6, m.data.Length);
		// Row-major: (1,2) in 3 columns is data[1 * 3 + 2] = data[5].
		m.Set(1, 2, 5);
		m.Set(0, 1, 7);
		Assert.True(m.Elm(1, 2) == 5 && m.data[5] == 5 && m.data[1] == 7);
		// smaller: no new memory, zeroed
		Assert.Equal("", Errors(() => m.Reset(1, 2)));
		Assert.True(m.data.Length == 6 && m.Elm(0, 1) == 0);
		m.Reset(new double[] { 1, 2, 3, 4, 5, 6 }, 2);
		// 6 values in 2 columns make 3 rows. The last column of row 1 is 4.
		Assert.True(m.numRows() == 3 && m.Elm(2, 1) == 6 && m.GetLastCol(1) == 4);
		MemoryStream ms = new MemoryStream();
		StreamWriter sw = new StreamWriter(ms);
		m.Reset(new double[] { 1, 2, 3, 4 }, 2);
		m.WriteAscii(sw);
		sw.Flush();
		// Each value is followed by a tab, and each row ends with a newline.
		Assert.Equal("1\t2\t" + sw.NewLine + "3\t4\t" + sw.NewLine, System.Text.Encoding.UTF8.GetString(ms.ToArray()));
		// data that doesn't fill whole rows is an error
		Assert.Contains("Assert failed", Errors(() => m.Reset(new double[] { 1, 2, 3 }, 2)));
	}

	[Fact]
	public void HexTilerNeighboursTouchOnOddAndEvenRows () {
		Engine.Reset();
		HexTiler tiler = new GameObject("tiles").AddComponent<HexTiler>();
		// in order: up, up-right, down-right, down, down-left, up-left, for a 0.75 x 0.5 offset
		float[] dx = { 0, 0.75f, 0.75f, 0, -0.75f, -0.75f }, dy = { 1, 0.5f, -0.5f, -1, -0.5f, 0.5f };
		foreach (int row in new int[] { 3, 4 }) {
			// Row 3 and row 4 test the odd and even row offsets.
			Vector3 at = tiler.GetGlobalPosition(row, 2);
			for (int k = 0; k < 6; k++) {
				IxdeVia.Int2 n = HexTiler.GetNbor(row, 2, k);
				Near(at + new Vector3(dx[k], dy[k], 0), tiler.GetGlobalPosition(n.i, n.j));
			}
			// A direction of 6 gives back the tile itself.
			IxdeVia.Int2 self = HexTiler.GetNbor(row, 2, 6);
			Assert.True(self.i == row && self.j == 2);
		}
	}

	[Fact]
	public void ReflectDetailsWriteTheAngleAndTwoPositions () {
		// the reflect event: the angle and the two positions' x and y
		JsonElement e = JsonDocument.Parse(ReflectEventDetails.CreateToJson(0.5f, new Vector3(1, 2, 3), new Vector3(-1.5f, 4, 9))).RootElement;
		// Only x and y of the positions are written. Their z values are dropped.
		Assert.Equal("0.5 [1,2] [-1.5,4]", e.GetProperty("mirrorAngle").GetRawText() + " " + e.GetProperty("mirrorPos").GetRawText() + " " + e.GetProperty("playerPos").GetRawText());
	}
}
