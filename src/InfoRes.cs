/*
 * Every row is parsed by the given function and kept in rows, and then placed in a flat array
 * indexed by InfoId minus the smallest id, so getInfo needs no search. Ids need not be contiguous:
 * ids 5 and 7 give FirstInfoId 5, an array of three, and a null for id 6.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A game table read from Resources/Tables: one row a line, columns split by blanks, '#' starts a
/// comment. Rows are kept by their InfoId.
/// </summary>
public class InfoRes<T> : IIndexedInfoRes where T : class, IIndexedInfo
{
	public int FirstInfoId { get; set; }
	public IIndexedInfo[] InfoArray { get; set; }
	public List<T> rows = new List<T>();

	public InfoRes(string tableName, Func<string[], T> parse)
	{
		foreach (string[] columns in readTable(tableName))
		{
			rows.Add(parse(columns));
		}
		FirstInfoId = int.MaxValue;
		int last = 0;
		foreach (T row in rows)
		{
			FirstInfoId = Math.Min(FirstInfoId, row.InfoId);
			last = Math.Max(last, row.InfoId);
		}
		// An empty table gives a zero-length array, so getInfo then always returns null.
		InfoArray = new IIndexedInfo[rows.Count == 0 ? 0 : last - FirstInfoId + 1];
		foreach (T row in rows)
		{
			// With a repeated id the later row takes the slot, while both stay in rows.
			InfoArray[row.InfoId - FirstInfoId] = row;
		}
	}

	public IIndexedInfo getInfo(int infoId)
	{
		int index = infoId - FirstInfoId;
		// Ids below the first or past the last return null rather than throwing.
		return index >= 0 && index < InfoArray.Length ? InfoArray[index] : null;
	}

	public static IEnumerable<string[]> readTable(string tableName)
	{
		TextAsset asset = Resources.Load<TextAsset>("Tables/" + tableName);
		foreach (string line in asset.text.Split('\n'))
		{
			// Columns are split on spaces and tabs; a line whose first column starts with '#' is
			// skipped whole.
			string[] columns = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (columns.Length > 0 && !columns[0].StartsWith("#"))
			{
				yield return columns;
			}
		}
	}
}
