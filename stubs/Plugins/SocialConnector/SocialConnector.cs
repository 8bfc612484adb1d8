// Stand-in for the SocialConnector plug-in (anchan828/social-connector): the share sheet is recorded, not shown.
using UnityEngine.StandIn;

namespace SocialConnector
{
	public class SocialConnector
	{
		public static void Share(string text, string url = null, string textureUrl = null)
		{
			Runner.Record("Share " + text + (url != null ? " url=" + url : "") + (textureUrl != null ? " image=" + textureUrl : ""));
		}
	}
}
