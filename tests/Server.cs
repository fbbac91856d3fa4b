using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// The engine is one static scene, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Serves tests/data on 127.0.0.1 as a webcam would; other paths answer 404.
/// </summary>
public static class Server
{
	public static readonly string Url = Start();

	public static int FreePort()
	{
		var xListener = new TcpListener(IPAddress.Loopback, 0);
		xListener.Start();
		int xPort = ((IPEndPoint)xListener.LocalEndpoint).Port;
		xListener.Stop();
		return xPort;
	}

	private static string Start()
	{
		var xUrl = "http://127.0.0.1:" + FreePort() + "/";
		var xListener = new HttpListener();
		xListener.Prefixes.Add(xUrl);
		xListener.Start();
		new Thread(() =>
		{
			while (true)
			{
				var xContext = xListener.GetContext();
				var xFile = Path.Combine(AppContext.BaseDirectory, "data", xContext.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(xFile))
					xContext.Response.OutputStream.Write(File.ReadAllBytes(xFile));
				else
					xContext.Response.StatusCode = 404;
				xContext.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return xUrl;
	}

	/// <summary>
	/// The error messages logged from now on.
	/// </summary>
	public static List<string> Errors()
	{
		var xErrors = new List<string>();
		Application.logMessageReceived += (pCondition, pStackTrace, pType) =>
		{
			if (pType == LogType.Error)
				xErrors.Add(pCondition);
		};
		return xErrors;
	}
}
