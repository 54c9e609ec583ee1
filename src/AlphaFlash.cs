/*
 * Ping-pongs the alpha of this object's UISlicedSprite between lower and upper, moving speed units
 * per frame while enable is set and keeping its color fixed.
 */
using System;
using UnityEngine;

[Serializable]
public class AlphaFlash : MonoBehaviour
{

public int upper = 250;

public int lower = 100;

public int speed = 8;

private bool dir = true;

public int tmpVal;

private float timer;

public bool enable = true;

	public virtual void Start()
	{
		timer = 0;
		tmpVal = upper;
		changeAlpha(tmpVal);
	}
	
	public virtual void Update()
	{
		if(enable)
		{
			if(dir)
			{
				tmpVal = tmpVal + speed;
				// Clamping keeps the byte cast in range; e.g. 250+8 gives 258, stored as 255.
				if(tmpVal > 255)
					tmpVal = 255;
				if(tmpVal > upper)
					dir = !dir;
			}
			else
			{
				tmpVal = tmpVal - speed;
				if(tmpVal < 0)
					tmpVal = 0;
				if(tmpVal < lower)
					dir = !dir;
			}
			changeAlpha(tmpVal);
		}
	}
	
	public virtual void changeAlpha(int val)
	{
		UISlicedSprite sp = null;
		sp = GetComponent("UISlicedSprite") as UISlicedSprite;
		sp.color = new Color32(15, 170, 223, (byte)val);
	}
}
