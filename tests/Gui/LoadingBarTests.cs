/*
 * Checks where LoadingBarGUITexture's OnGUI puts the cover over the loading bar: the cover's left
 * edge sits at the fraction of the bar set by SetWidthPercentage, and a value over 1 stops it at
 * the bar's right end. The constructor resets the host and sets the private static shownAlready
 * flag back to false, so each test starts with a bar that has not been shown yet.
 */
using UnityEngine;
using Xunit;

namespace Tests.Gui
{
	public class LoadingBarTests : GuiTest
	{
		public LoadingBarTests()
		{
			Host.Reset();
			typeof(LoadingBarGUITexture).GetField("shownAlready", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
		}

		[Fact]
		public void BarCoverSlidesOffTheBarAsProgressGrows()
		{
			GameObject boot = new GameObject("Loading");
			// The object stays inactive until the textures and initial size are assigned.
			boot.SetActive(false);
			LoadingBarGUITexture bar = boot.AddComponent<LoadingBarGUITexture>();
			bar.splashTexture = new Texture2D(1024, 768);
			bar.barTexture = new Texture2D(256, 32);
			bar.initialWidth = 1024;
			bar.initialHeight = 768;
			boot.SetActive(true);

			bar.SetWidthPercentage(0.25f);
			Host.Frame();
			Rect barRect = Drawn(bar, "barRect");
			// At 0.25 the cover starts a quarter of the way along the bar, at barRect.x + 0.25 ×
			// width.
			Assert.Equal(barRect.x + barRect.width * 0.25f, Drawn(bar, "barCoverRect").x, 3);

			bar.SetWidthPercentage(1.5f);
			Host.Frame();
			// 1.5 is past the end, and the cover stops at the bar's right edge instead of going
			// beyond it.
			Assert.Equal(barRect.xMax, Drawn(bar, "barCoverRect").x, 3);
		}

		// Where OnGUI draws the bar or its cover.
		static Rect Drawn(LoadingBarGUITexture bar, string rect)
		{
			// Reads a private Rect instance field by name, for example "barRect" or
			// "barCoverRect".
			return (Rect)typeof(LoadingBarGUITexture).GetField(rect, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bar);
		}
	}
}
