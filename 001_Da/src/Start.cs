using System;
using Elmish.WPF;
using Serilog;

namespace Da
{
    /// <summary>The program's start.</summary>
    public static class Start
    {
        /// <summary>
        /// Creates the logger and the application context, and runs the program's Elmish loop
        /// on the main window until the application shuts down; returns its exit code.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
            Types.ApplicationContext appCtx = new Types.ApplicationContext();
            var program = Elmish.ProgramModule.mkProgram(Program.il.ano, new Program.im(appCtx), Program.io.anp);
            int exitCode = Elmish.WPF.Program.runWindowWithConfig(ElmConfig.Default, new System.Windows.Window(), program);
            Log.CloseAndFlush();
            return exitCode;
        }
    }
}
