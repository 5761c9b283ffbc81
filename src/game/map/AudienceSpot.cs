/*
 * Represents one standing place of an AudienceChip. It is given to the BSP structure as a point at
 * its screen position with hit radius 1, and it carries three pairs of wait counters plus a fuki
 * id with its frame count.
 */
using kfw.bsp;

namespace game.map
{
	/// <summary>A place where spectators stand: screen position, course position it watches (-1 none), waits per group.</summary>
	public class AudienceSpot : IBspObject
	{
		public AudienceChip chip_;
		public int x_, y_, h_;
		public int position_ = -1;
		public int attention_;
		public int[] succeedWait_ = new int[3];
		public int[] failedWait_ = new int[3];
		public int fukiId_ = -1;
		public int fukiFrame_;
		private BspKey bspKey_;

		public AudienceSpot(AudienceChip chip, int x, int y, int h)
		{
			chip_ = chip;
			x_ = x;
			y_ = y;
			h_ = h;
		}

		public int GetWait(int index)
		{
			// The wait of each group is the larger of its success and failure counters.
			return succeedWait_[index] > failedWait_[index] ? succeedWait_[index] : failedWait_[index];
		}

		public void SetFukidashi(int id)
		{
			fukiId_ = id;
			fukiFrame_ = 0;
		}

		public void SetBspKey(BspKey key)
		{
			bspKey_ = key;
		}

		public BspKey GetBspKey()
		{
			return bspKey_;
		}

		public float GetBoundingCircleX()
		{
			return x_;
		}

		public float GetBoundingCircleY()
		{
			return y_;
		}

		public float GetHitRadius()
		{
			return 1f;
		}
	}
}
