/*
 * Checks that ResourceManager keeps a single instance across scene loads and that any second copy
 * is destroyed.
 */
using UnityEngine;
using Xunit;

public class SingletonTests : EngineTest
{
	[Fact]
	public void InstanceSurvivesASceneLoadAndASecondCopyIsDestroyed()
	{
		GameObject thing = null;
		PlayerLoop.RegisterScene("first", () => thing = new GameObject("thing"));
		PlayerLoop.RegisterScene("second", () => { });
		PlayerLoop.LoadScene("first");
		ResourceManager kept = ResourceManager.instance;

		PlayerLoop.LoadScene("second");
		Assert.True(kept != null);
		Assert.Same(kept, ResourceManager.instance);
		// The first scene's own object does not survive the load, unlike the singleton.
		Assert.True(thing == null);

		var copy = new GameObject("copy").AddComponent<ResourceManager>();
		// One step is needed before the duplicate is destroyed.
		PlayerLoop.Step();
		Assert.True(copy == null);
		Assert.Same(kept, ResourceManager.instance);
	}
}
