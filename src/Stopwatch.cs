/*
 * Lights twelve clock-face sprites one at a time, one every secondsPerTick seconds after
 * startTimer. It plays the ticking sound when the tenth lights, then stops without clearing the
 * face. The static startClock and clockTimer expose the running state to other code.
 */
using System;
using UnityEngine;

[Serializable]
public class Stopwatch : UnityEngine.MonoBehaviour {
	[NonSerialized]
	public static bool startClock = false;
	[NonSerialized]
	public static float clockTimer = 0.0f;
	private int ticker = 0;
	private float secondsPerTick;
	public GameObject[] tickerGUI;
	
	public virtual void  Start () {
		tickerGUI = new GameObject[12];
		for(int i=0; i<12; i++) {
			// Sprite names step by five, from "Sprite (5)" to "Sprite (60)".
			var cnt = i*5+5;
			tickerGUI[i] = GameObject.Find("Panel-Clock/Offset-Clock/Sprite ("+cnt+")");		
		}
		initClock(true);
	}
	
	public virtual void  Update () {
		if(startClock) {
			clockTimer += Time.deltaTime;
			
			// At most one sprite lights per frame; with spt 2, the first lights after 2 s and the
			// last after 24 s.
			if(clockTimer>(ticker+1)*secondsPerTick ) {
				tickerGUI[ticker].SetActive(true);
				ticker++;
				if(ticker==10)
				 AudioController.Play("ClockTicking");
			}
			
			if(ticker == 12)
				initClock(false);
		}		
	}
	
	public virtual void  initClock (bool clear) {
		startClock = false;
		clockTimer = 0;
		ticker = 0;
		secondsPerTick=1.0f;
		if(clear) clearAll();
	}
	
	public virtual void  startTimer (float spt) {
		initClock(true);
		secondsPerTick = spt;
		startClock = true;
	}
	
	public virtual void  clearAll () {
		for(int i=0; i<12; i++)
			tickerGUI[i].SetActive(false);			
	}
}
