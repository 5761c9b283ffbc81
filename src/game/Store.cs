/*
 * Keeps the player's stock as DataPacks. Items and parts share stock_: its first max_ entries
 * count as held and the rest as overflow. Car kits sit apart in kits_. Items appear as one pack
 * per unit, and Update keeps these packs matched to each item's own stock count, then starts and
 * runs the timer that throws the overflow away. Lookups and removals compare the wrapped object by
 * reference.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// 倉庫: アイテムとパーツはstock_、車キットはkits_。容量を超えた分はゴミで、回収時刻が過ぎたら捨てる
	public class Store
	{
		/// <summary>
		/// 24 hours in milliseconds: overflow is kept this long after the timer starts.
		/// </summary>
		public const long COLLECT_WAIT = 24L * 60 * 60 * 1000;

		static Store instance_;

		public List<DataPack> stock_ = new List<DataPack>();
		public List<DataPack> kits_ = new List<DataPack>();
		public int max_ = 50;
		public long collectTime_;

		public static Store GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new Store();
			}
			return instance_;
		}

		public void NewGame()
		{
			stock_.Clear();
			kits_.Clear();
			max_ = 50;
			collectTime_ = 0;
		}

		// アイテムは1個1枠(1パック)、個数はアイテム自身の在庫でもある
		public void Add(ItemData item, int num)
		{
			if (item == null || num <= 0 || item.id_ == Item.FACTORY_BASE)
			{
				return; // 敷地拡張は買ったときに使い切る
			}
			item.AddStock(num);
			if (item.id_ <= 5)
			{
				return; // 残高であって倉庫の物ではない
			}
			item.storeNew_ = true;
			// 1パック1個(num_ 1): 倉庫画面は行のパックを先頭から数える
			for (int i = 0; i < num; i++)
			{
				stock_.Add(new DataPack(item).SetNum(1));
			}
		}

		public void Add(Parts parts, bool isNew = true)
		{
			// A part already present by reference is not added again, and its new flag is then
			// left unchanged.
			if (parts == null || Search(parts) != -1)
			{
				return;
			}
			parts.new_ = isNew;
			stock_.Add(new DataPack(parts));
		}

		public void Add(CarKit kit)
		{
			if (kit == null || Search(kit) != -1)
			{
				return;
			}
			kits_.Add(new DataPack(kit));
		}

		public void Sub(ItemData item, int num)
		{
			if (item == null)
			{
				return;
			}
			item.SubStock(num);
			// One pack is removed per unit; when fewer packs exist, the extra passes find nothing.
			for (int i = 0; i < num; i++)
			{
				Remove(stock_, item);
			}
		}

		public void Sub(Parts parts)
		{
			Remove(stock_, parts);
		}

		public void Sub(CarKit kit)
		{
			Remove(kits_, kit);
		}

		static void Remove(List<DataPack> list, object o)
		{
			for (int i = 0; i < list.Count; i++) {
				if (list[i].data_ == o) {
					list.RemoveAt(i);
					return;
				}
			}
		}

		public int Search(CarKit kit)
		{
			for (int i = 0; i < kits_.Count; i++) {
				if (kits_[i].data_ == kit)
				{
					return i;
				}
			}
			return -1;
		}

		public int Search(object o)
		{
			if (o is CarKit)
			{
				return Search((CarKit)o);
			}
			for (int i = 0; i < stock_.Count; i++) {
				if (stock_[i].data_ == o)
				{
					return i;
				}
			}
			return -1;
		}

		public int GetTotal()
		{
			return stock_.Count;
		}

		public int GetMax()
		{
			return max_;
		}

		// 容量内の在庫、次にあふれた分
		public List<DataPack> GetStocks()
		{
			// Overflow packs past max_ are left out here, while kits are always appended whatever
			// the capacity.
			List<DataPack> r = stock_.GetRange(0, Math.Min(stock_.Count, GetMax()));
			r.AddRange(kits_);
			return r;
		}

		public List<DataPack> GetGarbageStocks()
		{
			int max = GetMax();
			return stock_.Count <= max ? new List<DataPack>() : stock_.GetRange(max, stock_.Count - max);
		}

		public long GetCollectTime()
		{
			if (collectTime_ <= 0)
			{
				return COLLECT_WAIT;
			}
			// With no timer running this reports the full wait; a timer started 20 hours ago
			// leaves 4 hours, never less than 0.
			return Math.Max(0L, collectTime_ + COLLECT_WAIT - AppData.GetTimeMillis());
		}

		public void Update()
		{
			// 他で使い切ったアイテムは倉庫からも消す
			Dictionary<ItemData, int> have = new Dictionary<ItemData, int>();
			// Walking from the end keeps RemoveAt from shifting unvisited entries. Because
			// counting also starts at the back, the earliest packs are the ones dropped: stock 2
			// with packs at 0, 1 and 2 removes index 0.
			for (int i = stock_.Count - 1; i >= 0; i--) {
				ItemData item = stock_[i].Get<ItemData>();
				if (item == null)
				{
					continue;
				}
				int n;
				have.TryGetValue(item, out n);
				have[item] = ++n;
				if (n > item.GetStock())
				{
					stock_.RemoveAt(i);
				}
			}
			// 他で得たアイテム(贈り物, AddStock)は倉庫にも入れる
			foreach (ItemData item in AppData.GetInstance().itemData_ ?? new ItemData[0]) {
				if (item == null)
				{
					continue;
				}
				int n;
				have.TryGetValue(item, out n);
				// n continues from the packs counted above, so only the shortfall is added, at the
				// end of the list.
				for (; n < item.GetStock(); n++)
				{
					stock_.Add(new DataPack(item).SetNum(1));
				}
			}
			// Within capacity the timer is cleared. Otherwise the first overflowing Update starts
			// it, and one after COLLECT_WAIT discards every pack past max_, lowering an item's
			// stock by one for each item pack discarded.
			if (GetTotal() <= GetMax()) {
				collectTime_ = 0;
				return;
			}
			if (collectTime_ <= 0) {
				collectTime_ = AppData.GetTimeMillis();
			} else if (GetCollectTime() <= 0) {
				// GetGarbageStocks returns a new list from GetRange, so removing from stock_
				// inside this loop does not disturb it.
				foreach (DataPack d in GetGarbageStocks()) {
					if (d.type_ == DataPack.TYPE_ITEM)
					{
						d.Get<ItemData>().SubStock(1);
					}
					stock_.Remove(d);
				}
				collectTime_ = 0;
			}
		}

		// アイテムはid順、次にパーツを種別・id・グレード・レベル順(高い方が先)
		static int SortKey(DataPack d, int k)
		{
			// Key 0 puts items first, then parts, then kits, then anything else; keys 2 and 3 are
			// negated so higher grade and level come first.
			if (d.type_ == DataPack.TYPE_ITEM) {
				return k == 0 ? 0 : k == 1 ? d.Get<ItemData>().id_ : 0;
			}
			if (d.type_ == DataPack.TYPE_PARTS) {
				Parts p = d.Get<Parts>();
				// Type 3, id 12 gives 30012, so type outranks id as long as ids stay below 10000.
				return k == 0 ? 1 : k == 1 ? p.GetData().type_ * 10000 + p.GetData().id_ : k == 2 ? -p.grade_ : -p.level_;
			}
			if (d.type_ == DataPack.TYPE_CARKIT) {
				CarKit c = d.Get<CarKit>();
				return k == 0 ? 2 : k == 1 ? c.GetData().id_ : k == 2 ? -c.grade_ : -c.level_;
			}
			return k == 0 ? 3 : 0;
		}

		static int Compare(DataPack a, DataPack b)
		{
			for (int k = 0; k < 4; k++) {
				int c = SortKey(a, k).CompareTo(SortKey(b, k));
				if (c != 0)
				{
					return c;
				}
			}
			return 0;
		}

		public void Sort(List<DataPack> list = null)
		{
			if (list == null) {
				Sort(stock_);
				Sort(kits_);
				return;
			}
			// 安定な挿入ソート
			for (int i = 1; i < list.Count; i++) {
				DataPack d = list[i];
				int j = i - 1;
				// The strict comparison keeps equal packs in their existing order.
				while (j >= 0 && Compare(list[j], d) > 0) {
					list[j + 1] = list[j];
					j--;
				}
				list[j + 1] = d;
			}
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, max_);
			StreamUtil.WriteLong(os, collectTime_);
			StreamUtil.WriteInt(os, stock_.Count);
			foreach (DataPack d in stock_)
			{
				d.Serialize(os, true);
			}
			StreamUtil.WriteInt(os, kits_.Count);
			foreach (DataPack d in kits_)
			{
				d.Serialize(os, true);
			}
		}

		public void Deserialize(InputStream stream)
		{
			// NewGame empties both lists first, so loading never appends to the current stock.
			NewGame();
			max_ = StreamUtil.ReadInt(stream);
			collectTime_ = StreamUtil.ReadLong(stream);
			int n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				DataPack d = new DataPack();
				d.Deserialize(stream);
				// Packs whose content could not be restored are dropped.
				if (d.data_ != null)
				{
					stock_.Add(d);
				}
			}
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				DataPack d = new DataPack();
				d.Deserialize(stream);
				if (d.data_ != null)
				{
					kits_.Add(d);
				}
			}
			// 倉庫は部屋とガレージの後に読むので、ここで部屋が車を見つけられる
			Group.RelinkAll();
		}
	}
}
