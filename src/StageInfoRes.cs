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
		foreach (string[] c in InfoRes<InvItemInfo>.readTable("Stage"))
		{
			StageInfo info = new StageInfo();
			info.stageId = int.Parse(c[0]);
			info.name = "stage" + c[0];
			info.stageNameId = info.stageId;
			info.chapterNameId = int.Parse(c[1]);
			info.hardMode = int.Parse(c[2]);
			info.reqStageId = int.Parse(c[3]);
			info.reqEnergy = int.Parse(c[4]);
			info.rewardCash = int.Parse(c[5]);
			info.replayRewardCash = int.Parse(c[6]);
			info.levelName = c[7];
			info.battleWaveName = c[8] == "-" ? null : c[8];
			info.mapTexture = new Texture2D(400, 240);
			info.mapTexture.name = "map" + info.stageId;
			info.winBossNameIds = c[9] == "-" ? new int[0] : Array.ConvertAll(c[9].Split(','), int.Parse);
			info.rewardRandomItems = c[10] == "-" ? new RewardItemRec[0] : Array.ConvertAll(c[10].Split(','), reward =>
			{
				string[] r = reward.Split(':');
				int id = int.Parse(r[1]);
				RewardItemRec rec = new RewardItemRec();
				rec.itemInfo = r[0] == "item" ? itemInfoRes.getItemInfo(id) : null;
				rec.charBaseInfo = r[0] == "char" ? (CharBaseInfo)charInfoRes.getCharInfo(id) : r[0] == "supporter" ? supporterInfoRes.getSupporterInfo(id) : null;
				rec.qtyMin = int.Parse(r[2]);
				rec.qtyMax = int.Parse(r[3]);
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
