/*
 * Base class for work run on a thread-pool thread and polled from the main thread. StartJob clears
 * IsDone and queues Run, which calls ThreadFunction and then sets IsDone. Update, or the WaitFor
 * coroutine, calls OnFinished once IsDone is true. Every access to IsDone is locked.
 */
using System.Threading;
using System.Collections.Generic;

public class MultithreadedJob
{
	private bool isDone;
	private object handle;

	public MultithreadedJob()
	{
		isDone = true;
		handle = new object();
	}

	public virtual bool IsDone
	{
		get
		{
			bool tmp;
			lock (handle)
			{
				tmp = isDone;
			}
			return tmp;
		}
		set
		{
			lock (handle)
			{
				isDone = value;
			}
		}
	}

	public virtual void StartJob()
	{
		IsDone = false;
		ThreadPool.QueueUserWorkItem(Run);
	}

	public virtual void AbortJob()
	{
	}

	protected virtual void ThreadFunction()
	{ }

	protected virtual void OnFinished()
	{ }

	/// <summary>
	/// OnFinished runs on every call while IsDone is true, even before any job has started, because
	/// the constructor sets it true.
	/// </summary>
	public virtual bool Update()
	{
		if (IsDone)
		{
			OnFinished();
			return true;
		}
		return false;
	}

	public System.Collections.IEnumerator WaitFor()
	{
		while(!Update())
		{
			yield return null;
		}
	}

	private void Run(object state)
	{
		ThreadFunction();
		IsDone = true;
	}
}
