using System;
using System.Collections.Generic;
using UnityEngine;

// Static helpers for transforms, weighted picks, text and parsing.
public static class Helpers
{
	public static void RemoveAllChildren(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
			GameObject.Destroy(parent.GetChild(i).gameObject);
	}

	// Picks an item with chance weight/total; uniformly when no item has a positive weight.
	public static T GetWeightedRandom<T>(IList<T> items, Func<T, float> weight)
	{
		float total = 0f;
		foreach (T item in items)
			total += Mathf.Max(0f, weight(item));
		if (total <= 0f)
			return items.Count > 0 ? items[UnityEngine.Random.Range(0, items.Count)] : default(T);

		float roll = UnityEngine.Random.Range(0f, total);
		T picked = default(T);
		foreach (T item in items)
		{
			float w = Mathf.Max(0f, weight(item));
			if (w <= 0f)
				continue;
			picked = item;
			if (roll < w)
				break;
			roll -= w;
		}
		return picked;
	}

	// Reorders the list in place: each place is drawn by weight from the items not yet placed.
	public static void WeightedShuffle<T>(IList<T> list, Func<T, float> weight)
	{
		var rest = new List<T>(list);
		for (int i = 0; i < list.Count; i++)
		{
			T item = GetWeightedRandom(rest, weight);
			rest.Remove(item);
			list[i] = item;
		}
	}

	// 1 -> "1st", 2 -> "2nd", 11 -> "11th", 23 -> "23rd".
	public static string GetOrdinalString(int number)
	{
		int lastTwo = Math.Abs(number) % 100, last = lastTwo % 10;
		string suffix = lastTwo >= 11 && lastTwo <= 13 ? "th" : last == 1 ? "st" : last == 2 ? "nd" : last == 3 ? "rd" : "th";
		return number + suffix;
	}

	public static long UnixSecondsNow() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	// A table cell as an enum value; an empty cell gives the enum's None (its default when it has none).
	public static T ParseEnum<T>(string value) where T : struct
	{
		T none;
		if (string.IsNullOrWhiteSpace(value))
			return Enum.TryParse("None", out none) ? none : default(T);
		return (T)Enum.Parse(typeof(T), value.Trim(), true);
	}

	// "true", "1" or "yes" (any case) is true; anything else, an empty cell included, is false.
	public static bool ParseBool(string value)
	{
		value = (value ?? "").Trim().ToLowerInvariant();
		return value == "true" || value == "1" || value == "yes";
	}

	// An empty cell is 0.
	public static int ParseInt(string value) => string.IsNullOrWhiteSpace(value) ? 0 : int.Parse(value.Trim(), System.Globalization.CultureInfo.InvariantCulture);

	public static void ParentAndResetTransform(Transform child, Transform parent)
	{
		child.SetParent(parent, false);
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}
}
