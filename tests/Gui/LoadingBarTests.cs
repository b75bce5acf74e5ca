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
			boot.SetActive(false);
			LoadingBarGUITexture bar = boot.AddComponent<LoadingBarGUITexture>();
			bar.splashTexture = new Texture2D(1024, 768);
			bar.barTexture = new Texture2D(256, 32);
			bar.initialWidth = 1024;
			bar.initialHeight = 768;
			boot.SetActive(true);

			bar.SetWidthPercentage(0.25f);
			Host.Frame();
			Assert.Equal(3, GUI.drawn.Count);
			Assert.Same(bar.barTexture, GUI.drawn[1].image);
			Rect barRect = GUI.drawn[1].position;
			Assert.Equal(barRect.x + barRect.width * 0.25f, GUI.drawn[2].position.x, 3);

			bar.SetWidthPercentage(1.5f);
			Host.Frame();
			Assert.Equal(barRect.xMax, GUI.drawn[2].position.x, 3);
		}
	}
}
