/*
 * Frame-stepped timers: UTimer accumulates the dt its owner passes to Step, UTimerAlwaysActive
 * ignores dt and compares real time against its start, and UTimerGroup steps a list of either kind
 * in insertion order. Completion is checked only inside Step, so callbacks fire on the first step
 * at or past the duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class UTimer : IUTimer
{
	public delegate void OnComplete();

	private float timer;
	public bool paused;
	public float duration;
	public OnComplete onComplete;
	public bool autoLoop;
	public int numLoops;
	private readonly bool alwaysTick;

	public UTimer(float duration) : this(duration, null) { }

	public int maxLoops = -1;	// only meaningful with autoLoop==true, otherwise ignored
		
	public UTimer(float duration, OnComplete onComplete, bool alwaysTick=false) 
	{
		this.duration = duration;
		this.onComplete = onComplete;
		this.alwaysTick = alwaysTick;
		timer = 0;
		paused = false;
		autoLoop = false;
		numLoops = 0;
	}

	public void Step(float dt)
	{
		if (paused)
			return;

		timer += dt;
		if (isComplete())
		{
			numLoops++;
			// maxLoops <= 0 loops forever; with autoLoop and maxLoops 3 the callback fires three
			// times and the third completion pauses the timer.
			bool loop = autoLoop && ((maxLoops <= 0) || (numLoops < maxLoops));
			// Resetting to 0 drops overshoot: with duration 1, a timer at 1.2 restarts at 0, not
			// 0.2.
			if (loop)
				timer = 0;
			else
				paused = true;
			
			if (onComplete != null)
				onComplete();
		}
	}

	public bool isComplete() { return timer >= duration; }
	public bool isRunning() { return !paused; }

	public void Stop() { timer = 0; paused = true; }
	public void Pause() { paused = true; }
	/// <summary>
	/// A finished timer stays at or past duration, so Start without Stop or Restart completes again
	/// on the next Step.
	/// </summary>
	public void Start() { paused = false; }
	public void Resume() { paused = false; } // same as start.
	public void Restart() { Stop(); Start(); }
	public void Reset() { numLoops = 0; Restart(); }
}

// always updated regardless of Time.timeScale. Keep in mind the granularity of 
// the updates is restricted by the Unity/device framerate
public class UTimerAlwaysActive : IUTimer
{
	public delegate void OnComplete();

	private float startTimer;
	private bool paused;
		
	/// <summary>
	/// Pause leaves startTimer alone, so time spent paused still counts after Resume.
	/// </summary>
	public float elapsed { get { return Time.realtimeSinceStartup - startTimer; } }
	public float duration;
	public OnComplete onComplete;
	public bool autoLoop;

	public UTimerAlwaysActive(float duration) : this(duration, null) { }
		
	public UTimerAlwaysActive(float duration, OnComplete onComplete) 
	{
		this.duration = duration;
		this.onComplete = onComplete;
		paused = false;
		autoLoop = false;
		startTimer = Time.realtimeSinceStartup;
	}

	public void Step(float dt)
	{
		if (paused)
			return;

		// dt is ignored; completion depends only on real time since the last Start.
		if (isComplete())
		{
			if (autoLoop)
				Restart();
			else
				paused = true;
			
			if (onComplete != null)
				onComplete();
		}
	}

	public bool isComplete() { return elapsed >= duration; }
	public bool isRunning() { return !paused; }

	public void Stop() { paused = true; startTimer = Time.realtimeSinceStartup; }
	public void Start() { paused = false; startTimer = Time.realtimeSinceStartup; }
	public void Restart() { Stop(); Start(); }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }
}

public interface IUTimer
{
	void Step(float dt);
}

public class UTimerGroup
{
	public List<IUTimer> timers;
	public bool paused;

	public UTimerGroup()
	{
		timers = new List<IUTimer>();
	}

	public T Add<T>(T newTimer) where T : IUTimer
	{
	    timers.Add(newTimer);
		return newTimer;
	}

	public void Step(float dt)
	{
		// A paused group steps none of its timers and leaves each timer's own paused flag
		// unchanged.
		if (paused)
			return;

		for (int i=0; i<timers.Count; ++i)
			timers[i].Step(dt);
	}

	public void Clear()
	{
		timers.Clear();
	}
}
