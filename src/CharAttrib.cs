/// <summary>
/// A character the player has, with its quality and level.
/// </summary>
public class CharAttrib
{
	public int charUniqueId;
	public CharInfo charInfo;
	public int quality;
	public int level = 1;

	public static CharAttrib createCharAttrib(CharInfo charInfo, int quality)
	{
		CharAttrib charAttrib = new CharAttrib();
		charAttrib.charInfo = charInfo;
		charAttrib.quality = quality;
		return charAttrib;
	}

	public CharAttrib Clone()
	{
		return (CharAttrib)MemberwiseClone();
	}
}
