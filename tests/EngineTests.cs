/*
 * Checks LORNETIASingleton running under EngineLoop: one instance is kept, parented, updated every
 * frame and dropped only when its own object is destroyed. The assembly attribute runs tests one
 * at a time because they share the engine's static state.
 */
using MisaFen;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in as the game's own code runs on it.
public class EngineTests
{
	class Counter : LORNETIASingleton<Counter>
	{
		public int updates;

		void Update()
		{
			updates++;
		}
	}

	public EngineTests()
	{
		// xUnit builds a new class instance for every test, so this reset runs before each one.
		EngineLoop.Reset();
	}

	[Fact]
	public void SingletonIsMadeOnceKeptAndUpdatedByTheFrameLoop()
	{
		Counter first = LORNETIASingleton<Counter>.Instance;
		Counter second = new GameObject("copy").AddComponent<Counter>();
		EngineLoop.Run(3);

		Assert.Same(first, LORNETIASingleton<Counter>.Instance);
		Assert.Equal("LORNETIASingletonParent", first.transform.parent.name);
		// Three frames give three updates on the first instance. The Counter added by hand did not
		// replace it, and destroying that copy leaves HasInstance true.
		Assert.Equal(3, first.updates);
		Object.Destroy(second.gameObject);
		EngineLoop.Step();
		Assert.True(LORNETIASingleton<Counter>.HasInstance);
		Object.Destroy(first.gameObject);
		EngineLoop.Step();
		Assert.False(LORNETIASingleton<Counter>.HasInstance);
	}
}
