/*
 * Drives the level select with Player words and checks what its regions show. The first test seeds
 * one saved score before launch, then walks the game levels with the arrow keys and reads the
 * next-medal and best-run regions. The second checks that the arrows stop at a locked bucket and
 * do nothing away from the level select. The third makes, keeps and deletes My Levels across two
 * runs that share one prefs file.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The level select: the game levels, their medals and best runs; My Levels made, kept and deleted.
	public class LevelSelectTests : Launched
	{
		[Fact]
		public void ArrowKeysSelectLevelsAndShowTheirMedals()
		{
			// A saved score in the form LevelScore.ToPrefString writes: two medals, neither extra
			// medal, a best time of 4000 hundredths and 3 cargo. That is why the best run reads 40
			// and 3 and the next medal is Gold.
			PlayerPrefs.SetString("_levelTake It Easy", "2%0%0%4000%3%");
			Launch();
			Do("startgame", "MyLevels", "GameLevels");
			Assert.True(Select.IsGameBuckets);
			// The first argument of ListLine picks the bucket. Bucket 0 opens with these three
			// levels, and bucket 2 is still locked on a fresh launch.
			Assert.Equal(new[] { "Tutorial", "Take It Easy", "Baby Crossing" }, new[] { ListLine(0, 0), ListLine(0, 1), ListLine(0, 2) });
			Assert.Equal("Locked", ListLine(2, 1));

			Do("key DownArrow");
			LevelSelect_NextMedalRegion next = Select.nextMedalRegion;
			Assert.Equal("Take It Easy", Select.SelectedLevelName);
			Assert.Equal("Next medal: Gold", next.nextMedalText.text);
			Assert.Equal("30", next.timeRequirementText.text);
			Assert.Equal("3", next.cargoRequirementText.text);
			Assert.Equal("40", Select.bestRunRegion.bestTimeText.text);
			Assert.Equal("3", Select.bestRunRegion.bestNumCargoText.text);

			// Picking a medal swaps the next-medal text for that medal's own name and limits. For
			// medal 3 the infinity sign is drawn in place of a time, and selectNothing brings the
			// next-medal text back.
			Do("medal:0");
			Assert.Equal("Bronze Medal", next.nextMedalText.text);
			Assert.Equal("60", next.timeRequirementText.text);
			Do("medal:3");
			Assert.Equal("Visa Card", next.nextMedalText.text);
			Assert.True(next.infinityRenderer.enabled);
			Do("selectNothing");
			Assert.Equal("Next medal: Gold", next.nextMedalText.text);

			// the tutorial has no medals to show
			Do("key UpArrow", "medal:1");
			Assert.Equal("Tutorial", Select.SelectedLevelName);
			Assert.Equal("Next medal: Tutorial", next.nextMedalText.text);
			// Two steps down from the tutorial reach a level with no saved score.
			Do("key DownArrow", "key DownArrow");
			Assert.Equal("Level not yet played", Select.bestRunRegion.fastestRunLabelText.text);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void LockedBucketStopsTheArrows()
		{
			Launch();
			// Four steps down reach the last unlocked game level. A fifth would enter a locked
			// bucket, so the selection stays.
			Do("startgame", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow");
			Assert.Equal("Going Up", Select.SelectedLevelName);
			Do("key DownArrow");
			Assert.Equal("Going Up", Select.SelectedLevelName);
			// arrows only move the list on the level select screen
			Do("backtomenu", "key UpArrow");
			Assert.Equal("Going Up", Select.SelectedLevelName);
		}

		[Fact]
		public void MyLevelsAreMadeKeptAndDeleted()
		{
			// Both runs share this temporary prefs file, so the second run reads what the first
			// saved. The finally block deletes the file even when an assertion fails.
			string prefs = Path.GetTempFileName();
			try
			{
				Restart(prefs);
				// Outside My Levels these two words put up no dialog.
				Do("startgame", "NewLevel", "deleteLevel");
				Assert.Empty(Host.Screen);
				Do("MyLevels");
				Assert.True(Select.emptyMyLevelsParent.active);
				Do("NewLevel");
				Assert.True(Shows("Choose your level style"));
				// Cancel makes nothing. The next two picks make Level(1), underground, and
				// Level(2), desert, and the newest one is selected. Their ids are kept joined by a
				// double colon.
				Do("click Cancel", "NewLevel", "click Underground", "NewLevel", "click Desert");
				Assert.Equal("Level(2)", Select.SelectedLevelName);
				Assert.Equal("Level(1)", ListLine(0, 0));
				Assert.Equal("InProgress1::InProgress2", PlayerPrefs.GetString("LocalLevelIDList"));

				Restart(prefs);
				Do("startgame", "MyLevels");
				Assert.Equal(new[] { "Level(1)", "Level(2)" }, PrimaryController.Singleton.completeUserLevelList.ConvertAll(l => l.Name));
				LevelObject first = PrimaryController.Singleton.completeUserLevelList[0];
				Assert.Equal(LevelObject.LevelTypes.underground, first.LevelType);
				Assert.Equal(60, first.GoldTime);
				Assert.Equal("Level(1)", Select.SelectedLevelName);

				// The confirm dialog guards the delete. Cancel keeps both levels, while OK drops
				// the level's id from LocalLevelIDList, removes its data key and selects the
				// remaining level.
				Do("deleteLevel");
				Assert.True(Shows("Are you sure you want to delete this level?"));
				Do("click Cancel");
				Assert.Equal(2, PrimaryController.Singleton.completeUserLevelList.Count);
				Do("deleteLevel", "click OK");
				Assert.Equal("Level(2)", Select.SelectedLevelName);
				Assert.Equal("InProgress2", PlayerPrefs.GetString("LocalLevelIDList"));
				Assert.False(PlayerPrefs.HasKey("LevelInProgress1Data"));
				Assert.Empty(Host.Errors);
			}
			finally
			{
				File.Delete(prefs);
			}
		}
	}
}
