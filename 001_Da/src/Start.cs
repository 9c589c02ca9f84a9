using System;

namespace Da
{
    /// <summary>The program's start.</summary>
    public static class Start
    {
        [STAThread]
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
