using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FlowServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaFolderWatcher.Tests
{
    /// <summary>
    /// The replacement Flow server, started once on a free loopback port with the tests' own data,
    /// and the program's Flow settings pointed at it.
    /// </summary>
    public static class TestFlow
    {
        public const string User = "tester";
        public const string Password = "se&c<ret";
        public const int ImageLimit = 2000;
        public const int VideoLimit = 500000;

        public const string DATA = @"<FlowData>
  <Preferences>
    <Preference name='MediaBinVideoFormats' value='mp4, MOV' />
    <Preference name='MediaBinImageFormats' value='jpg,png' />
  </Preferences>
  <Limits video='500000' image='2000' />
  <Users>
    <User name='tester' password='se&amp;c&lt;ret' id='5' userGroup='Testers'><ContentGroup id='1' /><ContentGroup id='2' /></User>
    <User name='other' password='pw2' id='6' userGroup='Others'><ContentGroup id='2' /></User>
  </Users>
  <ContentGroups>
    <ContentGroup id='1' name='Alpha'>
      <Bin id='11' parentId='0' name='A1' broadcastName='A1' />
      <Bin id='12' parentId='11' name='A2' broadcastName='A2' />
      <Bin id='13' parentId='0' name='A3' broadcastName='A3' />
    </ContentGroup>
    <ContentGroup id='2' name='Beta'>
      <Bin id='21' parentId='0' name='B1' broadcastName='B1' />
      <Bin id='22' parentId='0' name='B2' broadcastName='B2' />
    </ContentGroup>
  </ContentGroups>
</FlowData>";

        /// <summary>
        /// The server's URL as a user enters it in Preferences, without a scheme.
        /// </summary>
        public static string Url { get; private set; }

        public static string TempDir(string strName)
        {
            string strDir = Path.Combine(Path.GetTempPath(), "mfw-tests", strName + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        public static int FreePort()
        {
            TcpListener objListener = new TcpListener(IPAddress.Loopback, 0);
            objListener.Start();
            int nPort = ((IPEndPoint)objListener.LocalEndpoint).Port;
            objListener.Stop();
            return nPort;
        }

        /// <summary>
        /// Starts a replacement server with the given data on a free port; returns its URL as a
        /// user enters it, without a scheme.
        /// </summary>
        public static string StartServer(string strData)
        {
            string strDataFile = Path.Combine(TempDir("flow"), "flow-data.xml");
            File.WriteAllText(strDataFile, strData.Replace('\'', '"'));
            string strUrl = "localhost:" + FreePort() + "/Chameleon";
            new FlowMediaServer("http://" + strUrl + "/", strDataFile).Start();
            return strUrl;
        }

        /// <summary>
        /// Starts the server once and points Globals at it, as FormMain_Load does after sign-in.
        /// </summary>
        public static void Use()
        {
            if (Url == null)
            {
                Url = StartServer(DATA);
            }
            Globals.FlowURL = "http://" + Url;
            Globals.FlowUser = User;
            Globals.FlowPassword = Password;
            Globals.FlowApiKey = "";
            Globals.MediaServiceURL = Globals.GetFlowUrl() + Globals.BaseMediaServiceURL;
            Globals.MaxVideoSizeAllowed = VideoLimit;
            Globals.MaxImageSizeAllowed = ImageLimit;
        }

        public static object Field(object objTarget, string strName)
        {
            return objTarget.GetType().GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objTarget);
        }

        public static object Call(object objTarget, string strMethod, params object[] args)
        {
            try
            {
                return objTarget.GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(objTarget, args);
            }
            catch (TargetInvocationException exc)
            {
                throw exc.InnerException;
            }
        }
    }
}
