using System;
using System.Collections.Generic;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// One minigame: its prefab path under Resources/Minigames (e.g. "Extreme/Extreme_Anvil"), shown name, world, its
	// weight in the shuffle of a round's minigames, the release that brought it (newer ones are drawn more often for a
	// while) and its frame rate (0: the default 60).
	public class MinigameDef
	{
		public readonly string id;
		public readonly string name;
		public readonly MinigameType type;
		public readonly float weight;
		public readonly ReleaseVersion version;
		public readonly int frameRate;

		public MinigameDef(string[] data)
		{
			id = data[0];
			name = data[1];
			type = (MinigameType)Enum.Parse(typeof(MinigameType), data[2]);
			weight = Defs.ParseFloat(data[3]);
			if (data.Length > 4 && data[4] != "")
				version = (ReleaseVersion)Enum.Parse(typeof(ReleaseVersion), data[4]);
			if (data.Length > 5 && data[5] != "")
				frameRate = int.Parse(data[5]);
		}
	}

	// The minigames a round draws from.
	public class MinigameSet
	{
		public List<MinigameDef> minigames;
	}

	// A world's look.
	public class MinigameTypeDef
	{
		public readonly MinigameType type;
		public readonly Color flagColor;

		public MinigameTypeDef(string[] data)
		{
			type = (MinigameType)Enum.Parse(typeof(MinigameType), data[0]);
			int rgb = Convert.ToInt32(data[1], 16);
			flagColor = new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f);
		}
	}
}
