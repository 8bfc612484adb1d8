// Stand-in for Unity's UnityEngine.Behaviour (engine stand-in).
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour)
					Lifecycle.SendEnable((MonoBehaviour)this, value);
			}
		}

		public bool isActiveAndEnabled { get { return mEnabled && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
