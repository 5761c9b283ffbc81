/*
 * Holds an id and a list of DataPack entries, and Merge recounts those entries against another
 * table.
 */
using System.Collections.Generic;
using game;
using game.map;
using game.ui;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using system;


namespace game.map
{
	public class DataTable
	{
		public int Id;
		public List<DataPack> List;
		
		
		public DataTable(int id = 0, DataPack[] list = null)
		{
			this.Id = id;
			this.List = new List<DataPack>();
			
			if (list != null)
			{
				foreach (DataPack r in list)
				{
					this.List.Add(r);
				}
			}
		}
		
		
		/// <summary>
		/// All existing counts are zeroed first, even for a null table. Each incoming entry then
		/// adds 1 to every entry with equal data_, or is appended as a copy with count 1. Entries
		/// missing from the incoming table stay at 0, and two equal incoming entries that are new
		/// end at count 2.
		/// </summary>
		public void Merge(DataTable table)
		{
			for (int i = 0; i < List.Count; i++)
			{
				List[i].num_ = 0;
			}
			
			if (table == null)
			{
				return;
			}

			foreach(DataPack data in table.List)
			{
				bool flag = true;
				
				for (int k = 0; k < List.Count; k++)
				{
					if (List[k].data_ == data.data_)
					{
						List[k].num_++;
						flag = false;
					}
				}
				
				if (flag)
				{
					this.List.Add(new DataPack(data).SetNum(1));
				}
			}
		}
	}
}
