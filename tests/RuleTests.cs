/*
 * Checks three rules without loading a scene: how TrainStats packs four levels as digits of one
 * int, how ReflexRoute flattens waypoint segments, and which sprite each shop bar gets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
	[Fact]
	public void TrainStatsPackFourDigitsBehindALeadingOne ()
	{
		// Index 0 is the thousands digit and index 3 the ones digit; the leading 1 keeps five
		// digits, so 0 converts to 10000.
		MenuScript.TrainStats stats = 13343;
		Assert.Equal (new[] { 3, 3, 4, 3 }, Enumerable.Range (0, 4).Select (i => stats [i]));
		stats [2] = 5;
		Assert.Equal (13353, (int)stats);
		Assert.Equal (10000, (int)(MenuScript.TrainStats)0);
	}

	[Fact]
	public void RoutesFlattenForwardAndReversedSegmentsAndRefuseArraysOfUnequalLength ()
	{
		Transform w = new GameObject ("Waypoints").transform;
		for (int i = 0; i < 10; i++) {
			new GameObject ("W" + i).transform.SetParent (w);
		}
		ReflexRoute route = new GameObject ("Route").AddComponent<ReflexRoute> ();
		// Segment one runs W2 to W4 forward, segment two W8 down to W6 reversed, joined in order.
		route.waypointsParent = new[] { w, w };
		route.waypointsFirst = new[] { w.GetChild (2), w.GetChild (8) };
		route.waypointsLast = new[] { w.GetChild (4), w.GetChild (6) };
		route.isReversed = new[] { false, true };
		route.Init ();
		string[] flat = { "W2", "W3", "W4", "W8", "W7", "W6" };
		Assert.Equal (flat, route.ways.Select (t => t.name));

		// With isReversed shorter than the other arrays, Init leaves the previous list unchanged.
		route.isReversed = new[] { false };
		route.waypointsLast = new[] { w.GetChild (9), w.GetChild (6) };
		route.Init ();
		Assert.Equal (flat, route.ways.Select (t => t.name));
	}

	[Fact]
	public void ShopBarsShowOnThenOffUpToTheLimitThenDisabled ()
	{
		GameObject g = new GameObject ("Bar");
		for (int i = 0; i < 5; i++) {
			new GameObject ("Bar" + i).AddComponent<Image> ().transform.SetParent (g.transform);
		}
		// The fifth bar is inactive, so the lookup passes true to include it.
		g.transform.GetChild (4).gameObject.SetActive (false);
		ShopBarScript bar = g.AddComponent<ShopBarScript> ();
		bar.stateOn = new Sprite ("on");
		bar.stateOff = new Sprite ("off");
		bar.disable = new Sprite ("disabled");
		// Show(2, 4): two on, off through the fourth, the rest disabled.
		bar.Show (2, 4);
		Assert.Equal (new[] { "on", "on", "off", "off", "disabled" }, g.GetComponentsInChildren<Image> (true).Select (i => i.sprite.name));
	}
}
