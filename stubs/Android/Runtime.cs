// Stand-in for Android.Runtime, and the host's side of the stand-in platform: the device's data folder,
// the app's main thread with its message queue, and the log of what happens outside the app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer }

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	internal static class StandIn
	{
		internal static string DataDir = ".";
		internal static readonly MainThread Main = new MainThread();
		static readonly List<string> log = new List<string>();

		internal static void Log(string line) { lock (log) log.Add(line); }

		internal static List<string> TakeLog()
		{
			lock (log)
			{
				var lines = new List<string>(log);
				log.Clear();
				return lines;
			}
		}
	}

	/// <summary>The main (UI) thread: posted work runs in order on the thread that pumps it; async void
	/// handlers count as running until they end.</summary>
	internal class MainThread : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		int operations;
		internal Thread Thread;

		public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
		public override void OperationStarted() => Interlocked.Increment(ref operations);
		public override void OperationCompleted() => Interlocked.Decrement(ref operations);

		internal void Post(Action action) => queue.Add(action);

		internal void Run(Action action)
		{
			if (Thread.CurrentThread == Thread) action(); else Post(action);
		}

		/// <summary>Pumps until nothing is queued, no async handler or pool work runs and done() holds, for a quiet while.</summary>
		internal void RunUntilIdle(Func<bool> done = null)
		{
			var quiet = Stopwatch.StartNew();
			while (quiet.ElapsedMilliseconds < 100)
			{
				ThreadPool.GetAvailableThreads(out var available, out _);
				ThreadPool.GetMaxThreads(out var max, out _);
				if (queue.TryTake(out var action, 10)) action();
				else if (operations == 0 && ThreadPool.PendingWorkItemCount == 0 && available == max && (done == null || done())) continue;
				quiet.Restart();
			}
		}
	}
}
