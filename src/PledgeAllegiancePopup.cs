/*
 * Shows the pledge carousel: one item per carousel slot, each a child named after a pledge
 * character. The items are shuffled into an order seeded by the weekly reset count and labelled
 * with a rank sticker colour, an ordinal rank and a pledge count taken from the LeaderboardInfo
 * passed to Show. The chosen character is stored in SaveState under "pledgedCharacter". Update
 * compares it with the character at the carousel's current index and swaps the pledge and
 * already-pledged buttons whenever that match changes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using SVGImporter;

[RequireComponent(typeof(Panel))]
public class PledgeAllegiancePopup : MonoBehaviour
{
	/// <summary>
	/// Pairs an item's pre-shuffle slot and character with its transform in the carousel.
	/// </summary>
	class PledgeItem
	{
		public int index;
		public PledgeCharacterType character;
		public Transform transform;
	}

	[SerializeField] private Carousel carousel;
	[SerializeField] private Transform itemsParent;
	[SerializeField] private Button pledgeButton;
	[SerializeField] private GameObject alreadyPledgedButton;
	[SerializeField] private Color[] rankStickerColours;

	private PledgeItem[] items;
	
	private System.Random random;

	private PledgeCharacterType currentPledgedCharacter;
	private bool hasPledgedCurrent;

    public void Show(PledgeLeaderboardsPopup.LeaderboardInfo leaderboardInfo)
    {
		PanelManager.Instance.EnableScreen(PanelID.Allegiance);

		// every time the popup is shown, we want a different shuffled order, but that order is preserved in-between shows
		random = new System.Random((int)leaderboardInfo.numResetsSinceStart + 1);

		// Slot i becomes character (PledgeCharacterType)i, so characters 0 to numItems-1 each need
		// a child named "Menu_" plus the enum name.
		items = new PledgeItem[carousel.numItems];
		for (int i = 0; i < items.Length; i++)
		{
			//item.index is used to save which character is currently pledged
			//item.character is used to reference the children all in the right order all the time
			//item.transform is used to get the item back into it's shuffled order on open

			var item = new PledgeItem();

			item.index = i;
			item.character = (PledgeCharacterType)i;
			item.transform = itemsParent.Find("Menu_" + item.character.ToString());

			items[i] = item;
		}

		// OrderBy draws one random key per item. The seed is numResetsSinceStart + 1, so the order
		// repeats within a week and changes at each reset.
		items = items.OrderBy(i => random.Next()).ToArray();
		for (int i = 0; i < items.Length; i++)
		{
			var item = items[i];

			// Moving the transform to sibling index i puts carousel position i on items[i], which
			// IndexToCharacter relies on.
			item.transform.SetSiblingIndex(i);

			// Rank is 0-based and indexes rankStickerColours directly, so the array needs a colour
			// for every rank; the label shows rank + 1, e.g. rank 0 gives GetOrdinalString(1).
			int rank = leaderboardInfo.GetRank(item.character);
			Transform rankSticker = item.transform.Find("img_ranksticker");
			if (rankSticker != null)
			{
				rankSticker.GetComponent<SVGRenderer>().color = rankStickerColours[rank];
			}
			Transform rankNumber = item.transform.Find("txt_RankNumber");
			if (rankNumber != null)
			{
                rankNumber.GetComponent<Text>().text = Helpers.GetOrdinalString(rank + 1);
            }
			Transform pledgeNumber = item.transform.Find("txt_PledgeNumber");
			if (pledgeNumber != null)
			{
                // Grouped with separators, e.g. 2345678 shows as "2,345,678" under a
                // comma-grouping culture.
                pledgeNumber.GetComponent<Text>().text = string.Format("{0:#,##0}", leaderboardInfo.GetScore(item.character).numPledges);
            }
		}

		currentPledgedCharacter = (PledgeCharacterType)SaveState.GetInt("pledgedCharacter");
		// Passing the saved character itself makes hasPledgedCurrent true until Update compares it
		// with the character under the carousel.
		RefreshPledgeButton(currentPledgedCharacter);
    }

	private void RefreshPledgeButton(PledgeCharacterType _carouselCharacter)
	{
		hasPledgedCurrent = currentPledgedCharacter == _carouselCharacter;

		pledgeButton.gameObject.SetActive(!hasPledgedCurrent);
        alreadyPledgedButton.gameObject.SetActive(hasPledgedCurrent);
	}

	/// <summary>
	/// Maps a carousel position to the item's pre-shuffle slot, or -1 when out of range.
	/// </summary>
	private int ToShuffledIndex(int index)
	{
		if(items.IsValidIndex(index))
		{
			return items[index].index;
		}

		return -1;
	}

	private PledgeCharacterType IndexToCharacter(int index)
	{
		if(items.IsValidIndex(index))
		{
			return items[index].character;
		}

		return PledgeCharacterType.Invalid;
	}

	public void PledgePressed()
	{
		currentPledgedCharacter = IndexToCharacter(carousel.currentIndex);
		SaveState.Save("pledgedCharacter", (int)currentPledgedCharacter);

		AnalyticsManager.SendGameAnalyticEvent("Pledge:" + currentPledgedCharacter);
	}

    private void Update()
	{
        var currentCharacter = IndexToCharacter(carousel.currentIndex);
        // Refreshes only when the "carousel shows the pledged character" state flips, not every
        // frame.
        if(hasPledgedCurrent != (currentPledgedCharacter == currentCharacter))
		{
			RefreshPledgeButton(currentCharacter);
		}
	}

    public void BackPressed()
	{
        Hide();
	}

    public void Hide()
    {
        PanelManager.Instance.DisableScreen(PanelID.Allegiance);
    }
}
