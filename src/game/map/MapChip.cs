/*
 * Holds one chip of a map cell's stack, with its model looked up by id in the shared chip model
 * table, and answers flag, position, layer and drawing queries. Flag tests merge the chip's own
 * flag_ with its model's flags. Most model-based values fall back to 0 or null when no model is
 * loaded. Screen position, depth and bounding circle all come from the cell indices through one
 * isometric mapping.
 */
using data;
using kairo.unity.graphics;
using kairo.unity.ui;
using kfw.bsp;
using main;

namespace game.map
{
	/// <summary>One chip of a map cell's stack (index 0 is the top of the stack).</summary>
	public class MapChip : IBspObject
	{
		public const long CONSTRUCTED = 1L << 40;
		public const long AUTO_BUILDING = 1L << 41;

		protected Map map_;
		protected ChipModel model_;
		protected int modelId_;
		protected int xi_, yi_;
		protected int frame_;
		public long flag_;
		public MeshRecord mesh_;
		private BspKey bspKey_;

		public MapChip(Map map, int modelId, int xi, int yi, int frame)
		{
			map_ = map;
			modelId_ = modelId;
			// A negative model id leaves model_ null, which IsEmptyChip and CheckSpace treat as
			// empty.
			model_ = modelId >= 0 ? AppData.GetInstance().chipModels_[modelId] : null;
			xi_ = xi;
			yi_ = yi;
			frame_ = frame < 0 ? 0 : frame;
		}

		public bool Check(long bit)
		{
			long f = flag_;
			if (model_ != null)
			{
				f |= model_.flag_;
			}
			return (f & bit) != 0;
		}

		public int GetXi()
		{
			return xi_;
		}

		public int GetYi()
		{
			return yi_;
		}

		public void SetPosition(int xi, int yi)
		{
			xi_ = xi;
			yi_ = yi;
		}

		public int GetLayer()
		{
			// Finds this chip in its cell's stack by reference and returns 0 if it is absent.
			MapChip[] stack = map_.mapchips_[yi_][xi_];
			for (int i = 0; i < stack.Length; i++)
			{
				if (stack[i] == this)
				{
					return i;
				}
			}
			return 0;
		}

		public ChipModel GetModel()
		{
			return model_;
		}

		public int GetModelId()
		{
			return modelId_;
		}

		public int GetFrame()
		{
			return frame_;
		}

		public void SetFrame(int frame)
		{
			frame_ = frame;
		}

		public bool IsEmptyChip()
		{
			return model_ == null || modelId_ == 0;
		}

		/// <summary>True when the chip leaves room around it, so what lies below it still shows.</summary>
		public bool CheckSpace()
		{
			return model_ == null || !model_.Check(ChipModel.FLAG_FLOOR);
		}

		public virtual bool IsConstructing()
		{
			return false;
		}

		public int GetDrawX()
		{
			// Example: cell (3,1) gives draw x (3-1)*30 = 60 and draw y (3+1)*15 = 60.
			return (xi_ - yi_) * 30;
		}

		public int GetDrawY()
		{
			return (xi_ + yi_) * 15;
		}

		public int GetHeight()
		{
			return model_ == null ? 0 : model_.height_;
		}

		public int[] GetCenter()
		{
			return new int[] { GetDrawX() + 30, GetDrawY() + 15 };
		}

		public int GetDepth(int offsetY)
		{
			// Example: draw y 60, offset 0 and layer 2 give (60+30)*500 - 20 = 44980.
			return (GetDrawY() + 30 + offsetY) * 500 - GetLayer() * 10;
		}

		public Seb GetSeb()
		{
			return model_ == null ? null : model_.GetSeb();
		}

		public int GetSebId()
		{
			return model_ == null ? 0 : model_.GetSebId(1);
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
			return GetDrawX() + 30;
		}

		public float GetBoundingCircleY()
		{
			return GetDrawY() + 15 - GetHeight() / 2;
		}

		public float GetHitRadius()
		{
			// Example: a 2 by 1 model of height 20 gives 30 + 3*15 + 10 = 85.
			return 30 + (model_ == null ? 0 : (model_.sizeWidth_ + model_.sizeHeight_) * 15 + model_.height_ / 2);
		}

		public ResourceManager GetResource()
		{
			return model_ == null ? null : model_.GetResource();
		}
	}
}
