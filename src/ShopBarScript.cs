/*
 * Draws a segmented bar by setting the sprite of every Image under this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBarScript : MonoBehaviour {
	public Sprite stateOff, stateOn, disable;
	Image[] images;

	void Awake () {
		images = GetComponentsInChildren<Image> (true); 
	}

	public void Show(int current, int limit){
		for (int i = 0; i < images.Length; i++) {
			// For example, with 6 images Show(2, 4) gives on, on, off, off, disable, disable.
			images[i].sprite = (i < current) ? stateOn : (i < limit) ? stateOff : disable;
		}
	}
}
