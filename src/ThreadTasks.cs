using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs a message's DoThreadJob on a pool thread, so decoding stays off the main loop.
/// </summary>
public static class ThreadTasks
{
	public static void ScheduleTask (MessageClass task)
	{
		ThreadPool.QueueUserWorkItem (state => {
			try {
				task.DoThreadJob ();
			} catch (Exception e) {
				Debug.LogError ("ThreadTasks : " + e);
			}
		});
	}
}
