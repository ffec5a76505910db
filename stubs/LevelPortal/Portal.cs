// Stands in for the Level Portal server (a game's server: not here).
// What the portal keeps, in memory and empty at start: users (id -> username), the levels they submitted and the
// ratings given to them; and its replies, in the XML that the game's CustomParser reads: an XML declaration, then
// <response> with <success>, <error>, <levelid>, <avgRating> or <level> elements. getData replies with the level's
// data as the game posted it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LevelPortal
{
	internal sealed class Portal
	{
		sealed class Level
		{
			public int Id;
			public string UserId;
			public string Name;
			public string ShortDescription;
			public string Data;
			public string DateSubmitted;
			public int[] MedalCargo = new int[5];
			public int[] MedalTime = new int[5];
			public Dictionary<string, int> Ratings = new Dictionary<string, int>(); // user id -> 1..5

			public double Average
			{
				get
				{
					double sum = 0;
					foreach (int r in Ratings.Values) sum += r;
					return Ratings.Count == 0 ? 0 : sum / Ratings.Count;
				}
			}
		}

		readonly Dictionary<string, string> usernames = new Dictionary<string, string>(); // user id -> username
		readonly List<Level> levels = new List<Level>(); // in the order submitted
		int lastLevelId;

		// route: "<folder>/<action>"; args: the URL's key:value parts (decoded); form: the POSTed fields.
		// null for a route the portal does not have.
		internal string Reply(string route, Dictionary<string, string> args, NameValueCollection form)
		{
			string userId = Arg(args, "gameCenterUserID");
			string username = Arg(args, "gameCenterUsername");
			string name;
			switch (route)
			{
				case "users/isRegisteredUser":
					return Success(userId != null && usernames.TryGetValue(userId, out name) && name == username);
				case "users/doesUsernameExist":
					return Success(IdOfUsername(username) != null);
				case "users/doesUseridExist":
					return Success(userId != null && usernames.ContainsKey(userId));
				case "users/saveUserData":
					return SaveUser(userId, username);
				case "levels/getList":
					return GetList(args);
				case "levels/getData":
					return GetData(Arg(args, "levelID"));
				case "levels/isNameUnique":
					return Success(LevelNamed(form["name"] ?? string.Empty) == null);
				case "levels/setData":
					return SetData(userId, form);
				case "ratings/setRating":
					return SetRating(userId, Arg(args, "rating"), Arg(args, "levelID"));
			}
			return null;
		}

		// registers the user, or renames them: a username is one user's
		string SaveUser(string userId, string username)
		{
			if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(username)) return Failure("A user needs an id and a username.");
			string owner = IdOfUsername(username);
			if (owner != null && owner != userId) return Failure("This username is already taken.");
			usernames[userId] = username;
			return Success(true);
		}

		// by user (gameCenterUserID), newest, topRated (by average rating) or search (by level name or author)
		string GetList(Dictionary<string, string> args)
		{
			List<Level> list = new List<Level>();
			string value;
			if (args.TryGetValue("gameCenterUserID", out value))
			{
				foreach (Level level in levels)
				{
					if (level.UserId == value) list.Add(level);
				}
			}
			else if (args.ContainsKey("newest"))
			{
				list.AddRange(levels);
				list.Reverse();
			}
			else if (args.ContainsKey("topRated"))
			{
				list.AddRange(levels);
				list.Reverse();
				// rated levels by average, highest first, then the unrated; equal ones stay newest first (OrderBy is stable)
				list = list.OrderBy(level => level.Ratings.Count == 0).ThenByDescending(level => level.Average).ToList();
			}
			else if (args.TryGetValue("search", out value))
			{
				string text = value.Trim();
				for (int i = levels.Count - 1; i >= 0; i--)
				{
					Level level = levels[i];
					if (Contains(level.Name, text) || Contains(Author(level), text)) list.Add(level);
				}
			}
			else
			{
				return null;
			}

			StringBuilder xml = new StringBuilder("<levels>");
			foreach (Level level in list) xml.Append(LevelXml(level));
			xml.Append("</levels>");
			return Response(xml.ToString());
		}

		string GetData(string levelId)
		{
			Level level = LevelWithId(levelId);
			if (level == null) return Failure("No level " + levelId + ".");
			return level.Data;
		}

		// a new level (no levelID field) gets a new id; levelID updates that level of this user
		string SetData(string userId, NameValueCollection form)
		{
			if (userId == null || !usernames.ContainsKey(userId)) return Failure("Unknown user.");
			Level level;
			string levelId = form["levelID"];
			if (!string.IsNullOrEmpty(levelId))
			{
				level = LevelWithId(levelId);
				if (level == null || level.UserId != userId) return Failure("No level " + levelId + " of this user.");
			}
			else
			{
				level = new Level();
				level.Id = ++lastLevelId;
				level.UserId = userId;
				level.DateSubmitted = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				levels.Add(level);
			}
			level.Name = form["name"] ?? string.Empty;
			level.ShortDescription = form["shortDescription"] ?? string.Empty;
			level.Data = form["levelData"] ?? string.Empty;
			for (int i = 0; i < 5; i++)
			{
				level.MedalCargo[i] = Number(form["medal" + (i + 1) + "Cargo"]);
				level.MedalTime[i] = Number(form["medal" + (i + 1) + "Time"]);
			}
			return Response(Element("success", "true") + Element("levelid", level.Id.ToString(CultureInfo.InvariantCulture)));
		}

		// a user's rating of a level replaces their earlier one
		string SetRating(string userId, string ratingText, string levelId)
		{
			Level level = LevelWithId(levelId);
			int rating;
			if (level == null) return Failure("No level " + levelId + ".");
			if (string.IsNullOrEmpty(userId) || !int.TryParse(ratingText, NumberStyles.Integer, CultureInfo.InvariantCulture, out rating) || rating < 1 || rating > 5)
			{
				return Failure("A rating is a user's 1 to 5.");
			}
			level.Ratings[userId] = rating;
			return Response(Element("success", "true") + Element("avgRating", AverageText(level)));
		}

		string LevelXml(Level level)
		{
			StringBuilder xml = new StringBuilder("<level>");
			xml.Append(Element("id", level.Id.ToString(CultureInfo.InvariantCulture)));
			xml.Append(Element("author", Author(level)));
			xml.Append(Element("name", level.Name));
			xml.Append(Element("shortdescription", level.ShortDescription));
			xml.Append(Element("initialdatesubmitted", level.DateSubmitted));
			xml.Append(Element("rating", level.Ratings.Count == 0 ? string.Empty : AverageText(level)));
			xml.Append("<medals>");
			for (int i = 0; i < 5; i++)
			{
				// typeid 1..5: bronze, silver, gold, visa, smuggler's run (the game's medal index + 1)
				xml.Append("<medal>").Append(Element("typeid", (i + 1).ToString(CultureInfo.InvariantCulture)))
					.Append(Element("cargo", level.MedalCargo[i].ToString(CultureInfo.InvariantCulture)))
					.Append(Element("time", level.MedalTime[i].ToString(CultureInfo.InvariantCulture))).Append("</medal>");
			}
			xml.Append("</medals></level>");
			return xml.ToString();
		}

		string Author(Level level)
		{
			string name;
			return usernames.TryGetValue(level.UserId, out name) ? name : string.Empty;
		}

		string IdOfUsername(string username)
		{
			if (string.IsNullOrEmpty(username)) return null;
			foreach (KeyValuePair<string, string> user in usernames)
			{
				if (string.Equals(user.Value, username, StringComparison.OrdinalIgnoreCase)) return user.Key;
			}
			return null;
		}

		Level LevelNamed(string name)
		{
			foreach (Level level in levels)
			{
				if (string.Equals(level.Name.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase)) return level;
			}
			return null;
		}

		Level LevelWithId(string levelId)
		{
			foreach (Level level in levels)
			{
				if (level.Id.ToString(CultureInfo.InvariantCulture) == levelId) return level;
			}
			return null;
		}

		static string AverageText(Level level)
		{
			return level.Average.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static bool Contains(string text, string part)
		{
			return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		static int Number(string text)
		{
			int n;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
		}

		static string Arg(Dictionary<string, string> args, string key)
		{
			string value;
			return args.TryGetValue(key, out value) ? value : null;
		}

		static string Success(bool success)
		{
			return Response(Element("success", success ? "true" : "false"));
		}

		// the error first: the game looks for it as the tag after <response>
		static string Failure(string error)
		{
			return Response(Element("error", error) + Element("success", "false"));
		}

		static string Response(string inner)
		{
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response>" + inner + "</response>\n";
		}

		static string Element(string tag, string text)
		{
			return "<" + tag + ">" + text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</" + tag + ">";
		}
	}
}
