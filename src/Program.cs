/*
 * Stops a named Windows service if it is running, removes its registration with sc.exe, kills
 * every process whose name matches a given program name, and then, after a pause, launches that
 * program from a given folder. Main runs once, straight through, using only the three parsed
 * argument parts. With no arguments it returns at once; any exception is written to standard error
 * and the exit code is 1.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace TakeawayRestart
{
    public class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (args.Length != 0)
                {
                    // Expects one argument "service,program,folder"; fewer than three comma parts
                    // throws, and the catch reports it and exits with 1.
                    var argParts = args[0].Split(',');
                    var serviceName = argParts[0];
                    var exeName = argParts[1];
                    var exePath = argParts[2];

                    // Yields null when no service name matches exactly (case-sensitive), which
                    // skips the stop; more than one match would throw.
                    var service = ServiceController.GetServices().Where(s => s.ServiceName.Equals(serviceName)).SingleOrDefault();
                    if (service != null)
                    {
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            // Stop only requests the stop and does not wait for the Stopped
                            // status.
                            service.Stop();
                        }
                    }

                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = System.IO.Path.Combine(Environment.SystemDirectory, "sc.exe");
                        // Quotes are removed so the name stays one quoted argument, e.g. My"Svc
                        // becomes "MySvc".
                        process.StartInfo.Arguments = "delete \"" + serviceName.Replace("\"", "") + "\"";
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        // Waits for sc to finish before any process is killed; its exit code is
                        // never checked.
                        process.WaitForExit();
                        process.Close();
                    }

                    foreach (var runningProcess in Process.GetProcesses())
                    {
                        // ProcessName has no ".exe" suffix, so the program name must be given
                        // without it; ToUpper on both sides makes the match case-insensitive.
                        if (runningProcess.ProcessName.ToUpper() == exeName.ToUpper())
                        {
                            runningProcess.Kill();
                        }
                    }

                    // Gives killed processes and the stopping service time to exit before the
                    // relaunch.
                    Thread.Sleep(3000);

                    // Builds folder\name.exe, e.g. "C:\App" and "Tool" give C:\App\Tool.exe.
                    Process.Start(exePath + "\\" + exeName + ".exe");
                    // Exits without waiting for the started program.
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Environment.Exit(1);
            }
        }
    }
}
