/*
 * Builds ways by concatenating the children of waypointsParent[i] for each segment i. It starts at
 * waypointsFirst[i]'s sibling index, steps back by one when isReversed[i] is set and forward
 * otherwise, and stops before waypointsLast[i], which is appended last. With first at index 2 and
 * last at 5 going forward, children 2, 3 and 4 are added, followed by last.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReflexRoute : MonoBehaviour
{
	public Transform[] 		waypointsParent;
	public Transform[] 		waypointsFirst;
	public Transform[] 		waypointsLast;
	public bool[]			isReversed;
	
	public List<Transform>	ways;
	
	private int 			total;
	
	
	
	public void Init()
	{
		total = waypointsParent.Length;
		
		if (waypointsFirst.Length != total ||
		    waypointsLast.Length != total ||
		    isReversed.Length != total)
		{
			Debug.LogError("Route arrays size must be equal!");
			return;
		}
		
		ways = new List<Transform>(CountWaypoints());
		
		for (int i = 0; i < total; i++)
		{
			for (
				int j = waypointsFirst[i].GetSiblingIndex(), dj;
				j != waypointsLast[i].GetSiblingIndex();
				j = dj
			)
			{
				ways.Add(waypointsParent[i].GetChild(j));
				dj = isReversed[i] ? j - 1 : j + 1;
			}
			ways.Add(waypointsLast[i]);
		}
	}
	
	
	private int CountWaypoints()
	{
		int count = 0;
		for (int i = 0; i < total; i++)
		{
			int dist = waypointsLast[i].GetSiblingIndex() - waypointsFirst[i].GetSiblingIndex();
			if (dist < 0) { dist = -dist; }
			count += dist;
		}
		return count;
	}
}
