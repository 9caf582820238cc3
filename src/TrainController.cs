/*
 * Sets up each wagon on Awake by finding the GM, taking its shared waypoint list and deriving an
 * index from the wagon's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainController : MonoBehaviour {
	public Material[] mat;
	private GM gm;
	public int index;		// индекс вагона
	private Transform tr;
	public Transform aim;		// цель вагона на данный момент
	public List<Transform> ways;
	public Transform wayPoint;
	[Header ("Vagon's position")]
	public int position;
	public float rotator;
	public GameObject renderMesh;


	// Use this for initialization
	void Awake() {
		gm = FindObjectOfType<GM>();
		tr = transform;
		if (gm != null) {
			// Assigns the same List object, so later changes to gm.ways show here too.
			ways = gm.ways;
		}
		// Index counts the opposite way, so position 1 gives index 5 and position 6 gives 0.
		index = 6 - position;
	}

	public void ChangeMat(int i){
		renderMesh.GetComponent<Renderer> ().material = mat [i];
	}
}
