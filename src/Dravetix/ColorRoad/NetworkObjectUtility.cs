using System;
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
	/// <summary>
	/// Contains utilies to manipulate a generic INetworkObject.
	/// </summary>
	public static class NetworkObjectUtility
	{
		/// <summary>
		/// Maximum iteration count to try generating a unique key.
		/// </summary>
		private const int UniqueKeyMaxIterationCount = 10;

		/// <summary>
		/// Creates an INetworkObject with the specified instance ID.
		/// </summary>
		/// <typeparam name="T">Type of the network object.</typeparam>
		/// <param name="instanceID">The instance ID of the object.</param>
		/// <returns>The network object.</returns>
		public static T CreateObject<T>(int instanceID) where T : INetworkObject, new()
		{
			T networkObject = new T();
			networkObject.InstanceID = instanceID;
			return networkObject;
		}

		/// <summary>
		/// Rebuilds an IDictionary of INetworkObject by creating a new dictionary and inserting the elements from
		/// the original, according to INetworkObject.InstanceID as the new key. This ensures that 
		/// key-value pair in the dictionary can be uniquely identified even after the storage key has been 
		/// changed.
		/// </summary>
		/// <typeparam name="T">Type of network object.</typeparam>
		/// <param name="dictionary">The dictionary to rebuild.</param>
		public static void RebuildDictionary<T>(IDictionary<int, T> dictionary) where T : INetworkObject
		{
			List<T> list = new List<T>(dictionary.Values);
			dictionary.Clear();
			foreach (var item in list)
			{
				dictionary.Add(item.InstanceID, item);
			}
		}

		/// <summary>
		/// Generates a random key that is not a duplicate of any existing in the specified collection.
		/// </summary>
		/// <param name="keys">The collection of object keys.</param>
		/// <returns>An int number that is not a duplicate of any existing key in the dictionary.</returns>
		public static int GenerateKey(ICollection<int> keys)
		{
			// Returns a non-negative, non-zero key not found in keys. After 10 draws that are all
			// duplicates or zero, it throws ApplicationException.
			int key;
			int i = 0;
			do
			{
				if (i >= UniqueKeyMaxIterationCount)
				{
					throw new ApplicationException("Key generation failed");
				}

				// Masking with Int32.MaxValue clears the sign bit, so the key is never negative.
				// Zero is rejected by the loop condition.
				key = Utility.GenerateRandomInt32() & Int32.MaxValue;
				++i;
			}
			while (keys.Contains(key) || key == 0);

			return key;
		}

		/// <summary>
		/// Generates a random key that is not a duplicate of any existing in the specified collections.
		/// </summary>
		/// <param name="keys">The collection of object keys.</param>
		/// <param name="cacheKeys">The collection of cached object keys</param>
		/// <returns>An int number that is not a duplicate of any existing key in the dictionary.</returns>
		public static int GenerateKey(ICollection<int> keys, ICollection<int> cacheKeys)
		{
			// Same as the one-collection overload, but the key must also be absent from cacheKeys.
			int key;
			int i = 0;
			do
			{
				if (i >= UniqueKeyMaxIterationCount)
				{
					throw new ApplicationException("Key generation failed");
				}

				key = Utility.GenerateRandomInt32() & Int32.MaxValue;
				i++;
			}
			while (keys.Contains(key) || cacheKeys.Contains(key) || key == 0);

			return key;
		}

		/// <summary>
		/// Generates a random key that can be used as an object key.
		/// </summary>
		/// <returns>An int number that can be used as an object key.</returns>
		public static int GenerateKey()
		{
			// No uniqueness check is made. Only zero is redrawn, so throwing requires 10 zero
			// draws in a row.
			int key;
			int i = 0;
			do
			{
				if (i >= UniqueKeyMaxIterationCount)
				{
					throw new ApplicationException("Key generation failed");
				}

				key = Utility.GenerateRandomInt32() & Int32.MaxValue;
				i++;
			}
			while (key == 0);

			return key;
		}
	}
}
