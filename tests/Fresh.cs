// A fresh engine for each test, set up as the Player sets it up; the tests share the engine's static state,
// so they run one at a time.
using System;
using System.Globalization;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class Fresh
	{
		protected Fresh()
		{
			// Host is cleared before Setup, so no screen lines or errors carry over from the last
			// test.
			Host.Reset();
			Player.Game.Setup(null, null, false);
		}

		// the machine's numbers as a locale with a decimal comma (German) writes them, until disposed
		protected sealed class CommaDecimals : IDisposable
		{
			/// <summary>
			/// Field initializers run before the constructor body, so this is the culture before
			/// the switch; Dispose puts it back.
			/// </summary>
			readonly CultureInfo was = CultureInfo.CurrentCulture;

			public CommaDecimals()
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			}

			public void Dispose()
			{
				CultureInfo.CurrentCulture = was;
			}
		}
	}
}
