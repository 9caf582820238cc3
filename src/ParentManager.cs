/*
 * Holds serialized entries that pair a prefab with a position, rotation and scale.
 */
using UnityEngine;

public class ParentManager : MonoBehaviour {

	[System.Serializable]
	public class ChildInfo
	{
		public Object prefab;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
	}

	public ChildInfo[] childsInfo;

}
