/*
 * Holds one screen-effect animation's state; only Update changes it, counting calls and setting
 * kill once the sprite passes its last frame.
 */
using kairo.unity.ui;

namespace game
{
	// 画面エフェクトの小さなアニメ物(MyObjectManagerが持つ): 位置, 高さ, 絵とコマ, カウンタ, 状態
	// アニメするもの(wait >= 0)は更新wait+1回ごとに1コマ進み、最後のコマで消える
	public class MyObject
	{
		public int type;
		public int id;
		public float x;
		public float y;
		public float h;
		public int layer;
		public int depthOffset;
		public long depth;
		public Seb seb;
		public int frame;
		public int wait = -1;
		public int count;
		public int state;
		public float angle;
		public bool kill;
		public DataPack data;

		public void Update()
		{
			count++;
			// With wait 2 the frame advances on counts 3, 6, 9; a negative wait or no sprite never
			// advances.
			if (seb == null || wait < 0 || count <= 0 || count % (wait + 1) != 0)
			{
				return;
			}
			if (++frame >= seb.GetMaxFrame())
			{
				kill = true;
			}
		}
	}
}
