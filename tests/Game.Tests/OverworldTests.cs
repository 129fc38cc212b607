/*
 * Exercises the map's train travel through the host's commands: a path search over the node map, a
 * tapped station sending the train and opening its popup, and a route through a junction that
 * plays the safety game before the station's popup. Each test starts from Play.OnMap, so every run
 * begins on the map with its own new data folder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The map, played through the host's commands; stations are tapped where Overworld.cs says.
public class OverworldTests
{
	[Fact]
	public void TappedStationSendsTheTrainAlongTheShortestRouteAndOpensItsPopup()
	{
		using (Play play = Play.OnMap())
		{
			var path = new List<Node>();
			// SearchAStar fills the list in route order, so the expected string checks both the
			// route through Junction_3 and that nodes 2 and 7 are these two stations.
			NodeMap.SearchAStar(OverworldLogic.Instance.NodeMap.AllNodes[2], OverworldLogic.Instance.NodeMap.AllNodes[7], ref path);
			Assert.Equal("Station_Outdoors Station_Track Junction_3 Station_DumbestOfTheDumb", string.Join(" ", path.Select(n => n.name)));

			OverworldTrain train = OverworldLogic.Instance.Train;
			play.Type("tap 873 1708"); // Medieval
			Assert.True(train.Travelling);
			// While the train travels, every station is non-interactable; all become interactable
			// again once it stops.
			Assert.All(OverworldLogic.Instance.NodeMap.TrainStations, s => Assert.False(s.Interactable));
			Vector3 before = train.Leader.transform.position;
			play.Type("wait 0.5");
			Assert.NotEqual(before, train.Leader.transform.position);
			// The 0.5 s and 3 s waits together cover this trip; a new save's popup shows best
			// score 0 and the first star locked.
			play.Type("wait 3");
			Assert.False(train.Travelling);
			Assert.True(OverworldLogic.Instance.NodeMap.TrainStations.All(s => s.Interactable));
			string screen = play.Type("screen");
			Assert.Contains("Title_Medieval: \"MEDIEVAL\"", screen);
			Assert.Contains("\"Beast Feeding\"", screen);
			Assert.Contains("\"Jousting\"", screen);
			Assert.Contains("Txt_BestScore: \"0\"", screen);
			Assert.Contains("Star 01 Locked", screen);
			play.Type("click Btn_Play");
			play.Type("wait 2");
			Assert.Contains("state: InMinigame", play.Type("state"));
		}
	}

	[Fact]
	public void PassingTheSafetyNodePlaysTheSafetyGameOnTheMap()
	{
		using (Play play = Play.OnMap())
		{
			play.Type("tap 873 1209"); // Rio, through Junction_1
			play.Type("wait 2");
			Assert.Contains("scene: Overworld, state: Overworld", play.Type("state"));
			Assert.Contains("minigame: Train/", play.Type("state"));
			// The safety game hides the map root while it plays, and clicking OK shows it again.
			Assert.False(OverworldLogic.Instance.MapRoot.activeSelf);
			// Polls up to 30 times, half a second apart (15 s at most), for the OK button.
			for (int i = 0; i < 30 && !play.Type("screen").Contains("Btn_SafetyOK"); i++)
				play.Type("wait 0.5");
			Assert.Contains("Txt_SafetyBonus", play.Type("screen"));
			play.Type("click Btn_SafetyOK");
			Assert.True(OverworldLogic.Instance.MapRoot.activeSelf);
			play.Type("wait 4");
			Assert.Contains("Title_Rio: \"RIO\"", play.Type("screen"));
		}
	}
}
