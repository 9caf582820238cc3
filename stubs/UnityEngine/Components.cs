// Stand-in for the Unity engine, not Unity's code: the built-in components and assets that src/ uses. Nothing is drawn
// or heard; each keeps the state that the scripts set and read.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	// A box of the given size around the object's position; a trigger reports what enters and stays in it.
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		public bool isTrigger;
	}

	public class Material : Object
	{
		public Material (string name)
		{
			this.name = name;
		}
	}

	public class Sprite : Object
	{
		public Sprite (string name)
		{
			this.name = name;
		}
	}

	public class HeaderAttribute : System.Attribute
	{
		public HeaderAttribute (string header)
		{
		}
	}
}
