// Stand-in for Unity's UI, not Unity's code: the widgets keep what the scripts write; the start's look prints them.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color32 color = new Color32 (255, 255, 255, 255);
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public float fillAmount = 1;
		public Color32 color = new Color32 (255, 255, 255, 255);
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}
