/*
 * Keeps at most a set number of key-value pairs and evicts the earliest-inserted one once the
 * count goes over that size. mAddedList holds keys in insertion order beside mDictionary. Add,
 * Remove and Clear update both together, and re-adding a key moves it to the newest end.
 */
using System.Collections.Generic;
using System.Text;

namespace MyLib
{
	public class CachedDictionary<K, V>
	{
		private List<K> mAddedList = new List<K> ();
		private Dictionary<K, V> mDictionary = new Dictionary<K, V> ();
		private int mCacheSize;
		
		public CachedDictionary ()
		{
			// The default capacity is 40 entries.
			mCacheSize = 40;
		}
		
		public CachedDictionary (int cacheSize)
		{
			mCacheSize = cacheSize;
		}
		
		public void Add (K key, V value)
		{
			// A null key or value is ignored without error.
			if (key == null || value == null) {
				return;
			}
			
			// An existing key is removed first, so the new value takes the newest position.
			if (ContainsKey (key)) {
				Remove (key);
			}
			mAddedList.Add (key);
			mDictionary.Add (key, value);
			
			// The count can exceed the capacity by one at most here. For example, with size 10,
			// the eleventh key evicts mAddedList[0].
			if (mDictionary.Count > mCacheSize) {
				Remove (mAddedList [0]);
			}
		}
		
		public bool ContainsKey (K key)
		{
			return mDictionary.ContainsKey (key);
		}

		public V Get (K key)
		{
			// Like the Dictionary indexer, a missing key throws KeyNotFoundException, so check
			// ContainsKey first.
			return mDictionary [key];
		}
		
		public void Remove (K key)
		{
			// List removal scans linearly, so each Remove takes time in proportion to the count.
			mAddedList.Remove (key);
			mDictionary.Remove (key);
		}
		
		public void Clear ()
		{
			mAddedList.Clear ();
			mDictionary.Clear ();
		}
		
		/// <summary>
		/// Runs a fixed sequence on a size-10 cache and logs each state next to the expected
		/// contents in comments.
		/// </summary>
		public void UnitTest ()
		{
			int cacheSize = 10;
			CachedDictionary<int, int> cache = new CachedDictionary<int, int> (cacheSize);
			Log.I ("-----CachedDictionary UT 1-----");
			//{}
			cache.DebugPrint ();
			
			Log.I ("-----CachedDictionary UT 2-----");
			cache.Add (0, 10);
			//{0, 10}
			cache.DebugPrint ();
			
			Log.I ("-----CachedDictionary UT 3-----");
			for (int i = 1; i < cacheSize; i++) {
				cache.Add (i, 10 + i);
			}
			//{0, 10}, {1, 11}, ..., {9, 19}
			cache.DebugPrint ();

			Log.I ("-----CachedDictionary UT 4-----");
			cache.Add (cacheSize, 10 + cacheSize);
			//Removed {0, 10}
			//{1, 11}, ..., {9, 19}, {10, 20}
			cache.DebugPrint ();

			Log.I ("-----CachedDictionary UT 5-----");
			cache.Add (cacheSize - 3, 999);
			//Removed {7, 17}
			//{1, 11}, ..., {6, 16}, {8, 18}, {9, 19}, {10, 20}, {7, 999}
			cache.DebugPrint ();

			Log.I ("-----CachedDictionary UT 6-----");
			Log.I ("Get key=" + cacheSize + ", value=" + cache.Get (cacheSize));

			Log.I ("-----CachedDictionary UT 7-----");
			cache.Clear ();
			//{}
			cache.DebugPrint ();
		}

		public void DebugPrint ()
		{
			Log.I ("CachedDictionary#DebugPrint");
			Log.I ("-----mAddedList-----");
			StringBuilder sb = new StringBuilder ();
			foreach (K key in mAddedList) {
				sb.Append (key).Append (", ");
			}
			Log.I (sb.ToString ());
			
			Log.I ("-----mDictionary-----");
			sb = new StringBuilder ();
			foreach (KeyValuePair<K, V> pair in mDictionary) {
				sb.Append ("{").Append (pair.Key).Append (", ").Append (pair.Value).Append ("}\n");
			}
			Log.I (sb.ToString ());
		}
	}
}
