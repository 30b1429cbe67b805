/*
 * Starts the client by handing control to ClientStart.Run on a single-threaded apartment thread.
 */
using System;

namespace PELDEBEX.Client
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ClientStart.Run();
        }
    }
}
