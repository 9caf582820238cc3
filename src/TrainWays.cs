/*
 * Holds a waypoint list and a helper that orders waypoints into a nearest-next path from a head
 * transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainWays : MonoBehaviour {

	public List<Transform> ways;

	// Use this for initialization
	void Start () {

	}

	/// <summary>
	/// Each pass swaps the remaining waypoint nearest the previous point into slot i, and the
	/// strict &gt; keeps the earlier one on ties. For example, with the head at x=0 and points at
	/// 5, 1, 3, the list becomes 1, 3, 5.
	/// </summary>
	void MySort(Transform _head, ref List<Transform> ways){
		Vector3 pos = _head.position;
		int index = 0;
		for (int i = 0; i < ways.Count; i ++){
			for (int j = i; j < ways.Count; j ++){
				if ((pos - ways[index].position).sqrMagnitude > (ways[j].position - pos).sqrMagnitude){
					index = j;
				}
			}
			Transform temp = ways[i];
			ways[i] = ways[index];
			ways[index] = temp;
			pos = ways[i].position;
			index = i + 1;
		}
	}
}
