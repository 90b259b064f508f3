using UnityEngine;

/// <summary>
/// Draws the card of an item, character or supporter.
/// </summary>
public class GUICharIconHandler : GUIStateHandler
{
	public void drawCard(Rect rect, ItemCharSupporterInfo info, bool drawQuality, bool drawLevel)
	{
		GUI.DrawTexture(rect, info.getDisplayIcon());
	}
}
