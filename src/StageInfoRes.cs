using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage table (Resources/Tables/Stage.txt): "stageId chapter hardMode reqStageId reqEnergy
/// rewardCash replayRewardCash levelName waveName bossIds rewards", '-' for none; bosses are Char text
/// ids split by commas, rewards item:ID:min:max (or char:, supporter:) split by commas. A stage's
/// name is Stage text stageId, its map the texture "map" + stageId.
/// </summary>
public class StageInfoRes
{
	public StageInfo[] stageInfoArray;
	public StageTryUseInfoRes stageTryUseInfoRes = new StageTryUseInfoRes();

	public StageInfoRes(InvItemInfoRes itemInfoRes, CharInfoRes charInfoRes, SupporterInfoRes supporterInfoRes)
	{
		List<StageInfo> list = new List<StageInfo>();
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("Stage"))
		{
			StageInfo info = new StageInfo();
			info.stageId = int.Parse(columns[0]);
			info.name = "stage" + columns[0];
			info.stageNameId = info.stageId;
			info.chapterNameId = int.Parse(columns[1]);
			info.hardMode = int.Parse(columns[2]);
			info.reqStageId = int.Parse(columns[3]);
			info.reqEnergy = int.Parse(columns[4]);
			info.rewardCash = int.Parse(columns[5]);
			info.replayRewardCash = int.Parse(columns[6]);
			info.levelName = columns[7];
			info.battleWaveName = columns[8] == "-" ? null : columns[8];
			info.mapTexture = new Texture2D(400, 240);
			info.mapTexture.name = "map" + info.stageId;
			info.winBossNameIds = columns[9] == "-" ? new int[0] : Array.ConvertAll(columns[9].Split(','), int.Parse);
			info.rewardRandomItems = columns[10] == "-" ? new RewardItemRec[0] : Array.ConvertAll(columns[10].Split(','), reward =>
			{
				string[] parts = reward.Split(':');
				int id = int.Parse(parts[1]);
				RewardItemRec rec = new RewardItemRec();
				rec.itemInfo = parts[0] == "item" ? itemInfoRes.getItemInfo(id) : null;
				rec.charBaseInfo = parts[0] == "char" ? (CharBaseInfo)charInfoRes.getCharInfo(id) : parts[0] == "supporter" ? supporterInfoRes.getSupporterInfo(id) : null;
				rec.qtyMin = int.Parse(parts[2]);
				rec.qtyMax = int.Parse(parts[3]);
				return rec;
			});
			list.Add(info);
		}
		stageInfoArray = list.ToArray();
	}

	public StageInfo getStage(int stageId)
	{
		return Array.Find(stageInfoArray, info => info.stageId == stageId);
	}
}
