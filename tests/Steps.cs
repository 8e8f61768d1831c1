using System;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Frames run until a network event has reached the main loop, and what a phone printed.</summary>
public static class Steps
{
	/// <summary>Runs frames until done holds, for at most five seconds.</summary>
	public static void StepUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(5);
		while (!done() && DateTime.Now < end)
		{
			Engine.Step(0.02f);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	public static bool Printed(Phone phone, string line)
	{
		lock (phone.Lines) return phone.Lines.Contains(line);
	}
}
