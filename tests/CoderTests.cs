/*
 * Checks the key-value save format: each supported value type survives Serialize then Deserialize,
 * and an unsupported value is dropped. Reading a missing key throws, except for ints, which read
 * as 0. Encoding a duplicate key throws. Deserialize returns null for null, for empty text, and
 * for a document whose root is not the expected one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoderTests
{
	[Fact]
	public void SaveReadsBackTheSameValues()
	{
		Coder coder = new Coder();
		coder.Encode("shipObjectID", "ship-Brig");
		coder.Encode("money", 1234);
		coder.Encode("damage", 12.5f);
		coder.Encode("peace", true);
		coder.Encode("position", new Vector3(1.5f, 0, -300.25f));
		coder.Encode("rotation", new Quaternion(0, 0.6f, 0, 0.8f));
		coder.Encode("cargo", new[] { 10, 0, 20, 0, 0, 30 });
		// A GameObject is not an encodable value, so it is left out of the output, as the final
		// assertion shows.
		coder.Encode("ignored", new GameObject());

		Coder read = Coder.Deserialize(Coder.Serialize(coder));

		Assert.Equal("ship-Brig", read.DecodeString("shipObjectID"));
		Assert.Equal(1234, read.DecodeInt("money"));
		Assert.Equal(12.5f, read.DecodeFloat("damage"));
		Assert.True(read.DecodeBool("peace"));
		Assert.Equal(new Vector3(1.5f, 0, -300.25f), read.DecodeVector3("position"));
		Quaternion q = read.DecodeQuaternion("rotation");
		Assert.Equal(new[] { 0, 0.6f, 0, 0.8f }, new[] { q.x, q.y, q.z, q.w });
		Assert.Equal(new[] { 10, 0, 20, 0, 0, 30 }, read.DecodeIntArray("cargo"));
		Assert.Throws<KeyNotFoundException>(() => read.DecodeString("ignored"));
	}

	[Fact]
	public void ReadersRelyOnTheirErrors()
	{
		Coder coder = new Coder();
		Assert.Throws<KeyNotFoundException>(() => coder.DecodeString("missing"));
		Assert.Throws<KeyNotFoundException>(() => coder.DecodeVector3("missing"));
		Assert.Equal(0, coder.DecodeInt("missing"));
		coder.Encode("key", 1);
		Assert.Throws<System.ArgumentException>(() => coder.Encode("key", 2));

		Assert.Null(Coder.Deserialize(null));
		Assert.Null(Coder.Deserialize(""));
		Assert.Null(Coder.Deserialize("<?xml version=\"1.0\"?><other><int key=\"a\" value=\"1\"/></other>"));
	}
}
