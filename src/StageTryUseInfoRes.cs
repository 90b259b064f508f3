using System.Collections.Generic;

/// <summary>
/// The characters a stage can lend the player to try (Resources/Tables/TryUse.txt): "uniqueId
/// charInfoId level shareTemplate"; the share template is the one a shared character is played with.
/// </summary>
public class StageTryUseInfoRes
{
	public class TryUseData
	{
		public int uniqueId;
		public int charInfoId;
		public int level;
		public bool isShareUseTemplate;
	}

	public TryUseData[] tryUseDataArray;

	public StageTryUseInfoRes()
	{
		List<TryUseData> list = new List<TryUseData>();
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("TryUse"))
		{
			TryUseData data = new TryUseData();
			data.uniqueId = int.Parse(columns[0]);
			data.charInfoId = int.Parse(columns[1]);
			data.level = int.Parse(columns[2]);
			data.isShareUseTemplate = columns[3] == "1";
			list.Add(data);
		}
		tryUseDataArray = list.ToArray();
	}
}
