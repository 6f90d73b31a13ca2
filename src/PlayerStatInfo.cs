/*
 * Holds per-player statistics: elapsed play time, a round count and two named collections. Each
 * collection is a list of name/value entries searched linearly by name. Each entry boxes one of
 * three small structs holding an int, a float or an object. Adding, updating, incrementing and
 * subtracting all go through a manageCollectionItem overload, which creates the entry for a new
 * name or rewrites the boxed struct for a known one. IntValue and FloatValue return 0 for unknown
 * names.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStatInfo {
	public float playElapseTime;
	public int playRoundsCount;

	public ItemCollection_t levelInfos;
	public ItemCollection_t collectedItems;

	public PlayerStatInfo(){
		levelInfos = new ItemCollection_t ();
		collectedItems = new ItemCollection_t ();
	}

	/// <summary>
	/// Named int counter. Its methods change the struct itself, so they only affect the variable
	/// they are called on; this is why manageCollectionItem writes the copy back.
	/// </summary>
	public struct Int_t {
		public string name;
		public int value;

		public string toString() {
			return value.ToString ();
		}

		public void increment(int value) {
			this.value += value;
		}

		public void increment() {
			this.increment (1);
		}

		public void subtrack(int value) {
			this.value -= value;
		}

		public void decrement() {
			this.subtrack (1);
		}
	}

	public struct Float_t {
		public string name;
		public float value;

		public string toString() {
			// Rounded to a whole number; Mathf.RoundToInt sends halves to the even neighbour, so
			// 2.5 prints as 2 and 3.6 as 4.
			return Mathf.RoundToInt (this.value).ToString ();
		}

		public void increment(float value) {
			this.value += value;
		}

		public void increment() {
			this.increment (1.0f);
		}

		public void subtrack(float value) {
			this.value -= value;
		}

		public void decrement() {
			this.subtrack (1.0f);
		}
	}

	public struct Object_t {
		public string name;
		public object value;

		public string toString() {
			// A null value prints as an empty string.
			return value == null ? string.Empty : value.ToString();
		}
	}

	/// <summary>
	/// Named-value store backed by a list; names are matched exactly, and each lookup scans the
	/// entries in order.
	/// </summary>
	public class ItemCollection_t {
		public class CollectionItemInfo {
			public string name;
			public object value;

			public CollectionItemInfo(){
				// The name "null" marks the not-found result of getCollectionItem; IntValue and
				// FloatValue test for it.
				this.name = "null";
			}
		}

		private struct CollectionItemIndexInfo {
			public int index;
			public CollectionItemInfo info;
		}

		private List<CollectionItemInfo> collectionItems;

		public ItemCollection_t(){
			this.collectionItems = new List<CollectionItemInfo> ();
		}

		/// <summary>
		/// Returns the position and entry for a name, or index -1 with no entry when the name is
		/// absent.
		/// </summary>
		private CollectionItemIndexInfo getCollectionItemIndexInfo(string name){
			CollectionItemIndexInfo temp = new CollectionItemIndexInfo ();
			CollectionItemInfo tempInfo = new CollectionItemInfo ();
			bool found = false;
			int i;

			for (i = 0; i < this.collectionItems.Count; i++) {
				tempInfo = this.collectionItems [i];

				if (tempInfo.name == name) {
					found = true;
					break;
				}

			}

			if (found) {
				temp.index = i;
				temp.info = tempInfo;
			}else {
				temp.index = -1;
			}

			return temp;
		}

		/// <summary>
		/// Returns the first entry with the name, or a fresh entry named "null" with a null value
		/// when none matches.
		/// </summary>
		private CollectionItemInfo getCollectionItem(string name) {

			CollectionItemInfo tempInfo = new CollectionItemInfo ();
			for (int i = 0; i < this.collectionItems.Count; i++) {
				CollectionItemInfo temp = this.collectionItems [i];

				if (temp.name == name) {
					tempInfo = temp;
					break;
				}

			}

			return tempInfo;
		}

		// called to remove all items from this collection
		public void Clear() {
			this.collectionItems.Clear ();
		}

		// returns items count
		public int Count() {
			return this.collectionItems.Count;
		}

		// returns this collection as string
		public string ToString() {
			string returnString = string.Empty;

			foreach(CollectionItemInfo temp in this.collectionItems) {
				returnString += temp.name + ": ";
				// Chooses the struct by its runtime type name, such as "PlayerStatInfo+Int_t",
				// where the short name sits past index 0.
				if(temp.value.GetType().ToString().IndexOf("Int_t") > 0){
					
					returnString += ((PlayerStatInfo.Int_t)temp.value).toString () + "\n";

				} else if(temp.value.GetType().ToString().IndexOf("Float_t") > 0){

					returnString += ((PlayerStatInfo.Float_t)temp.value).toString () + "\n";

				} else if(temp.value.GetType().ToString().IndexOf("Object_t") > 0){

					returnString += ((PlayerStatInfo.Object_t)temp.value).toString () + "\n";

				}
			}
			return returnString;
		}

		/// <summary>
		/// For an unknown name, every operation creates an entry holding the given value.
		/// Incrementing a missing name by 3 gives 3, and subtracting 3 also gives 3. For a known
		/// name, "increment" and "subtract" adjust the value, and any other string overwrites it.
		/// </summary>
		private void manageCollectionItem(string name, int value, string operation){
			CollectionItemIndexInfo indexInfo = this.getCollectionItemIndexInfo(name);
			CollectionItemInfo info = new CollectionItemInfo();;

			if (indexInfo.index != -1) {
				info = indexInfo.info;
				// If the name was first stored with a float or object value, unboxing throws
				// InvalidCastException, so each name must keep one kind of value.
				Int_t t = (Int_t)info.value;

				if (operation.Equals ("increment")) {
					t.increment (value);
				} else if (operation.Equals ("subtract")) {
					t.subtrack (value);
				} else {
					t.value = value;
				}

				// The cast produced a copy of the boxed struct, so the changed copy must be boxed
				// back into the entry.
				info.value = t;
				this.collectionItems [indexInfo.index] = info;
			} else {
				Int_t t = new Int_t ();
				t.name = name;
				t.value = value;
				 
				info.name = name;
				info.value = t;
				this.collectionItems.Add (info);
			}
		}

		// adds a new item
		public void Add(string name, int value) {
			// For an existing name, Add overwrites the value like Update, because "init" falls to
			// the overwrite case.
			manageCollectionItem (name, value, "init");
		}

		// updates an item
		public void Update(string name, int value) {
			manageCollectionItem (name, value, "update");
		}

		// increments a specific item
		public void IncrementValue(string name, int value) {
			manageCollectionItem (name, value, "increment");
		}

		public void IncrementValue(string name) {
			this.IncrementValue (name, 1);
		}

		// subtrack a specific item
		public void Subtrack(string name, int value) {
			manageCollectionItem (name, value, "subtract");
		}

		/// <summary>
		/// Same as Subtrack; there is no float overload.
		/// </summary>
		public void DecrementValue(string name, int value) {
			manageCollectionItem (name, value, "subtract");
		}

		public void DecrementValue(string name) {
			this.DecrementValue (name, 1);
		}

		// return item value with int format
		public int IntValue(string name) {
			// Returns 0 for an unknown name; a name stored with a float or object value makes the
			// cast throw.
			int returnValue = 0;
			CollectionItemInfo info = this.getCollectionItem (name);

			if (!info.name.Equals ("null")) {
				returnValue = ((Int_t)info.value).value;
			}

			return returnValue;
		}
			
		/// <summary>
		/// Float version of the int path, with the same create-on-missing rule: incrementing a
		/// missing name by 1.5 stores 1.5.
		/// </summary>
		private void manageCollectionItem(string name, float value, string operation){
			CollectionItemIndexInfo indexInfo = this.getCollectionItemIndexInfo(name);
			CollectionItemInfo info = new CollectionItemInfo();;

			if (indexInfo.index != -1) {
				info = indexInfo.info;
				Float_t t = (Float_t)info.value;

				if (operation.Equals ("increment")) {
					t.increment (value);
				} else if (operation.Equals ("subtract")) {
					t.subtrack (value);
				} else {
					t.value = value;
				}

				info.value = t;
				this.collectionItems [indexInfo.index] = info;
			} else {
				Float_t t = new Float_t();
				t.name = name;
				t.value = value;

				info.name = name;
				info.value = t;

				this.collectionItems.Add (info);
			}
		}

		// adds a new item
		public void Add(string name, float value) {
			manageCollectionItem (name, value, "init");
		}

		public void Update(string name, float value) {
			manageCollectionItem (name, value, "update");
		}

		public void IncrementValue(string name, float value) {
			manageCollectionItem (name, value, "increment");
		}

		public void Subtrack(string name, float value) {
			manageCollectionItem (name, value, "subtract");
		}

		// return item value with float format
		public float FloatValue(string name) {
			float returnValue = 0.0f;
			CollectionItemInfo info = this.getCollectionItem (name);

			if (!info.name.Equals ("null")) {
				returnValue = ((Float_t)info.value).value;
			}

			return returnValue;
		}
			
		/// <summary>
		/// Object entries support no arithmetic; Add and Update both create the entry or replace
		/// its value.
		/// </summary>
		private void manageCollectionItem(string name, object value){
			CollectionItemIndexInfo indexInfo = this.getCollectionItemIndexInfo(name);
			CollectionItemInfo info = new CollectionItemInfo();;

			if (indexInfo.index != -1) {
				info = indexInfo.info;
				Object_t t = (Object_t)info.value;
				t.value = value;

				info.value = t;
				this.collectionItems [indexInfo.index] = info;
			} else {
				Object_t t = new Object_t();
				t.name = name;
				t.value = value;

				info.name = name;
				info.value = t;

				this.collectionItems.Add (info);
			}
		}

		public void Add(string name, object value) {
			manageCollectionItem (name, value);
		}

		public void Update(string name, object value) {
			manageCollectionItem (name, value);
		}
	}
}
