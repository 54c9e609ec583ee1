// Stand-in for the NGUI widgets the scripts read and write: components holding the state
// (text, colour, slider value, checkbox, input focus, root height), with no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
}

public class UISprite : UIWidget
{
}

public class UISlicedSprite : UISprite
{
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked = true;
}

public class UIInput : MonoBehaviour
{
	public bool selected;
}

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;
}

public static class NGUITools
{
	public static float soundVolume = 1f;
}
