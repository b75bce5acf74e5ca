/*
 * Tests the tracking, ad and audio facades on a small tree. Every test starts from a host reset.
 * The tree holds a tick list with a relay to the audio facade, plus the tracking and statistics
 * markup and an ad facade. Tracking output is read from the console. Audio is driven frame by
 * frame with Host.Frame and root.Update, checking one-shot sounds, switches and music fades.
 */
using System;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Facades
{
	public class ServicesTests
	{
		DeepThoughtRoot root;

		public ServicesTests()
		{
			Host.Reset();
			// The relay in the tick list is how root.Update reaches the audio facade each frame,
			// which the music fades below depend on.
			root = FacadeTree.Build("<node name=\"tick\"><relay name=\"AudioFacade\" target=\"/AudioFacade\"/></node><AudioFacade name=\"AudioFacade\"/>"
				+ FacadeTree.Tracking + FacadeTree.Statistics + "<AdFacade name=\"AdFacade\"><DebugAdManager name=\"ads\"/></AdFacade>");
		}

		/// <summary>
		/// Unlike Fw.Capture, this writes the captured text on to the real console after restoring
		/// it, so the output still appears in the test log.
		/// </summary>
		static string Printed(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			console.Write(output);
			return output.ToString();
		}

		[Fact]
		public void TrackingGoesToItsTrackersAndAdsRegisterTheirManagers()
		{
			TrackingFacade tracking = Facades<TrackingFacade>.Instance;
			string printed = Printed(() =>
			{
				tracking.setMetricData("level", "002");
				tracking.LogCustomMetric("levelup");
				tracking.EndSession();
			});

			Assert.Contains("TRACKING: levelup level=002", printed);
			Assert.Contains("TRACKING: END SESSION", printed);
			// With these tiers, -1 gives an empty tier, 99 gives low and 100 gives high, so 100 is
			// the first score in the high tier.
			Assert.Equal("", tracking.getScoreTier(-1));
			Assert.Equal("low", tracking.getScoreTier(99));
			Assert.Equal("high", tracking.getScoreTier(100));
			Assert.IsType<DebugAdManager>(root.getNeuron("AdFacade/ads"));
		}

		[Fact]
		public void TheProgramShipsScoreTiers()
		{
			FacadeTree.Boot();
			// The booted program loads its own tiers, in which 12 falls in the 10-24 band.
			Assert.Equal("10-24", Facades<TrackingFacade>.Instance.getScoreTier(12));
		}

		[Fact]
		public void SoundsAndMusicHonourTheSwitchesAndMusicFades()
		{
			AudioFacade audio = Facades<AudioFacade>.Instance;
			GameObject enemy = new GameObject("enemy");
			enemy.transform.position = new Vector3(3f, 1f, 0f);

			OneShotAudio hit = audio.PlaySound("hit", enemy.transform, false, 0.5f, true);
			// Switching effects off after the hit started shows it only mutes later sounds: the
			// click plays muted while the hit stays audible.
			audio.sfxEnabled = false;
			OneShotAudio click = audio.PlaySound("click");
			Assert.True(click.audio.mute && click.audio.isPlaying);
			enemy.transform.position = new Vector3(5f, 1f, 0f);
			Host.Frame();
			Assert.Equal(new Vector3(5f, 1f, 0f), hit.transform.position);
			Assert.True(hit.audio.isPlaying && hit.audio.loop && !hit.audio.mute);
			Assert.Equal("hit", hit.audio.clip.name);
			// Unity's == reports a destroyed object as null, so this shows the one-shot click was
			// destroyed within one frame.
			Assert.True(click == null);

			audio.StartMusic("theme", 1f, 0.8f);
			AudioSource theme = audio.audioController.GetComponent<AudioSource>();
			for (int i = 0; i < 25; i++)
			{
				Host.Frame();
				root.Update();
			}
			Assert.Equal(0.4f, theme.volume, 1);
			audio.musicEnabled = false;
			// Switching music off mutes the source but keeps it playing, while musicLevel reads
			// zero.
			Assert.True(theme.mute && theme.isPlaying);
			Assert.Equal(0f, audio.musicLevel);

			audio.StartMusic("other", 0.5f);
			for (int i = 0; i < 30; i++)
			{
				Host.Frame();
				root.Update();
			}
			// After the switch to other, the old theme source has been destroyed.
			Assert.True(theme == null);
			AudioSource other = audio.audioController.GetComponent<AudioSource>();
			Assert.Equal(1f, other.volume);
			audio.StopMusic();
			Assert.False(other.isPlaying);
		}
	}
}
