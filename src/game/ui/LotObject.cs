/*
 * Holds the position, velocity and display state of one lot object, either rope or gift, and Open
 * switches its mode.
 */
using kairo.unity.ui;
using kairo;
using game.map;
using game.ui;
using kairo.unity;
using system;

namespace game.ui
{
	public class LotObject
	{
		public const int TYPE_ROPE = 0;
		public const int TYPE_GIFT = 1;
		
		public int type_;
		public int mode_;
		public float x_;
		public float y_;
		public float h_;
		public float vx_;
		public float vy_;
		public float vh_;
		public int frame_;
		public int seb_;
		public bool shine_;
		public bool acquire_;
		public bool droped_;
		public int premium_;
		public DataPack data_;
		
		
		public LotObject(int type, int mode = 0, int x = 0, int y = 0, int h = 0)
		{
			this.type_ = type;
			this.mode_ = mode;
			this.x_ = x;
			this.y_ = y;
			this.h_ = h;
		}


		public void Open()
		{
			// Mode 5 is chosen only when acquire_ is set and data_.type_ is 9, and data_ is read
			// only when acquire_ is true. Both paths restart frame_ at 0.
			if (!acquire_ || data_.type_ != 9)
			{
				mode_ = 2;
				frame_ = 0;
			}
			else
			{
				mode_ = 5;
				frame_ = 0;
			}
		}
	}
}
