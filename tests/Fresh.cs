// A fresh engine for each test, set up as the Player sets it up; the tests share the engine's static state,
// so they run one at a time.
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class Fresh
	{
		protected Fresh()
		{
			Host.Reset();
			Player.Game.Setup(null, null, false);
		}
	}
}
