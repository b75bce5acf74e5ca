/*
 * Tests CamController on level 3. At rest the camera sits 1.5 up and 10 back from the player. It
 * trails behind during a walk, catches up once the player stops, shakes with a bloom flare that
 * settles back, and holds still after SnapToPos. A camera with no depth of field turns its
 * antialiasing off.
 */
using UnityEngine;
using Xunit;
using static Tests.Game.Play;

namespace Tests.Game
{
	public class CameraTests
	{
		public CameraTests()
		{
			Host.Reset();
		}

		[Fact]
		public void TheCameraEasesAfterThePlayerSnapsShakesAndFlares()
		{
			LevelController level = Level(3);
			Character player = Player();
			CamController cam = level.camera;
			Host.Frames(100);
			Vector3 rest = player.transform.position + Vector3.up * 1.5f + Vector3.back * 10;
			Assert.True(Vector3.Distance(rest, cam.transform.position) < 0.2f);

			Hold(KeyCode.RightArrow, 50);
			// While walking, the camera trails 0.5 to 3 units behind. After the stop it is within
			// 0.11.
			Assert.InRange(player.transform.position.x - cam.transform.position.x, 0.5f, 3);
			Host.Frames(100);
			Assert.InRange(player.transform.position.x - cam.transform.position.x, -0.11f, 0.11f);

			BloomAndLensFlares bloom = cam.GetComponent<BloomAndLensFlares>();
			level.ShakeScreen(2);
			Host.Frame();
			// The 2 is the precision in decimal places: the shaken camera's y is off its resting
			// height.
			Assert.NotEqual(player.transform.position.y + 1.5f, cam.transform.position.y, 2);
			Assert.True(bloom.bloomIntensity > 0.5f);
			Host.Frames(200);
			Vector3 settled = cam.transform.position;
			Host.Frames(10);
			Assert.Equal(settled, cam.transform.position);
			// Once the shake is over, the camera stops moving and bloom intensity is back at 0.5.
			Assert.Equal(0.5f, bloom.bloomIntensity);

			cam.target = null;
			// Snapping to (5,5,0) at a distance of 7 puts the camera at z = -7.
			cam.SnapToPos(new Vector3(5, 5, 0), Vector3.zero, 7);
			Assert.Equal(new Vector3(5, 5, -7), cam.transform.position);
			// A snapped camera stays where it was put, and follows a new target from the same distance behind.
			Host.Frames(50);
			Assert.True(Vector3.Distance(new Vector3(5, 5, -7), cam.transform.position) < 0.01f);
			cam.target = player.transform;
			Host.Frames(150);
			Assert.Equal(player.transform.position.z - 7, cam.transform.position.z, 1);
		}

		[Fact]
		public void ACameraWithoutDepthOfFieldIsSetUp()
		{
			GameObject plain = new GameObject("Camera");
			plain.AddComponent<BloomAndLensFlares>();
			AntialiasingAsPostEffect antialiasing = plain.AddComponent<AntialiasingAsPostEffect>();
			plain.AddComponent<CamController>();
			// Adding CamController after AntialiasingAsPostEffect leaves the antialiasing
			// disabled.
			Assert.False(antialiasing.enabled);
		}
	}
}
