// Stand-in for the ad-conversion plug-in: reports the conversion on the engine's output only.
using UnityEngine;

public class EeafBinding
{
	public static void SendConversion(string appId, string promotionId, string urlScheme, string option)
	{
		Debug.Log("EeafBinding.SendConversion app=" + appId + " promotion=" + promotionId + " scheme=" + urlScheme + " option=" + option);
	}
}
