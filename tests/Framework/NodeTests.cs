/*
 * Tests for nodes that Fw.Root builds from markup. A transform node places a named scene object
 * from a position or offset vector child. An EncryptedNeuron keeps its data out of the serialized
 * tree and out of its children, so the data is reachable only through getData/setData calls or
 * getData/setData messages. The constructor resets the host and binds the framework, so each test
 * builds its tree from scratch.
 */
using DeepThought;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
	public class NodeTests
	{
		public NodeTests()
		{
			Host.Reset();
			Fw.Bind();
		}

		[Fact]
		public void TransformPlacesItsObjectOnInitialiseAndWhenTheVectorChanges()
		{
			GameObject crate = new GameObject("Crate");
			crate.transform.localPosition = new Vector3(9, 9, 9);
			// The crate starts at (9,9,9). The position vector (1,2,3) is applied while the tree
			// is built, before anything changes it.
			DeepThoughtRoot root = Fw.Root("<transform name=\"t\" value=\"Crate\"><vector4 name=\"position\" x=\"1\" y=\"2\" z=\"3\"/></transform>");
			Vector3 placed = crate.transform.localPosition;

			((VectorNeuron)root.getNeuron("t/position")).vector = new Vector4(4, 5, 6, 0);

			// placed was read before the vector changed, so it shows the value from
			// initialisation. The new vector (4,5,6,0) reaches the crate at once, with w dropped.
			Assert.Equal(new Vector3(1, 2, 3), placed);
			Assert.Equal(new Vector3(4, 5, 6), crate.transform.localPosition);
		}

		[Fact]
		public void TransformOffsetAddsToTheStartingPlaceAndAMissingObjectIsReported()
		{
			GameObject crate = new GameObject("Crate");
			crate.transform.localPosition = new Vector3(10, 0, 0);
			// Capture gathers whatever the lambda logs, so the warning for the missing "Nowhere"
			// object can be checked.
			string log = Fw.Capture(() =>
			{
				DeepThoughtRoot root = Fw.Root("<transform name=\"t\" value=\"Crate\"><vector4 name=\"offset\" x=\"1\"/></transform>" +
					"<transform name=\"lost\" value=\"Nowhere\"><vector4 name=\"position\" x=\"1\"/></transform>");
				root.getNeuron("t/offset").setValue("y", 2f);
			});

			// The offset adds to the starting place: (10,0,0) + (1,2,0) = (11,2,0). The y of 2,
			// set after load, is applied too.
			Assert.Equal(new Vector3(11, 2, 0), crate.transform.localPosition);
			Assert.Contains("[warning] Could not find transform Nowhere", log);
		}

		[Fact]
		public void EncryptedNeuronKeepsItsDataOnlyEncrypted()
		{
			Neuron root = Fw.Root("<EncryptedNeuron name=\"secret\"><node name=\"data\" value=\"open sesame\"/></EncryptedNeuron>");
			EncryptedNeuron secret = (EncryptedNeuron)root.getChild("secret");
			// Serialized before any message, so stored holds the data given in markup.
			string stored = root.serialize();

			// A getData message returns a node with a data child holding the decrypted text.
			Neuron answer = secret.message("<node name=\"getData\"/>");
			secret.message("<node name=\"setData\"><node name=\"data\" value=\"new words\"/></node>");
			string changed = secret.getData();
			secret.setData("third");

			Assert.DoesNotContain("open sesame", stored);
			// The data child from the markup is not kept as a child of the neuron.
			Assert.Null(secret.tryGetChild("data"));
			Assert.Equal("open sesame", answer.getText("data"));
			Assert.Equal("new words", changed);
			Assert.Equal("third", secret.getData());
		}

		[Fact]
		public void EncryptedNeuronStartsEmptyAndAnswersMarkupAsText()
		{
			Neuron root = Fw.Root("<EncryptedNeuron name=\"secret\"/>");
			EncryptedNeuron secret = (EncryptedNeuron)root.getChild("secret");
			string empty = secret.getData();

			// The text has quotes, a tag and an ampersand. The answer gives it back unchanged, so
			// markup inside the data is not parsed.
			secret.setData("a \"b\" <c/> & 'd'");
			Neuron answer = secret.message("<node name=\"getData\"/>");

			// A neuron built without a data child reads as the empty string.
			Assert.Equal("", empty);
			Assert.Equal("a \"b\" <c/> & 'd'", answer.getText("data"));
		}
	}
}
