using UnityEngine;

/// <summary>
/// A bitmap font: a string drawn glyph by glyph from the font's texture, scaled and aligned in a rect.
/// </summary>
public class GuiTextureFont
{
	public string _name;
	public float _glyphWidth;
	public float _glyphHeight;

	public GuiTextureFont(string name, float glyphWidth, float glyphHeight)
	{
		_name = name;
		_glyphWidth = glyphWidth;
		_glyphHeight = glyphHeight;
	}

	public void drawString(Rect rect, string text, float scaleX, float scaleY, TextAnchor anchor)
	{
		float width = text.Length * _glyphWidth * scaleX;
		float height = _glyphHeight * scaleY;
		Rect textRect = new Rect(rect.x, rect.y, width, height);
		int column = (int)anchor % 3;
		int row = (int)anchor / 3;
		textRect.x += (rect.width - width) * column / 2f;
		textRect.y += (rect.height - height) * row / 2f;
		GUI.Label(textRect, text, GUIMain._middleCenterLabel);
	}
}
