/*
 * Round-trips level XML through LevelLoader.LoadLevelFromString and LevelObject.WriteData. The
 * tests check that the written Data reads back with the same values, that a ceiling is written
 * only for underground levels, and that a portal level accepts data with fewer medals. Each test
 * starts from a Fresh engine.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LevelDataTests : Fresh
	{
		/// <summary>
		/// A level with every section and with fractions such as 14.5 and 2.5 among its numbers, so
		/// the decimal-comma run has values to get wrong.
		/// </summary>
		internal const string Xml = @"<level name=""Hill"" description=""a hill"" contestwinner="""" author=""me"" type=""underground"" fileversion=""0.1"" leaderboard="""">
  <scoreparams>
    <bronze time=""60"" cargo=""1"" />
    <silver time=""45"" cargo=""3"" />
    <gold time=""30"" cargo=""5"" />
    <visa cargo=""6"" />
    <smuggler time=""20"" cargo=""4"" />
  </scoreparams>
  <babies><baby pos=""0.000,2.000,14.500"" /></babies>
  <tiles><tile type=""Flat"" pos=""0.000,0.000,0.000"" zscale=""1"" /><tile type=""EndFlag"" pos=""0.000,0.000,40.000"" zscale=""1"" /></tiles>
  <ceilingTiles><tile type=""CeilingFlat"" pos=""0.000,8.000,0.000"" zscale=""2.5"" /></ceilingTiles>
  <decorations><decoration type=""Cactus"" pos=""1.000,0.000,5.000"" rot=""0.000,90.000,0.000"" scale=""1.000,1.000,1.000"" /></decorations>
  <obstacles><obstacle type=""TNT"" pos=""0.000,0.500,20.000"" rot=""0.000,0.000,0.000"" scale=""1.000,2.000,1.000"" /></obstacles>
  <specials><special type=""Rocket"" pos=""0.000,1.000,10.000"" /></specials>
</level>";

		// on a machine whose locale writes a decimal comma, too
		[Fact]
		public void SerializerOutputReadsBackTheSame()
		{
			LevelObject back;
			// Writing and the second read both run under de-DE, so a format or parse that follows
			// the locale on either side would show in the values checked below.
			using (new CommaDecimals())
			{
				LevelObject level = LevelLoader.LoadLevelFromString(Xml);
				level.WriteData();
				back = LevelLoader.LoadLevelFromString(level.Data);
			}

			Assert.Equal("Hill", back.Name);
			Assert.Equal("a hill", back.ShortDescription);
			Assert.Equal(LevelObject.LevelTypes.underground, back.LevelType);
			Assert.Equal(45, back.SilverTime);
			Assert.Equal(6, back.VisaCargo);
			Assert.Equal(4, back.SmugglerCargo);
			Assert.Equal(new[] { "Flat", "EndFlag" }, back.GroundTiles.ConvertAll(t => t.type));
			Assert.Equal(40f, back.GroundTiles[1].pos.z);
			Assert.Equal(2.5f, back.CeilingTiles[0].zScale);
			Assert.Equal(90f, back.Decorations[0].rot.y);
			Assert.Equal(2f, back.Obstacles[0].scale.y);
			Assert.Equal("Rocket", back.Specials[0].type);
			Assert.Equal(14.5f, back.Babies[0].z);
		}

		[Fact]
		public void CeilingIsWrittenOnlyUnderground()
		{
			LevelObject level = LevelLoader.LoadLevelFromString(Xml);
			// Switching a loaded underground level to desert is enough: WriteData then leaves the
			// ceiling out, and the reloaded level has CeilingTiles null, not an empty list.
			level.LevelType = LevelObject.LevelTypes.desert;
			level.WriteData();
			Assert.DoesNotContain("ceilingTiles", level.Data);
			Assert.Null(LevelLoader.LoadLevelFromString(level.Data).CeilingTiles);
		}

		[Fact]
		public void DataWithFewerMedalsLoadsOverAPortalLevel()
		{
			// A level built from portal fields takes its data afterwards. With the visa and
			// smuggler elements cut from the XML, it keeps three medals and still reads the silver
			// time.
			LevelObject level = new LevelObject("7", "ann-id", "ann", "Hill", "", "", LevelObject.StatusType.Submitted, null, "N/A");
			level.SetDataFromServerOrLocal(Xml.Replace(@"<visa cargo=""6"" />", "").Replace(@"<smuggler time=""20"" cargo=""4"" />", ""));
			Assert.Equal(3, level.Medals.Count);
			Assert.Equal(45, level.SilverTime);
		}
	}
}
