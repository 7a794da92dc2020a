using Dallenor.Impl;
using Java.Lang;
using Thread = System.Threading.Thread;
#pragma warning disable CS0618 // ignore obsolete warning

namespace Dallenor.Droid.Impl {

  ///<summary>
  /// Debug utils Android implementation.
  /// </summary>
  public class DebugUtilsImpl : IDebugUtils {

    /// <summary>
    /// Gets a description of the current thread: its managed thread id and whether it is a background thread.
    /// </summary>
    /// <returns>The current thread name.</returns>
    public string GetCurrentThreadName () {
      // Handy when checking whether callbacks run on the UI thread or a worker.
      var thread = Thread.CurrentThread;
      return "managedThreadId: " + thread.ManagedThreadId + ", isBackground: " + thread.IsBackground;
    }

  }
}
