/*
 * When triggered, sleeps waitTime seconds on a new thread and joins that thread, so Trigger
 * returns only after the delay.
 */
using System;
using System.Threading;
using UnityEngine;


[Serializable]
public sealed class WaitReaction : GeneratorReaction
{
	public int waitTime;

	public WaitReaction()
	{
	}

	public static WaitReaction Create()
	{
		return ScriptableObject.CreateInstance<WaitReaction>();
	}

	protected override void Trigger(TriggerEvent evt)
	{
		var thread = new Thread(() => Wait(waitTime));
		thread.Start();
		thread.Join();
	}

	static void Wait(int seconds)
	{
		Thread.Sleep(seconds * 1000);
	}
}
