/*
 * Tests resource handling against the test data folder. ResourceLoader caches, instantiates and
 * recycles prefabs. A boot object loads named resource groups over several frames. A prefab is
 * stripped down to its visuals. Cloner breaks an object into physics pieces that are later
 * removed. The constructor points Host.ResourcesRoot at Fw.Data, and Dispose restores it and
 * clears DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING, so no test leaves its root or that flag
 * behind.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Framework
{
	public class ResourceTests : IDisposable
	{
		/// <summary>
		/// The resources root in effect before the test, put back in Dispose.
		/// </summary>
		readonly string resources;

		public ResourceTests()
		{
			Host.Reset();
			resources = Host.ResourcesRoot;
			Host.ResourcesRoot = Fw.Data;
		}

		public void Dispose()
		{
			Host.ResourcesRoot = resources;
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
		}

		[Fact]
		public void ResourceLoaderCachesInstantiatesAndRecycles()
		{
			GameObject prefab = ResourceLoader.GetPrefabRef("Fw/Piece");
			GameObject piece = ResourceLoader.Instantiate("Fw/Piece", new Vector3(1, 2, 3), Quaternion.identity);
			Vector3 placed = piece.transform.position;

			// Recycling does not remove the piece at once: it still exists in the same frame and
			// is gone after the next one.
			ResourceLoader.Recycle(piece);
			bool aliveInFrame = piece != null;
			Host.Frame();

			// A second lookup returns the same prefab object, and an unknown path gives null.
			Assert.Same(prefab, ResourceLoader.GetPrefabRef("Fw/Piece"));
			Assert.Null(ResourceLoader.GetPrefabRef("Fw/None"));
			Assert.Equal(new Vector3(1, 2, 3), placed);
			Assert.True(aliveInFrame);
			Assert.True(piece == null);
		}

		[Fact]
		public void ResourceGroupLoadsOnceThroughTheBootObject()
		{
			Fw.Bind();
			DeepThoughtBehaviour boot = Fw.Boot(false, 0);
			boot.signalLoadedResourcePrefabs = new[] { new ResourceGroup { name = "fx", resourceLocations = new[] { "Fw/Piece", "Fw/Stripped" } } };
			int calls = 0;

			// The callback is not run during the call, so waiting stays 0 until frames pass.
			boot.loadResourceGroup("fx", () => calls++);
			int waiting = calls;
			Host.Frames(4);
			// Once the group is loaded, a repeat request and a request for the unknown name
			// "other" each still call back, so calls ends at 1 + 1 + 1 = 3.
			boot.loadResourceGroup("fx", () => calls++);
			boot.loadResourceGroup("other", () => calls++);
			Host.Frames(4);

			Assert.Equal(0, waiting);
			Assert.Equal(3, calls);
			Assert.True(boot.signalLoadedResourcePrefabs[0].hasBeenLoaded);
			Assert.NotNull(GameObject.Find("Piece(Clone)"));
			// Exactly one Stripped clone exists, so the repeat request did not instantiate the
			// group again.
			Assert.Single((GameObject[])Object.FindSceneObjectsOfType(typeof(GameObject)), g => g.name == "Stripped(Clone)");
		}

		[Fact]
		public void PrefabStripperLeavesOnlyVisuals()
		{
			GameObject stripped = (GameObject)Object.Instantiate(Resources.Load("Fw/Stripped"));

			// Stripping is only checked after a frame has passed.
			Host.Frame();

			Assert.Empty(stripped.GetComponentsInChildren<MonoBehaviour>());
			Assert.Empty(stripped.GetComponentsInChildren<Collider>());
			// The child named Jumper_Clutch_Posed is removed, while Body keeps its MeshFilter.
			Assert.Null(stripped.transform.Find("Jumper_Clutch_Posed"));
			Assert.NotNull(stripped.transform.Find("Body").GetComponent<MeshFilter>());
		}

		[Fact]
		public void ClonerBreaksAnObjectIntoTimedPieces()
		{
			Transform level = new GameObject("Level").transform;
			GameObject turtle = (GameObject)Object.Instantiate(Resources.Load("Fw/Turtle"));
			turtle.transform.parent = level;

			Cloner.clone(turtle, new Vector3(0, 2, 0));
			Transform[] pieces = Array.FindAll(level.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Cloned piece: "));
			// The Turtle prefab gives two pieces. Each has a rigidbody, a box collider, a mesh and
			// one of two layers.
			Assert.Equal(2, pieces.Length);
			foreach (Transform piece in pieces)
			{
				Assert.NotNull(piece.GetComponent<Rigidbody>());
				Assert.NotNull(piece.GetComponent<BoxCollider>());
				Assert.NotNull(piece.GetComponent<MeshFilter>().sharedMesh);
				Assert.Contains(LayerMask.LayerToName(piece.gameObject.layer), new[] { "Collateral", "Level Only" });
			}
			// The shell still exists after 150 frames and both pieces are gone after 210.
			Host.Frames(150);
			bool alive = level.Find("Cloned piece: shell") != null;
			Host.Frames(60);

			Assert.True(alive);
			Assert.Null(level.Find("Cloned piece: shell"));
			Assert.Null(level.Find("Cloned piece: leg"));
		}

		[Fact]
		public void ClonerZeroGravitySentinelStopsThePieces()
		{
			Transform level = new GameObject("Level").transform;
			GameObject turtle = (GameObject)Object.Instantiate(Resources.Load("Fw/Turtle"));
			turtle.transform.parent = level;

			// With ProjectileKnockbackType.ZERO_GRAVITY as the x value, the pieces get no gravity
			// and zero velocity.
			Cloner.clone(turtle, new Vector3(ProjectileKnockbackType.ZERO_GRAVITY, 0, 0));

			Rigidbody body = level.Find("Cloned piece: shell").GetComponent<Rigidbody>();
			Assert.False(body.useGravity);
			Assert.Equal(Vector3.zero, body.velocity);
		}
	}
}
