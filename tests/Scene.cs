using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One scene for the whole run, as the example joins it (DorteRelMgr.Init may run only once), with the agent
// server stand-in started as a child on loopback and HttpClient's proxy pointed at it.
public class Scene : IDisposable
{
    public readonly Test2 Test2;
    public readonly string ServerUrl;
    readonly Process server;

    public Scene()
    {
        ServerUrl = "http://127.0.0.1:" + FreePort();
        server = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "AgentServer.dll"), "--urls", ServerUrl },
            RedirectStandardOutput = true,
        });
        server.BeginOutputReadLine();
        for (int tries = 0; !Listening(ServerUrl); tries++)
        {
            if (tries == 300 || server.HasExited)
                throw new InvalidOperationException("the agent server stand-in did not start");
            Thread.Sleep(100);
        }
        HttpClient.DefaultProxy = new WebProxy(ServerUrl);
        Test2 = new GameObject("Test2").AddComponent<Test2>();
    }

    // Types the lines into the frame loop and gives back what the program logged.
    public string Type(string lines)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            FrameLoop.Run(new StringReader(lines));
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static bool Listening(string url)
    {
        try
        {
            using TcpClient client = new TcpClient();
            client.Connect(new Uri(url).Host, new Uri(url).Port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

// The scene is shared, and buying before the goods list needs the list still empty: its case runs first.
public class ByName : ITestCaseOrderer
{
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
        testCases.OrderBy(testCase => testCase.TestMethod.Method.Name, StringComparer.Ordinal);
}
