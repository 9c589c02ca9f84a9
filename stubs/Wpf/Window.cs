// Stand-in for WPF's Window, Application and Dispatcher, which do not run on this machine: the
// members the start and the Elmish.WPF stand-in call. There is no window system and no XAML; the
// application's message loop runs what is pending and returns once nothing is left.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows
{
    /// <summary>A top-level window: here only the object its bindings are read from.</summary>
    public class Window
    {
        public object DataContext { get; set; }
    }

    /// <summary>The application: its dispatcher and its message loop.</summary>
    public class Application
    {
        public static Application Current { get; private set; }

        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
        public Window MainWindow { get; set; }
        public int ExitCode { get; private set; }
        private bool shutdown;

        public Application() { Current = this; }

        /// <summary>Shows the window and runs the pending work until none is left or Shutdown is called.</summary>
        public int Run(Window window)
        {
            MainWindow = window;
            while (!shutdown && Dispatcher.RunOne()) { }
            return ExitCode;
        }

        public void Shutdown(int exitCode = 0)
        {
            ExitCode = exitCode;
            shutdown = true;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>Runs work on the thread that created it.</summary>
    public sealed class Dispatcher
    {
        private readonly Thread thread = Thread.CurrentThread;
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public bool CheckAccess() => Thread.CurrentThread == thread;

        /// <summary>Queues the action for the dispatcher's thread.</summary>
        public void BeginInvoke(Action action) => pending.Enqueue(action);

        /// <summary>Runs one queued action; false when none is pending.</summary>
        internal bool RunOne()
        {
            if (!pending.TryDequeue(out Action action)) return false;
            action();
            return true;
        }
    }
}
