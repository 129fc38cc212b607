using UnityEngine;
using System.Collections.Generic;

public class Inventory {
	public static Collection<CurrencyTypes> Currencies = new Collection<CurrencyTypes>();

	/// <summary>
	/// Save all values in inventory to PlayerPrefs.
	/// </summary>
	public static void Save () {
		foreach (CurrencyTypes currency in System.Enum.GetValues(typeof(CurrencyTypes))) {
			Currencies.Save(currency);	
		}

		SaveState.Flush();
	}

	public static void Load () {
		foreach (CurrencyTypes currency in System.Enum.GetValues(typeof(CurrencyTypes))) {
			Currencies.Load(currency);
		}
	}

	#region Classes and Enums
	public enum CurrencyTypes {
		Invalid = -1,
		Tokens = 0,
	}

	/// <summary>
	/// A collection of string item names and ints of the amount of that item.
	/// Use checkout to subtract an amount of an item.
	/// </summary>
	public class Collection<T> {
		public delegate void ChangeEvent(T type, int newAmount, int oldAmount);

		/// <summary>
		/// Event for recording changes to the value of a currency.
		/// </summary>
		public event ChangeEvent AmountChangedEvent;

		Dictionary<T, int> Items = new Dictionary<T, int>();

		/// <summary>
		/// Add to an item's count. 
		/// Items not in the dictionary will be added to it.
		/// </summary>
		public void Add(T item, int amount) {
			if (!Items.ContainsKey(item))
				Items.Add(item, 0);

			int oldAmount = Items[item];
			Items[item] += amount;

			if (AmountChangedEvent != null)
				AmountChangedEvent(item, Items[item], oldAmount);
		}

		/// <summary>
		/// Subtract an item from the count.
		/// Returns FALSE if item count goes into negatives.
		/// </summary>
		public bool Subtract (T item, int amount) {
			if (!Items.ContainsKey(item) || Items[item] < amount) {
				Debug.LogWarning("Inventory item " + item + " is going into negative");
				return false;
			}

			Add(item, -amount);
			return true;
		}

		/// <summary>
		/// Set an item to a specific amount.
		/// </summary>
		public void Set (T item, int amount) {
			Items.Remove(item);

			Add(item, amount);
		}

		/// <summary>
		/// Get the amount of an item.
		/// </summary>
		public int Get (T item) {
			return Items.ContainsKey(item) ? Items[item] : 0;
		}
			
		string GetPlayerPrefsString (T item) {
			return "Inventory_" + this.ToString() + "_" + item.ToString();
		}

		// Load one of the items from PlayerPrefs.
		public void Load (T item) {
			this.Set(item, PlayerPrefs.GetInt(GetPlayerPrefsString(item)));
		}

		// Save one of the items to PlayerPrefs.
		public void Save (T item) {
			PlayerPrefs.SetInt(GetPlayerPrefsString(item), Get(item));
		}
	}
	#endregion
}
