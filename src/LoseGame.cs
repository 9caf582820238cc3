/*
 * Reports a missed station to GM when the Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class LoseGame : MonoBehaviour
{
	public int routeID;
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player") {
			FindObjectOfType<GM> ().isWin = false;
			FindObjectOfType<GM> ().WinLose (routeID);
		}
	}
}
