using UnityEngine;
using Xunit;

namespace Tests
{
	public class LocalStorageTests : Fresh
	{
		[Fact]
		public void SavesListsAndDeletesLevels()
		{
			LocalStorage storage = new GameObject("PrimaryController").AddComponent<LocalStorage>();
			LevelObject level = LevelLoader.LoadLevelFromString(LevelDataTests.Xml);
			level.Id = "InProgress1";
			level.UserID = "u1";
			level.Rating = "4";
			level.WriteData();
			storage.SaveLevel(level);
			LevelObject other = LevelLoader.LoadLevelFromString(LevelDataTests.Xml);
			other.Id = "9";
			storage.SaveLevel(other);

			var levels = storage.GetAllLevelsFromLocalStorage();
			Assert.Equal(new[] { "InProgress1", "9" }, levels.ConvertAll(l => l.Id));
			LevelObject back = levels[0];
			Assert.Equal("u1", back.UserID);
			Assert.Equal("Hill", back.Name);
			Assert.Equal(30, back.GoldTime);
			Assert.Equal(4, back.SmugglerCargo);

			storage.DeleteLevelFromLocalStorage("InProgress1");
			Assert.Equal(new[] { "9" }, storage.GetAllLevelsFromLocalStorage().ConvertAll(l => l.Id));
			Assert.False(PlayerPrefs.HasKey("LevelInProgress1Data"));
			Assert.False(PlayerPrefs.HasKey("LevelInProgress1Medal1Time"));
		}
	}
}
