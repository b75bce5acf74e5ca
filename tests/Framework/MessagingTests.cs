/*
 * Tests the tree's messaging parts: the boot object's tick pumping, the tick and lateTick relay
 * lists, synapses, limited relays, timed sequences, NeuronEx attribute handling and change
 * references, and NeuronDelegate. Each test resets the host and binds the tags. Most tests build a
 * root with Fw.Root and drive it with Fw.Run, then read Recorder logs to see which messages
 * arrived and in what order.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
	public class MessagingTests : IDisposable
	{
		readonly string resources;

		public MessagingTests()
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
		public void BootInitialisesTheTreeAndPumpsTicksThroughRelays()
		{
			DeepThoughtBehaviour boot = Fw.Boot(false, 0);
			DeepThoughtRoot root = boot.RootNeuron;
			Recorder ticker = (Recorder)root.getChild("ticker");
			Recorder late = (Recorder)root.getChild("late");
			// Counts are taken after boot, so the checks below measure only the three extra
			// frames.
			int ticks = ticker.Count("tick");
			int lateTicks = late.Count("lateTick");

			Host.Frames(3);

			Assert.Same(root, Facades<DeepThoughtRoot>.Instance);
			Assert.Equal("initialise", ticker.messages[0].getName());
			Assert.Same(ticker, ((Relay)root.getNeuron("tick/ticker")).Reference);
			Assert.Equal(ticks + 3, ticker.Count("tick"));
			Assert.Equal(lateTicks + 3, late.Count("lateTick"));
			// The off recorder is in the tree but never receives a tick.
			Assert.Equal(0, ((Recorder)root.getChild("off")).Count("tick"));
		}

		[Fact]
		public void TickAndLateTickListsOfOneSizeEachReachTheirOwnNodes()
		{
			// The relay attribute puts a relay to the node in the named list, so early gets ticks
			// and late gets lateTicks.
			DeepThoughtRoot root = Fw.Root("<recorder name=\"early\" relay=\"tick\"/><recorder name=\"late\" relay=\"lateTick\"/>");
			Recorder early = (Recorder)root.getChild("early");
			Recorder late = (Recorder)root.getChild("late");

			Fw.Run(root, 2);

			Assert.Equal(2, early.Count("tick"));
			Assert.Equal(0, early.Count("lateTick"));
			Assert.Equal(2, late.Count("lateTick"));
		}

		[Fact]
		public void RootWithoutTickListWarnsAndRelayListThatIsMissingIsReported()
		{
			// Generated without the tick lists that Fw.Root adds, to provoke both warnings.
			DeepThoughtRoot root = (DeepThoughtRoot)Neuron.generate("<root><recorder name=\"r\" relay=\"nowhere\"/></root>");
			string log = Fw.Capture(() =>
			{
				root.Initialise(null);
				root.Update();
				root.LateUpdate();
			});

			Assert.Contains("[warning] Could not find relay list: nowhere", log);
			Assert.Contains("[warning] tick relay root is null", log);
		}

		[Fact]
		public void SynapseSendsItselfToItsTargetWithItsArguments()
		{
			DeepThoughtRoot root = Fw.Root("<recorder name=\"target\"/><synapse name=\"hit\" target=\"/target\" power=\"3\"/>");
			Recorder target = (Recorder)root.getChild("target");

			// The send message and Send both fire the synapse; the other message does not. That is
			// why the target counts two.
			root.getChild("hit").message("<node name=\"send\"/>");
			((Synapse)root.getChild("hit")).Send();
			root.getChild("hit").message("<node name=\"other\"/>");

			Assert.Equal(2, target.Count("hit"));
			// The target receives the synapse node itself, so its attributes such as power arrive
			// as message arguments.
			Assert.Same(root.getChild("hit"), target.messages[target.messages.Count - 1]);
			Assert.Equal(3f, target.messages[target.messages.Count - 1].getNumber("power"));
		}

		[Fact]
		public void RelayForwardsOnlyTheNamesItsLimitAllows()
		{
			DeepThoughtRoot root = Fw.Root("<recorder name=\"target\"/><relay name=\"limited\" target=\"/target\" limit=\"hit,tick\"/><relay name=\"open\" target=\"/target\"/>");
			Recorder target = (Recorder)root.getChild("target");

			foreach (string name in new[] { "hit", "miss" })
			{
				root.getChild("limited").message("<node name=\"" + name + "\"/>");
				root.getChild("open").message("<node name=\"" + name + "\"/>");
			}

			// hit passes through both relays and counts two. miss is blocked by the limit list and
			// arrives only through the open relay.
			Assert.Equal(2, target.Count("hit"));
			Assert.Equal(1, target.Count("miss"));
		}

		[Fact]
		public void SequenceFiresEachStepAtItsTime()
		{
			DeepThoughtRoot root = Fw.Root("<recorder name=\"target\"/>" +
				"<sequence name=\"seq\"><node name=\"0\"><synapse name=\"a\" target=\"/target\"/></node>" +
				"<node name=\"1\"><synapse name=\"b\" target=\"/target\" time=\"0.1\"/></node>" +
				"<node name=\"2\"><synapse name=\"c\" target=\"/target\" time=\"0.3\"/></node></sequence>");
			Recorder target = (Recorder)root.getChild("target");
			List<string> fired = new List<string>();

			((Sequence)root.getChild("seq")).Send();
			fired.Add(string.Join(",", target.messages.ConvertAll(m => m.getName())));
			Fw.Run(root, 3);
			fired.Add(string.Join(",", target.messages.ConvertAll(m => m.getName())));
			Fw.Run(root, 5);
			fired.Add(string.Join(",", target.messages.ConvertAll(m => m.getName())));
			Fw.Run(root, 12);
			fired.Add(string.Join(",", target.messages.ConvertAll(m => m.getName())));

			Assert.Equal(new[] { "initialise,a", "initialise,a", "initialise,a,b", "initialise,a,b,c" }, fired);
			// When the last step has fired, the sequence's relay is removed from the tick list.
			Assert.Equal(0, root.getChild("tick").numChildren);
		}

		[Fact]
		public void SequenceSentAgainRestartsItsTimerAndTicksThroughOneRelay()
		{
			DeepThoughtRoot root = Fw.Root("<recorder name=\"target\"/>" +
				"<sequence name=\"seq\"><node name=\"0\"><synapse name=\"a\" target=\"/target\" time=\"0.1\"/></node></sequence>");
			Recorder target = (Recorder)root.getChild("target");
			Sequence seq = (Sequence)root.getChild("seq");

			seq.Send();
			Fw.Run(root, 10);
			// Sending again after step a fired starts a new run: nothing fires in the next 2
			// frames, and a fires again within 8 more.
			seq.Send();
			Fw.Run(root, 2);

			Assert.Equal(1, target.Count("a"));
			Fw.Run(root, 8);
			Assert.Equal(2, target.Count("a"));

			seq.Send();
			Fw.Run(root, 2);
			// Sending during a run restarts the timer and does not add a second relay. After 3
			// frames a has not fired; 3 more frames fire it and the relay is removed.
			seq.Send();
			Fw.Run(root, 3);
			Assert.Equal(1, root.getChild("tick").numChildren);
			Assert.Equal(2, target.Count("a"));
			Fw.Run(root, 3);
			Assert.Equal(3, target.Count("a"));
			Assert.Equal(0, root.getChild("tick").numChildren);
		}

		[Fact]
		public void NeuronExInheritsRemovesSetsNumbersObservesAndLogs()
		{
			DeepThoughtRoot root = Fw.Root(
				"<node name=\"src\" speed=\"3\"/>" +
				"<node name=\"holder\" colour=\"red\" junk=\"1\" gone=\"2\">" +
				"<proc name=\"p\" inherit=\"colour,speed\" remove=\"junk\"/>" +
				"<proc name=\"q\" inherit=\"speed\" inheritPath=\"/src\" remove=\"speed\" removePath=\"/src\"/></node>" +
				"<proc name=\"subject\" value=\"1\"/><recorder name=\"watcher\"/>" +
				"<synapse name=\"addObserver\" value=\"/watcher\" target=\"/subject\"/>" +
				"<synapse name=\"setNumber\" value=\"7\" target=\"/subject\"/>" +
				"<synapse name=\"warning\" value=\"careful\" target=\"/subject\"/>");
			Recorder watcher = (Recorder)root.getChild("watcher");

			((Synapse)root.getChild("addObserver")).Send();
			((Synapse)root.getChild("setNumber")).Send();
			string log = Fw.Capture(() => ((Synapse)root.getChild("warning")).Send());

			Assert.Equal("red", root.getText("holder/p/colour"));
			Assert.Null(root.tryGetNeuron("holder/p/speed"));
			Assert.Null(root.tryGetNeuron("holder/junk"));
			Assert.Equal("2", root.getText("holder/gone"));
			Assert.Equal("3", root.getText("holder/q/speed"));
			Assert.Null(root.tryGetNeuron("src/speed"));
			Assert.Equal(7f, root.getChild("subject").Number);
			// After addObserver, setting the number sends the watcher one valueChanged message.
			Assert.Equal(1, watcher.Count("valueChanged"));
			Assert.Contains("[warning] [subject]: careful", log);
		}

		[Fact]
		public void ChangeReferencesForwardMatchingPathsOnly()
		{
			DeepThoughtRoot root = Fw.Root("<proc name=\"subject\" speed=\"1\" size=\"2\"/><recorder name=\"watcher\"/><recorder name=\"all\"/>");
			NeuronEx subject = (NeuronEx)root.getChild("subject");
			Recorder watcher = (Recorder)root.getChild("watcher");
			Recorder all = (Recorder)root.getChild("all");
			subject.AddChangeRef("speed", watcher);
			// Adding the same path and node twice stores it once, so the watcher logs the first
			// speed change only once.
			subject.AddChangeRef("speed", watcher);
			// A null path registers for every change, so all also sees size.
			subject.AddChangeRef(null, all);

			subject.setValue("speed", "5");
			subject.setValue("size", "6");
			subject.RemoveChangeRef("speed", watcher);
			subject.setValue("speed", "8");

			// Change paths are the node path plus the field, for example subject/speed.Text. The
			// removed reference misses the final change.
			Assert.Equal(new[] { "subject/speed.Text" }, watcher.changes);
			Assert.Equal(new[] { "subject/speed.Text", "subject/size.Text", "subject/speed.Text" }, all.changes);
		}

		[Fact]
		public void NeuronDelegateCallsItsDelegateWithEachMessageName()
		{
			DeepThoughtRoot root = Fw.Root("<NeuronDelegate name=\"d\"/>");
			NeuronDelegate d = (NeuronDelegate)root.getChild("d");
			List<string> names = new List<string>();
			d.stringDelegate = names.Add;

			d.message("<node name=\"ping\"/>");
			// The pong message is sent to the root with down, and it still reaches the child
			// delegate, as the second recorded name shows.
			root.message(Extensions.CreateMessage("pong", "down"));

			Assert.Equal(new[] { "ping", "pong" }, names);
		}
	}
}
