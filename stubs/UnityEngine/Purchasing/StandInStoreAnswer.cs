// Stand-in for the store's asynchronous answer in Unity IAP (billing stand-in): delivers one purchase result on the next frame.
using System;

namespace UnityEngine.Purchasing
{
	internal class StandInStoreAnswer : MonoBehaviour
	{
		internal Action mAnswer;

		private void Update()
		{
			Action answer = mAnswer;
			mAnswer = null;
			Destroy(gameObject);
			if (answer != null)
			{
				answer();
			}
		}
	}
}
