/*
 * Runs an await or a function on the UI thread and hands its result or exception back to the
 * calling async flow; it also bounds a task by a timeout.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Dallenor.Utils
{
	public static class TaskUtils
	{

		public static async Task AwaitTaskOnMainThreadAsync(Task task)
		{

			// One event per call, signalled after the work ends whether or not it threw.
			System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
			threadLock.Reset();

			Exception resultException = null;

			// A pool thread blocks on the event until the UI-thread callback has finished, so the
			// caller's await resumes only after that work is done.
			await Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						await task;
					}
					catch (Exception e)
					{
						resultException = e;
					}

					threadLock.Set();
				});

				threadLock.Wait();
			});

			if (resultException != null)
			{
				// The exception caught on the UI thread is rethrown here, on the caller's side.
				throw resultException;
			}
		}


		public static async Task<T> AwaitTaskOnMainThreadAsync<T>(Task<T> task)
		{
			System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
			threadLock.Reset();

			T result = default(T);
			Exception resultException = null;

			await Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						result = await task;
					}
					catch (Exception e)
					{
						resultException = e;
					}

					threadLock.Set();
				});

				threadLock.Wait();
			});

			if (resultException != null)
			{
				throw resultException;
			}

			return result;
		}

		public static async Task<T> RunOnMainThreadAsync<T>(Func<T> func)
		{
			System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
			threadLock.Reset();

			// If func throws, the exception is thrown to the caller and this default is never
			// returned.
			T result = default(T);
			Exception resultException = null;

			await Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					try
					{
						result = func();
					}
					catch (Exception e)
					{
						resultException = e;
					}

					threadLock.Set();
				});

				threadLock.Wait();
			});

			if (resultException != null)
			{
				throw resultException;
			}

			return result;
		}

		/// <summary>
		/// Returns the task when it completes successfully within timeoutMs, otherwise null. A
		/// fault or cancellation cancels the continuation, which then yields null at once.
		/// </summary>
		public static async Task<Task> TaskWithTimeout(Task task, int timeoutMs)
		{
            var timeoutTask = task.ContinueWith(
                previous => { },
                TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted);

			// On timeout null is returned, but the task itself keeps running.
			if (await Task.WhenAny(timeoutTask, Task.Delay(timeoutMs)) == timeoutTask && !timeoutTask.IsCanceled)
				return task;

			return null;
		}
	}
}
