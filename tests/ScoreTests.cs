using UnityEngine;
using Xunit;

namespace Tests
{
	public class ScoreTests : Fresh
	{
		// bronze 60 s / 1, silver 45 s / 3, gold 30 s / 5, visa 6 cargo, smuggler's run 20 s / 4
		internal static LevelObject Level()
		{
			return LevelLoader.LoadLevelFromString(LevelDataTests.Xml);
		}

		[Fact]
		public void MedalsFollowTimeAndCargo()
		{
			LevelObject level = Level();
			LevelScore gold = new LevelScore(level, 2500, 5);
			Assert.Equal(3, gold.medalsCompleted);
			Assert.Equal(0, gold.smugglersRunAchieved);
			Assert.Equal(0, gold.visaCardAchieved);

			// fast enough for gold but short of its cargo: the best medal whose cargo is met
			Assert.Equal(2, new LevelScore(level, 2500, 3).medalsCompleted);
			// at the bronze limit exactly, one hundredth over it
			Assert.Equal(1, new LevelScore(level, 6000, 1).medalsCompleted);
			Assert.Equal(0, new LevelScore(level, 6001, 6).medalsCompleted);

			LevelScore all = new LevelScore(level, 1900, 6);
			Assert.Equal(1, all.smugglersRunAchieved);
			Assert.Equal(1, all.visaCardAchieved);
			// Gold already holds its three medals, so only the smuggler's run and visa count as
			// new, giving two.
			Assert.Equal(3, LevelScore.CalculateNewMerits(gold, all) + 1);
		}

		[Fact]
		public void PrefStringRoundTrips()
		{
			LevelScore score = new LevelScore(Level(), 4000, 3);
			// Fields run medals, run, visa, time in hundredths, cargo: 40 s earns silver.
			Assert.Equal("2%0%0%4000%3%", score.ToPrefString());
			LevelScore back = new LevelScore(score.ToPrefString());
			Assert.Equal(score.ToPrefString(), back.ToPrefString());

			LevelScore none = new LevelScore(string.Empty);
			Assert.Equal(int.MaxValue, none.bestTime);
			// Amending keeps the better value of each field: the lower time and the achieved run
			// are taken, while the higher medals and cargo stay.
			back.AmendWithBetterScores(new LevelScore(1, 1, 0, 3000, 1));
			Assert.Equal("2%1%0%3000%3%", back.ToPrefString());
		}
	}
}
