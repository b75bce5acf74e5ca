/*
 * Tests the uplink that sends the tree to an inspector, endpoint resolution in the service config,
 * and the build-number node. The constructor resets the host, saves the resources root and binds
 * the tags. Dispose restores the root and the asset-loading flag, because Boot changes both.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
	public class LinkTests : IDisposable
	{
		readonly string resources;

		public LinkTests()
		{
			Host.Reset();
			resources = Host.ResourcesRoot;
			Fw.Bind();
		}

		public void Dispose()
		{
			Host.ResourcesRoot = resources;
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
		}

		[Fact]
		public void BootUplinkSendsTheTreeToAListeningInspector()
		{
			TcpListener inspector = new TcpListener(IPAddress.Loopback, 0);
			inspector.Start();
			string received;
			try
			{
				Fw.Boot(true, ((IPEndPoint)inspector.LocalEndpoint).Port);
				// A pending connection right after Boot shows the uplink connected during boot
				// itself.
				Assert.True(inspector.Pending());
				using (TcpClient link = inspector.AcceptTcpClient())
				using (StreamReader reader = new StreamReader(link.GetStream()))
					received = reader.ReadToEnd();
			}
			finally
			{
				inspector.Stop();
			}

			Assert.StartsWith("<root>", received);
			Assert.Contains("<recorder name=\"ticker\"", received);
			Assert.Contains("<UplinkFacade name=\"uplinkFacade\"", received);
		}

		[Fact]
		public void UplinkWithNoInspectorWarnsAndTheTreeGoesOn()
		{
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			// The port is released again, so nothing listens on it when the uplink tries to
			// connect.
			closed.Stop();
			DeepThoughtRoot root = null;

			string log = Fw.Capture(() => root = Fw.Root("<UplinkFacade name=\"uplinkFacade\" host=\"127.0.0.1\" port=\"" + port + "\"/><recorder name=\"after\"/>"));

			Assert.Contains("[warning] No tree inspector at 127.0.0.1:" + port, log);
			// The recorder after the uplink is still initialised once, so a failed connection does
			// not stop initialisation of the rest of the tree.
			Assert.Equal(1, ((Recorder)root.getChild("after")).Count("initialise"));
		}

		[Fact]
		public void LUFConfigReadsItsSettingsAndResolvesItsEndpoint()
		{
			Neuron root = Fw.Root("<LEGOIDFacade name=\"LEGOIDFacade\"/>" +
				"<LUFConfig name=\"state\" url=\"services/state\" key=\"k1\" encryption=\"none\" iv_ID=\"g7\" call=\"Save\" xmlRootName=\"request\"/>");
			Neuron endpoints = Neuron.generate("<node name=\"endpoints\"><node name=\"services\"><node name=\"state\" value=\"http%3A%2F%2Flocalhost%3A8080%2Fstate\"/></node></node>");
			LUFConfig config = (LUFConfig)root.getChild("state");

			// The url attribute is looked up as a path inside the endpoints tree, and the stored
			// value is URL-decoded, as the expected url shows.
			config.InitEndpoint(endpoints);

			Assert.Equal("http://localhost:8080/state", config.url);
			Assert.Equal("k1", config.key);
			Assert.Equal("none", config.encryption);
			Assert.Equal("g7", config.iv_ID);
			Assert.Equal("Save", config.call);
			Assert.Equal("request", config.Xml_RootName);
			Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?>", config.Xml_Header);
		}

		[Fact]
		public void BuildNumberGoesToThePage()
		{
			string log = Fw.Capture(() => Fw.Root("<build_number value=\"2.0.46\"/>"));

			Assert.Contains("[page] SetBuildNumber(\"2.0.46\")", log);
			// Reporting the build number also creates an ExternalMessageHandler object in the
			// scene.
			Assert.NotNull(GameObject.Find("ExternalMessageHandler"));
		}
	}
}
