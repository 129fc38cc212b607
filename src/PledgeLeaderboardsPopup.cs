/*
 * Draws a weekly pledge leaderboard as ten bar columns whose heights follow generated scores.
 * GetThisWeek builds the week's LeaderboardInfo from a fixed start time and a one-week period. It
 * seeds a random generator with the number of completed periods, so every call within a week
 * yields the same ten scores, sorted ascending by value. OnEnable builds or resets the columns and
 * applies the scores as target heights, which Update animates toward. It also shows the saved
 * pledged character's name and portrait. ShowPledgeAllegiance hands the same LeaderboardInfo to
 * the pledge popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

#pragma warning disable 0649

[RequireComponent(typeof(Panel))]
public class PledgeLeaderboardsPopup : MonoBehaviour
{
	/// <summary>
	/// Also the number of generated scores and of columnsParent children used, so columnsParent
	/// needs at least ten.
	/// </summary>
	public const int kNumColumns = 10;

	bool initialised;

	[SerializeField] GameObject columnsParent;
	[SerializeField] float minColumnY;
	[SerializeField] float maxColumnY;
	[SerializeField] Text leaderboardResetText;
	[SerializeField] Transform pledgeNameParent;
	[SerializeField] Transform pledgePortraitParent;

	private Column[] columns;

	LeaderboardInfo leaderboardInfo;

	private void OnEnable()
	{
		// Later enables snap every column to minColumnY, so ApplyLeaderboard's targets animate up
		// from there.
		if(initialised)
		{
			for(int c = 0; c < kNumColumns; ++c)
			{
				columns[c].SetClampedY(minColumnY);
			}
		}
		else
		{
			initialised = true;
			columns = new Column[kNumColumns];
			for(int c = 0; c < kNumColumns; ++c)
			{
				// Column c wraps child c of columnsParent, and clamps use the serialized min and
				// max Y.
				var column = new Column(columnsParent.transform.GetChild(c).gameObject.GetComponent<RectTransform>(), minColumnY, maxColumnY);
				column.SetClampedY(minColumnY);
				columns[c] = column;
			}
		}

		leaderboardInfo = GetThisWeek();

		ApplyLeaderboard(leaderboardInfo);

		var currentPledge = (PledgeCharacterType)SaveState.GetInt("pledgedCharacter");
        leaderboardResetText.text = string.Format("Leaderboard resets in {0} day(s)", leaderboardInfo.daysRemaining);

        // Every name label is hidden, then only "Txt_" plus the pledged character's name is shown;
        // TrySetActive ignores a missing child.
        for (int i = 0; i < pledgeNameParent.childCount; i++)
		{
			pledgeNameParent.GetChild(i).gameObject.SetActive(false);
		}

		TrySetActive(pledgeNameParent.Find("Txt_" + currentPledge.ToString()), true);

        // The old portrait is removed first, so only one is ever under pledgePortraitParent.
        Helpers.RemoveAllChildren(pledgePortraitParent);

		var path = "PledgeCharacters/portrait_" + currentPledge.ToString();
        var prefab = Resources.Load<GameObject>(path);
		Instantiate(prefab, pledgePortraitParent);
    }

    private void OnDisable()
    {
        Helpers.RemoveAllChildren(pledgePortraitParent);
		foreach(var column in columns)
        {
            column.Destroy();
        }
    }

	// This week's leaderboard (also what the daily pledge shows its ranks from).
	public static LeaderboardInfo GetThisWeek()
	{
		var leaderboardInfo = new LeaderboardInfo() { startTime = 1510726327, duration = 7 * 24 * 60 * 60 /* 1 week */ };

		// every time the popup is shown, we want a different shuffled order, but that order is preserved in-between shows
		var random = new System.Random((int)leaderboardInfo.numResetsSinceStart);
		
		var scores = new Score[kNumColumns];
		for(int c = 0; c < kNumColumns; ++c)
		{
			// Next excludes its upper bound: values fall in 0 to 99, and pledge counts from
			// 1,100,000 to 2,999,999.
			int value = random.Next(0, 100);
			int numPledges = random.Next(1100000, 3000000);
			scores[c] = new Score()
			{
				value = value,
				numPledges = numPledges,
				character = (PledgeCharacterType)c
			};
		}

		// Ascending sort makes a character's array index its rank, so rank 0 is the lowest value.
		System.Array.Sort(scores, (a, b) => a.value.CompareTo(b.value));
		
		leaderboardInfo.scores = scores;
		return leaderboardInfo;
	}

	bool TrySetActive(Transform child, bool active)
	{
		if(child != null)
		{
			child.gameObject.SetActive(active);
			return true;
		}

		return false;
	}

	void ApplyLeaderboard(LeaderboardInfo leaderboardInfo)
	{
		for(int c = 0; c < kNumColumns; ++c)
		{
			var column = columns[c];
			var score = leaderboardInfo.scores[c];

			column.SetCharacter(score.character);
			// Lower values give taller columns, e.g. min 0, max 200 and value 25 give t = 0.75 and
			// Y = 150; value 0 reaches maxY.
			column.Move(Mathf.Lerp(minColumnY, maxColumnY, 1f - score.value / 100f));
		}
	}

	private void Update()
	{
		float dt = Time.deltaTime;

		// columns is null until the first OnEnable has run.
		if(!initialised)
		{
			return;
		}

		for(int c = 0; c < kNumColumns; ++c)
		{
			columns[c].Update(dt);
		}
	}
	
	public void PledgePressed()
	{
		ShowPledgeAllegiance();
	}

	public void ShowPledgeAllegiance()
	{
		PanelManager.Instance.DisableScreen(PanelID.PledgeLeaderboard);
		MapController.Instance.pledgeAllegiancePopup.Show(leaderboardInfo);
	}

	public void BackPressed()
	{
	}

	public class Column
	{
		const float kMoveSpeed = 2.5f;

		public readonly RectTransform transform;
		readonly float minY;
		readonly float maxY;
		readonly Transform characterContainer;

		public float targetPosY;
		public float score;

		public bool moving { get; private set; }

		public Column(RectTransform transform, float minY, float maxY)
		{
			this.transform = transform;
			this.minY = minY;
			this.maxY = maxY;
			moving = false;
			characterContainer = transform.Find("Character_Container");
		}

		public void Move(float newY)
		{
			moving = true;
			targetPosY = newY;
		}

		/// <summary>
		/// Only this path clamps; Move accepts any target.
		/// </summary>
		public void SetClampedY(float newY)
		{
			newY = Mathf.Clamp(newY, minY, maxY);
			transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, newY);
		}

		public void SetCharacter(PledgeCharacterType type)
		{
			// Each call replaces the previous character; a missing prefab is logged and leaves the
			// container empty.
			Helpers.RemoveAllChildren(characterContainer);

			var path = "PledgeCharacters/" + type.ToString();
			var prefab = Resources.Load<GameObject>(path);
			if(prefab == null)
			{
				Debug.LogError(string.Format("failed to load pledge character at '{0}'", path));
				return;
			}

			var character = Instantiate(prefab, characterContainer);
			character.GetComponent<SVGRenderer>().sortingLayerName = "UI";
			character.layer = LayerMask.NameToLayer("UI");
		}

		public void Update(float dt)
		{
			if(moving)
			{
				Vector2 pos = transform.anchoredPosition;
				// Closes a dt × 2.5 share of the gap each frame, about 4% at 60 fps, and snaps
				// once within 0.01. Lerp clamps t to 1, so a dt of 0.4 s or more lands on the
				// target at once.
				pos.y = Mathf.Lerp(pos.y, targetPosY, dt * kMoveSpeed);
				if(Mathf.Abs(pos.y - targetPosY) < 0.01f)
				{
					moving = false;
					pos.y = targetPosY;
				}
				transform.anchoredPosition = pos;
			}
		}

		public void Destroy()
		{
			Helpers.RemoveAllChildren(characterContainer);
		}
	}

	public struct LeaderboardInfo
	{
		const long kDaySeconds = 24 * 60 * 60;

		public long startTime;
		public long duration;
		public Score[] scores;

		public long currentTime { get { return Helpers.UnixSecondsNow(); } }
		public long timeSinceStart { get { return currentTime - startTime; } }
		/// <summary>
		/// Whole periods elapsed since startTime, using integer division.
		/// </summary>
		public long numResetsSinceStart { get { return timeSinceStart / duration; } }
		/// <summary>
		/// E.g. 2.5 days into a week, 4.5 days (388800 s) remain; integer division gives 4, plus 1
		/// makes 5. Exactly at a reset a full 7 days remain, giving 8.
		/// </summary>
		public long daysRemaining { get { return (duration - timeSinceStart % duration) / kDaySeconds + 1; } }

		/// <summary>
		/// Linear search by character that throws when the character is absent.
		/// </summary>
		public Score GetScore(PledgeCharacterType character)
		{
			for(int i = 0; i < scores.Length; ++i)
			{
				if(scores[i].character == character)
				{
					return scores[i];
				}
			}

			throw new System.Exception("Failed to get score for " + character);
		}

		/// <summary>
		/// Returns the array index, which after the ascending sort is the 0-based rank; throws if
		/// absent.
		/// </summary>
		public int GetRank(PledgeCharacterType character)
		{
			for(int i = 0; i < scores.Length; ++i)
			{
				if(scores[i].character == character)
				{
					return i;
				}
			}

			throw new System.Exception("Failed to get rank for " + character);
		}
	}

	public struct Score
	{
		public int value;
		public int numPledges;
		public PledgeCharacterType character;
	}
}
