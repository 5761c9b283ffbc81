/*
 * Keeps a flat list of MyObject entries that callers add, look up by type and id, sort and prune.
 * Add with coordinates derives each object's depth from its layer and y. ZSort orders the list by
 * that depth, and CheckAndKill drops objects whose kill flag is set.
 */
using System.Collections.Generic;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using game.ui;
using game.map;


namespace game
{
	public class MyObjectManager
	{
		public List<MyObject> list_ = new List<MyObject>();
		
		
		/// <summary>
		/// Bubble sort, ascending by depth. It swaps only on strictly greater depth, so objects
		/// with equal depth keep their relative order.
		/// </summary>
		public void ZSort()
		{
			for (int i = 0; i < list_.Count - 1; i++)
			{
				for (int j = list_.Count - 1; j > i; j--)
				{
					if (list_[j - 1].depth > list_[j].depth)
					{
						MyObject temp = list_[j];
						list_[j] = list_[j - 1];
						list_[j - 1] = temp;
					}
				}
			}
		}
		
		
		public void CheckAndKill()
		{
			// Walks backwards so that RemoveAt never shifts an unvisited element into a slot that
			// was already checked.
			for (int i = list_.Count - 1; i >= 0; i--)
			{
				if (list_[i].kill)
				{
					list_.RemoveAt(i);			
				}
			}
		}
		
		
		public MyObject Search(int type)
		{
			for (int i = 0; i < list_.Count; i++)
			{
				if (list_[i].type == type)
				{
					return list_[i];
				}
			}
			return null;
		}
		
		
		public MyObject Search(int type, int id)
		{
			for (int i = 0; i < list_.Count; i++)
			{
				if ((list_[i].type == type) && (list_[i].id == id))
				{
					return list_[i];
				}
			}
			return null;
		}
		
		
		public MyObject[] SearchAll(int type)
		{
			List<MyObject> list = new List<MyObject>();

			for (int i = 0; i < list_.Count; i++)
			{
				if (list_[i].type == type)
				{
					list.Add(list_[i]);
				}
			}
			
			return list.ToArray();
		}
		
		
		public MyObject[] SearchAll(int type, int id)
		{
			List<MyObject> list = new List<MyObject>();

			for (int i = 0; i < list_.Count; i++)
			{
				if ((list_[i].type == type) && (list_[i].id == id))
				{
					list.Add(list_[i]);
				}	
			}
			
			return list.ToArray();
		}
		
		
		public MyObject Add(MyObject obj)
		{
			list_.Add(obj);
			return obj;
		}
		
		
		public MyObject Add(int type, int id, float x, float y, float h = 0, int layer = 0, int depthOffset = 0, Seb seb = null, int frame = 0, int wait = -1)
		{
			MyObject obj = new MyObject();
			obj.type = type;
			obj.id = id;
			obj.x = x;
			obj.y = y;
			obj.h = h;
			obj.layer = layer;
			obj.depthOffset = depthOffset;
			// Layer dominates: layer 1, y 2.5 and depthOffset 10 give 1*500000 + (int)(1250 + 10)
			// = 501260. ZSort therefore places it after every layer-0 object while
			// y*500+depthOffset stays below 500000.
			obj.depth = layer * 1000L * 500L + (int)(y * 500 + depthOffset);
			obj.seb = seb;
			obj.frame = frame;
			obj.wait = wait;
			return Add(obj);
		}
		
		
		public void Remove(MyObject obj)
		{
			list_.Remove(obj);
		}


		public void Clear()
		{
			list_.Clear();
		}
	}
}
