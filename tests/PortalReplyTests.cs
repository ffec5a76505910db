/*
 * Parses a two-level portal reply with CustomParser.GetLevelsFromXML and checks the one
 * LevelObject it keeps. The second level, which lacks a rating and medals, is left out. The kept
 * one carries its fields, the user id passed in, and a medal for each type id given: type 1 sets
 * bronze to 90, type 3 sets gold cargo to 5.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PortalReplyTests : Fresh
	{
		const string Levels = @"<?xml version=""1.0"" encoding=""UTF-8""?><response><levels>
<level><id>7</id><author>ann</author><name>Ramp</name><shortdescription>jumps</shortdescription><initialdatesubmitted>2012-03-04</initialdatesubmitted><rating>4.5</rating>
<medal><typeid>1</typeid><cargo>2</cargo><time>90</time></medal><medal><typeid>3</typeid><cargo>5</cargo><time>40</time></medal></level>
<level><id>8</id><author>bob</author><name>Broken</name><shortdescription></shortdescription><initialdatesubmitted>2012-03-05</initialdatesubmitted></level>
</levels></response>";

		[Fact]
		public void LevelListKeepsCompleteLevelsWithTheirMedals()
		{
			var levels = CustomParser.GetLevelsFromXML(Levels, "u1");
			LevelObject ramp = Assert.Single(levels);
			Assert.Equal("7", ramp.Id);
			Assert.Equal("u1", ramp.UserID);
			Assert.Equal("ann", ramp.Username);
			Assert.Equal("4.5", ramp.Rating);
			Assert.Equal(LevelObject.StatusType.Submitted, ramp.Status);
			Assert.Equal(90, ramp.BronzeTime);
			Assert.Equal(5, ramp.GoldCargo);
			// The reply has no medal of type 2, so silver's time stays 0.
			Assert.Equal(0, ramp.SilverTime);
		}
	}
}
