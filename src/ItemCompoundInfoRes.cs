/*
 * Loads every row of the Compound table once, at construction, into compoundInfoArray, resolving
 * each row's material and result through the item, character and supporter tables passed in.
 * Lookups then search that array by material item id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The compound table (Resources/Tables/Compound.txt): "materialItemId result defaultReqCount
/// defaultQuality disabled", the result being item:ID, char:ID or supporter:ID.
/// </summary>
public class ItemCompoundInfoRes
{
	/// <summary>The material a compound needs to reach each quality.</summary>
	public static readonly int[] QUALITY_REQ_QTY = new int[] { 10, 20, 40, 80, 150 };

	public class CompoundInfo
	{
		public InvItemInfo reqItemInfo;
		public InvItemInfo itemInfo;
		public CharBaseInfo charBaseInfo;
		public int defaultReqCount;
		public int defaultQuality;
		public bool isDisabled;
	}

	public CompoundInfo[] compoundInfoArray;

	public ItemCompoundInfoRes(InvItemInfoRes itemInfoRes, CharInfoRes charInfoRes, SupporterInfoRes supporterInfoRes)
	{
		List<CompoundInfo> list = new List<CompoundInfo>();
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("Compound"))
		{
			CompoundInfo info = new CompoundInfo();
			info.reqItemInfo = itemInfoRes.getItemInfo(int.Parse(columns[0]));
			// Splits a result such as char:7 into its kind and its id.
			string[] result = columns[1].Split(':');
			int id = int.Parse(result[1]);
			if (result[0] == "item")
			{
				info.itemInfo = itemInfoRes.getItemInfo(id);
			}
			else if (result[0] == "char")
			{
				info.charBaseInfo = charInfoRes.getCharInfo(id);
			}
			else
			{
				// Any kind other than item or char is looked up as a supporter, and its entry
				// lands in charBaseInfo, the same field a char result uses.
				info.charBaseInfo = supporterInfoRes.getSupporterInfo(id);
			}
			info.defaultReqCount = int.Parse(columns[2]);
			info.defaultQuality = int.Parse(columns[3]);
			// Only the exact text "1" disables a row.
			info.isDisabled = columns[4] == "1";
			list.Add(info);
		}
		compoundInfoArray = list.ToArray();
	}

	public CompoundInfo getCompoundInfoFromItemInfoId(int materialItemId)
	{
		// Gives the first row for that material, or null when none matches.
		return Array.Find(compoundInfoArray, info => info.reqItemInfo.itemId == materialItemId);
	}
}
