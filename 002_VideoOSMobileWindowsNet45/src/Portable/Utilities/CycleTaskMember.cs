using System;
using System.Threading;

namespace VideoOS.Mobile.Portable.Utilities
{
	/// <summary>
	/// Runs an action on its own thread again and again, pausing between runs, until it is
	/// signalled to stop.
	/// </summary>
	public class CycleTaskMember
	{
		private readonly Action _action;
		private readonly Action _onStarted;
		private readonly Action _onStopped;
		private readonly int _pauseMs;
		private readonly ManualResetEvent _stop = new ManualResetEvent(false);

		/// <param name="onStarted">Called on the task's thread before the first run; may be null.</param>
		/// <param name="onStopped">Called on the task's thread after the last run; may be null.</param>
		public CycleTaskMember(Action action, Action onStarted, Action onStopped, int pauseMs)
		{
			_action = action;
			_onStarted = onStarted;
			_onStopped = onStopped;
			_pauseMs = pauseMs;
		}

		/// <summary>
		/// Names the task's thread.
		/// </summary>
		public string Name { get; set; }

		public void StartTask()
		{
			_stop.Reset();
			new Thread(Run) {Name = Name, IsBackground = true}.Start();
		}

		public void SignalTaskToStop()
		{
			_stop.Set();
		}

		private void Run()
		{
			_onStarted?.Invoke();
			do
			{
				_action();
			}
			while (!_stop.WaitOne(_pauseMs));
			_onStopped?.Invoke();
		}
	}
}
