/*
 * Ping-pongs the alpha of this object's white UILabel between lower and upper at a
 * frame-rate-independent rate, with setEnable pausing or resuming it.
 */
using System;
using UnityEngine;

[Serializable]
public class AlphaFlashLabel : MonoBehaviour
{

public int upper = 250;

public int lower = 100;

public int speed = 8;

private bool dir = true;

public float tmpVal;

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
				// Rate is 50*speed per second, so speed 8 moves 400 alpha units per second, about
				// 8 per frame at 50 fps.
				tmpVal = tmpVal + (Time.deltaTime * 50 * speed);
				if(tmpVal > 255) { tmpVal = 255; }
				if(tmpVal > upper) { dir = !dir; }
			}
			else
			{
				tmpVal = tmpVal - (Time.deltaTime * 50 * speed);
				if(tmpVal < 0) { tmpVal = 0; }
				if(tmpVal < lower) { dir = !dir; }
			}
			changeAlpha(tmpVal);
		}
	}
	
	public virtual void setEnable(bool en)
	{
		enable = en;
	}
	
	public virtual void changeAlpha(float val)
	{
		UILabel label = null;
		label = GetComponent("UILabel") as UILabel;
		label.color = new Color32(255, 255, 255, (byte)val);
	}
}
