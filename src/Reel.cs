using UnityEngine;
using System.Collections.Generic;

public class Reel : MonoBehaviour
{
	int knownFrames = 0;
	float earliestTime;
	
	// Reel animation
	public float symbolHeight = 0.4f;
	public float symbolWidth = 0.4f;
	public float spinDuration = 5.6f;
	public float startDuration = 1.6f;
	public float maxSpinSpeed = 220.0f;
	public float idleSpinSpeed = 0.04f;
	public float minSpinSpeed = 0.015f;
	private bool lastSpin = true;
	public float lastSpinSlowDownDuration = 1.75f;
	public List< ReelSymbol > symbols = new List< ReelSymbol >();

	float startSpinTime;
	float peakSpinTime;
	float stopSpinTime;
	
	public ReelState state = ReelState.IDLE;
	
	ReelSymbol stopSymbol;
	
	private bool bStopNext = false;
	private float idleStopTime;
	public bool bCanFinish = false;
	
	private spinStateEnum spinPhase;
	
	void Start()
	{
		knownFrames = 0;
		earliestTime = Time.fixedTime;

		bottomOffset = symbolHeight*-2;
		Vector3 topPosition =  new Vector3(0, bottomOffset, 0);
		Vector3 middlePosition = new Vector3(0, symbolHeight, 0);
		
		foreach(Transform symbolTransform in transform)
		{
			ReelSymbol symbol = symbolTransform.GetComponent<ReelSymbol>();
			symbols.Add(symbol);
		}
		
		symbols.Sort();
		
		foreach(ReelSymbol symbol in symbols)
		{
			symbol.gameObject.SetActive(true);
			symbol.transform.localPosition = topPosition;
			topPosition += middlePosition;
		}
		
		topOffset = (symbols.Count - 2) * symbolHeight;
	}
	
	private float bottomOffset;
	private float topOffset;
	
	// Reels spin by cycling through the objects that make up the reel, changing their locations and appearance.
	// The actual object cycled is one position above the top of the reel in preparation
	// for full-speed cycling.
	
	// The positions use floating-point values which can sometimes wind up with tiny errors
	// when being inversely calculated, so there's always some error comparison going on.
	
	private float velocity;

	public AudioClip stopSpinSound;

	private float travelled;

	void Update()
	{
		knownFrames++;
		
		if (state != ReelState.SPINNING)
		{
			return;
		}
		
		float currentClock = Time.fixedTime;
		
		float distance = topOffset - bottomOffset;
		float slowDownDuration = stopSpinTime - peakSpinTime;
		
		// This is a goofy way to estimate frame-times because Unity
		// always reports zero on iPhone Devices.
		// So when we sample Time.fixedTime, we also count the number of
		// invoked Update() calls. That yields a very very very smooth render rate.
		
		float period = (currentClock - earliestTime) / (float)knownFrames;
		
		if(Time.fixedTime - startSpinTime > 6.0f)
		{
			spinPhase = spinStateEnum.LASTSPIN;
		}
		
		switch (spinPhase)
		{
		case spinStateEnum.SPEEDUP:
			if (currentClock <= peakSpinTime)
			{
				// accelerating up
				velocity = (currentClock - startSpinTime) / startDuration;
				velocity *= velocity;
				velocity *= maxSpinSpeed;
			}
			else
			{
				spinPhase = spinStateEnum.SLOWDOWN;
			}
			break;
		case spinStateEnum.SLOWDOWN:
			if (velocity > idleSpinSpeed)
			{
				// slow down
				velocity = (stopSpinTime - currentClock) / slowDownDuration;
				velocity *= velocity;
				velocity *= maxSpinSpeed;
				if (velocity < idleSpinSpeed)
				{
					velocity = idleSpinSpeed;
				}
			}
			else
			{
				spinPhase = spinStateEnum.IDLEING;
			}
			break;
		case spinStateEnum.IDLEING: // Just hanging out
			if (stopSymbol.transform.localPosition.y < velocity * period)
			{
				float lowerStopLimit = velocity * period;
				if (stopSymbol.transform.localPosition.y > -lowerStopLimit)
				{
					if (bCanFinish)
					{
						spinPhase = spinStateEnum.LASTSPIN;
						idleStopTime = currentClock + lastSpinSlowDownDuration;
						lastSpin = false;
					}
				}
			}
			break;
		case spinStateEnum.LASTSPIN: // Slow them against your will
			if (velocity > minSpinSpeed)
			{
				// slow down
				velocity = (idleStopTime - currentClock) / lastSpinSlowDownDuration;
				velocity *= velocity;
				velocity *= idleSpinSpeed;
				if (velocity < minSpinSpeed)
				{
					velocity = minSpinSpeed;
				}
			}
			else if (lastSpin)
			{
				if (stopSymbol.transform.localPosition.y < velocity * period)
				{
					
					float lowerStopLimit = velocity * period;
					
					if (stopSymbol.transform.localPosition.y > -lowerStopLimit)
					{
						bStopNext = false;
						spinPhase = spinStateEnum.BOUNCE;
					}
				}
			}
			break;
		case spinStateEnum.BOUNCE: // Come to a stop a bit more slowly if you can
			velocity -= minSpinSpeed * period * 6;
			if (velocity <= 0)
			{
				bStopNext = true;
			}
			if (stopSymbol.transform.localPosition.y > 0 && bStopNext)
			{
				velocity = stopSymbol.transform.localPosition.y / period;
				state = ReelState.FINISHED;
				
				SoundManager soundMan = SoundManager.GetInstance;
				soundMan.PlaySoundNoSource(stopSpinSound, soundMan.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
			}
			break;
		}
		
		foreach (ReelSymbol symbol in symbols)
		{
			float symbolPos = symbol.transform.localPosition.y;
			symbolPos -= velocity * period;
			while (symbolPos < bottomOffset)
			{
				symbolPos += topOffset - bottomOffset;
			}
			
			if (symbol.name == stopSymbol.name)
			{
				if (spinPhase == spinStateEnum.LASTSPIN && !lastSpin)
				{
					lastSpin = true;
				}
			}
			
			symbol.transform.localPosition = new Vector3(0,symbolPos,0);
			
			
		}
		
		if (Time.fixedTime - startSpinTime > 8.0f)
		{
			if (state != ReelState.FINISHED)
			{
				float stopPos = stopSymbol.transform.localPosition.y;
				while (stopPos < 0)
				{
					stopPos += topOffset - bottomOffset;
				}
				
				foreach (ReelSymbol symbol in symbols)
				{
					float symbolPos = symbol.transform.localPosition.y;
					symbolPos -= stopPos;
					while (symbolPos < bottomOffset)
					{
						symbolPos += topOffset - bottomOffset;
					}
					
					symbol.transform.localPosition = new Vector3(0,symbolPos,0);
				}
				
				SoundManager soundMan = SoundManager.GetInstance;
				soundMan.PlaySoundNoSource(stopSpinSound, soundMan.GetGuiSoundVol(), SoundManager.SoundType.GUISounds, 1.0f, 0.0f);
				
				state = ReelState.FINISHED;
			}
		}
	}
	
	// Triggers SPINNING state
	public void startSpin(float now, ReelOutcome outcomeSymbol)
	{
		startSpinTime = now;
		peakSpinTime = now + startDuration;
		stopSpinTime = now + spinDuration;
		
		spinPhase = spinStateEnum.SPEEDUP;
		
		foreach (ReelSymbol symbol in symbols)
		{
			if (symbol.name == outcomeSymbol.symbolName)
			{
				stopSymbol = symbol;
				break;
			}
		}
		
		state = ReelState.SPINNING;
	}
	
	// Provides a random symbol that will not cause a win
	public string RandomFiller(string winningSymbol = "")
	{
		while(true)
		{
			ReelSymbol symbol = symbols[Random.Range(0, symbols.Count)];
			if((symbol.name != winningSymbol) && symbol.isFiller)
			{
				return symbol.name;
			}
		}
	}
}

public class ReelOutcome
{
	public string symbolName;
	public bool winning = false;
	
	public ReelOutcome(string symbolName, bool winning)
	{
		this.symbolName = symbolName;
		this.winning = winning;
	}
}
