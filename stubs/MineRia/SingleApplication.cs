// A stand-in for the maker's MineRia library (replaces SingleApplication), written for running
// this program on this machine. One instance per machine is kept by holding a loopback TCP port,
// as under Mono neither a named Mutex nor a file lock holds across processes.
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace MineRia
{
    public static class SingleApplication
    {
        /// <summary>
        /// Runs objForm as the main window unless another instance of the product already runs,
        /// in which case it returns at once.
        /// </summary>
        public static void Run(Form objForm)
        {
            int nPort = GetPort(Application.ProductName);
            TcpListener objListener = new TcpListener(IPAddress.Loopback, nPort);
            try
            {
                objListener.ExclusiveAddressUse = true;
            }
            catch (Exception)
            {
                // Not every platform knows the option; a second bind on the port fails anyway.
            }
            try
            {
                objListener.Start();
            }
            catch (SocketException exc)
            {
                ErrorLog.LogWarning(Application.ProductName + " is already running (port " + nPort + " is held). Reason: " + exc.Message);
                objForm.Dispose();
                return;
            }
            try
            {
                Application.Run(objForm);
            }
            finally
            {
                objListener.Stop();
            }
        }

        /// <summary>
        /// A port in 40000-49999 from a stable FNV-1a hash of the product name.
        /// </summary>
        internal static int GetPort(string strName)
        {
            uint nHash = 2166136261;
            foreach (char ch in strName ?? string.Empty)
            {
                nHash ^= ch;
                nHash = unchecked(nHash * 16777619);
            }
            return 40000 + (int)(nHash % 10000);
        }
    }
}
