using UnityEngine;

/// <summary>
/// Draws the card of an item, character or supporter: its icon, the level at the top and the quality
/// stars at the bottom.
/// </summary>
public class GUICharIconHandler : GUIStateHandler
{
	public void drawCard(Rect rect, ItemCharSupporterInfo info, bool drawQuality, bool drawLevel)
	{
		GUI.DrawTexture(rect, info.getDisplayIcon());
		if (drawLevel)
		{
			GUI.Label(new Rect(rect.x, rect.y, rect.width, 20), info.getLevel().ToString(), GUIMain._upperLeftLabel);
		}
		if (drawQuality && info.canDisplayQuality())
		{
			GUI.Label(new Rect(rect.x, rect.yMax - 20, rect.width, 20), new string('*', info.getQuality() + 1), GUIMain._middleCenterLabel);
		}
	}
}
