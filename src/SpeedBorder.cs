/*
 * A trigger zone that, when a Player-tagged collider enters, writes its limit into the GM's speed
 * limit and label.
 */
using UnityEngine;

public class SpeedBorder : MonoBehaviour {

	public int limit;               // скорость, с которой можно будет проехать данную границу

	void OnTriggerEnter(Collider other){
		if (other.tag == "Player") {
			// Both branches store the same limit, and zero only changes the label to "stop".
			if (limit == 0){
				FindObjectOfType<GM>().speedLimitText.text = "stop";
				FindObjectOfType<GM>().speedLimit = limit;
			}
			else{
				FindObjectOfType<GM>().speedLimitText.text = limit.ToString();
				FindObjectOfType<GM>().speedLimit = limit;
			}
		}
	}
}
