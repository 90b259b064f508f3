using System.Collections.Generic;

/// <summary>
/// The item mall: what can be bought for money, from Resources/Tables/Itemmall.txt.
/// </summary>
public class GameItemmallData
{
	public class Data
	{
		public int _id;
		public string _productIdentifier;
		public string _paycode;
		public float _payRMB;
		public int _addGoldcoin;
		public int _enableDoubleGain;
		public int _giveQty3;

		/// <summary>The gold coins a purchase gives: doubled while double gain is on, plus the bonus.</summary>
		public int getGoldcoinGain()
		{
			return _addGoldcoin * (_enableDoubleGain > 0 ? 2 : 1) + _giveQty3;
		}
	}

	public List<Data> _dataList = new List<Data>();
}
