// Stand-in for the Unbiased Time plug-in (cheat-proof clock): a MonoBehaviour singleton whose Now() is the device clock.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
	private static UnbiasedTime sInstance;

	public static UnbiasedTime Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject g = new GameObject("UnbiasedTimeSingleton");
				sInstance = g.AddComponent<UnbiasedTime>();
				DontDestroyOnLoad(g);
			}
			return sInstance;
		}
	}

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
