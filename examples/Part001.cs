using System;
using System.Threading;
using System.Threading.Tasks;
using Agilent.CYVOTOR.Explorer.SystemBoardMCU;

namespace Examples
{
    /// <summary>
    /// System-board MCU: connects to an MCU (the stand-in) at host:port, queries version and
    /// temperatures and prints what SBMShow shows.
    /// </summary>
    static class Part001
    {
        public static int Run(string[] args)
        {
            string at = args.Length > 0 ? args[0] : "127.0.0.1:13000";
            SBMdriver mcu = SBMdriver.SBMFactory("SOCKET", at);
            if (mcu == null)
            {
                Console.WriteLine("no MCU answers at {0}", at);
                return 1;
            }
            mcu.Start();
            SBMShow show = new SBMShow(mcu, Console.Out);
            foreach (SBM_MESSAGE m in new[] { SBM_MESSAGE.MCUVERSION, SBM_MESSAGE.TEMPERATURES })
            {
                // the query goes out once WaitForResponse is listening for its reply
                Task query = Task.Run(() => { Thread.Sleep(100); mcu.SendQuery(m); });
                show.WaitForResponse(m);
                query.Wait();
            }
            show.Dispose();
            mcu.Shutdown();
            return 0;
        }
    }
}
