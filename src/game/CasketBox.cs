/*
 * Controls one nitro box on a race course: only states 0 and 1 are drawn, and only state 1 moves.
 */
using System;
using kairo.unity.m3d4.util3d;
using main;

namespace game
{
	// レースコースに浮かぶニトロの箱: タップ(state 1)で上がって取った車のタンクを満たし、消える(state 2)
	public class CasketBox
	{
		public const int SEB = 77;
		public const int RISE_FRAMES = 20;

		public Vector3D pos_ = new Vector3D();
		public int position_;
		public int state_ = -1;
		public Human car_;
		public int frame_;
		float rise_;

		public float GetX()
		{
			return pos_.GetX();
		}

		public float GetY()
		{
			return pos_.GetY();
		}

		public float GetH()
		{
			return pos_.GetZ() + rise_;
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
		}

		public void Update()
		{
			frame_++;
			if (state_ != 1)
			{
				return;
			}
			// The box rises 4 units per frame. At frame 20 the linked car gains one tank, capped
			// at its maximum (200 + 90 of 270 gives 270), and state 2 hides the box.
			rise_ += 4f;
			if (frame_ < RISE_FRAMES)
			{
				return;
			}
			if (car_ != null && car_.car_ != null) {
				Car c = car_.car_;
				c.nitro_ = Math.Min(c.nitro_ + c.GetNitroTankCapacity(), c.GetNitroMax());
			}
			ChangeState(2);
		}

		public void Draw()
		{
			if (state_ != 0 && state_ != 1)
			{
				return;
			}
			// An idle box bobs by 1, switching every 8 frames.
			int bob = state_ == 0 ? frame_ / 8 % 2 : 0;
			AppData.GetInstance().InsertGameObject(0, 4, -1, (int)GetY() * 500 + 400, SEB, 0, (int)GetX(), (int)(GetY() - GetH()) - bob, 0, -1, -1, null);
		}
	}
}
