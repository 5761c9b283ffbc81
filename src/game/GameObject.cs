/*
 * A touchable object in the factory room whose kind is chosen by type_. Update either marks a
 * human object for removal (state_ 1) once its Human has left AppData.allHumans_, or advances
 * frame_ for the two-frame animations used by Render. Render queues non-human objects into
 * GameForm's draw list, with depth taken from Y. IsTouchEnable, GetTouchRect and Talk handle a
 * tap: they check the object, give its hit box, then push the matching SubForm through
 * FormManager.
 */
using System;
using data;
using main;
using form;

namespace game
{
	// 工場の部屋のタッチできる物: 机(0), ゴミ箱(4), 人(7, data=Human), 贈り物の輸送車(8),
	// レースの秒読みのレースガール(10)。state_ 1は削除予定
	public class GameObject
	{
		public const int TYPE_DESK = 0;
		public const int TYPE_GARBAGE = 4;
		public const int TYPE_HUMAN = 7;
		public const int TYPE_TRANSPORTER = 8;
		public const int TYPE_RQ = 10;

		public int type_;
		public DataPack data_;
		public int state_;
		public int X;
		public int Y;
		public int h_;
		public int seb_ = -1;
		public int frame_;
		public int option_;
		public object tag_;

		public GameObject()
		{
		}

		public GameObject(int type, DataPack data, int x, int y, int h, int seb, int frame, int option, object tag)
		{
			Init(type, data, x, y, h, seb, frame, option, tag);
		}

		public void Init(int type, DataPack data, int x, int y, int h, int seb, int frame, int option, object tag)
		{
			type_ = type;
			data_ = data;
			X = x;
			Y = y;
			h_ = h;
			seb_ = seb;
			frame_ = frame;
			option_ = option;
			tag_ = tag;
			state_ = 0;
		}

		/// <summary>
		/// Returns null when no DataPack is attached.
		/// </summary>
		Human GetHuman()
		{
			return data_ == null ? null : data_.Get<Human>();
		}

		public void Update()
		{
			// Human objects never advance frame_; they only check whether their Human still
			// exists.
			if (type_ == TYPE_HUMAN) {
				Human h = GetHuman();
				if (h == null || !AppData.GetInstance().allHumans_.Contains(h))
				{
					// Once state_ is nonzero, IsTouchEnable returns false and Render draws
					// nothing, so the object goes inert.
					state_ = 1;
				}
				return;
			}
			frame_++;
		}

		public bool IsTouchEnable()
		{
			if (state_ != 0)
			{
				return false;
			}
			// チンドン屋は一団でタップ(GameForm.CheckTouchChindon)、人はチームの者だけページがある
			if (type_ == TYPE_HUMAN)
			{
				return GetHuman() != null && GetHuman().type_ != Human.TYPE_CHINDON && GetHuman().GetCharacter() != null && GetHuman().GetCharacter().GetGroup() != -1;
			}
			return true;
		}

		// 部屋座標の{x, y, 幅, 高さ}
		public int[] GetTouchRect()
		{
			if (type_ == TYPE_HUMAN) {
				Human h = GetHuman();
				// 16 by 24 box above the human's feet, centred on x: a human at (100, 200) gives
				// {92, 176, 16, 24}.
				return new int[] { (int)h.x_ - 8, (int)h.y_ - 24, 16, 24 };
			}
			// 32 by 32 box whose bottom-centre is (X, Y): (50, 80) gives {34, 48, 32, 32}.
			return new int[] { X - 16, Y - 32, 32, 32 };
		}

		// 部屋の描画リストに入れる(人は自分で描く)
		public void Render(int[] frontClips)
		{
			GameForm gf = AppData.GetInstance().frmGame_;
			if (gf == null || state_ != 0)
			{
				return;
			}
			// Depth grows with Y, so an object lower in the room gets a larger depth; Y = 10 gives
			// 5250.
			int depth = Y * 500 + 250;
			switch (type_) {
			// A negative seb_ falls back to 26.
			case TYPE_DESK: gf.InsertGameObject(1, 5, 0, depth, seb_ < 0 ? 26 : seb_, 0, X, Y); break;
			// frame_ / 8 % 2 alternates 0 and 1 every 8 updates; the race-girl case below switches
			// every 10.
			case TYPE_GARBAGE: gf.InsertGameObject(1, 16, 0, depth, seb_, frame_ / 8 % 2, X, Y); break;
			case TYPE_TRANSPORTER: gf.InsertGameObject(1, 20, 0, depth, 92, frame_ / 8 % 2, X, Y); break;
			case TYPE_RQ: gf.InsertGameObject(1, 30, 0, depth, 29, frame_ / 10 % 2, X, Y); break;
			}
		}

		// タップ: 人の詳細, オーナーの机, ゴミ, 贈り物, エントリー
		public void Talk()
		{
			SubForm f = null;
			switch (type_) {
			case TYPE_HUMAN: {
				Character c = GetHuman() == null ? null : GetHuman().GetCharacter();
				// Humans without a character or outside every room open nothing.
				if (c == null || c.GetGroup() == -1)
				{
					return;
				}
				// 他の呼び出しと同じく部屋の人を並べ、触った人のページから
				Character[] members = AppData.GetInstance().groups_[c.GetGroup()].GetMembers();
				f = new SubForm(SubForm.TYPE_MEMBER);
				f.chara_ = c;
				f.list1_ = new int[members.Length];
				for (int i = 0; i < members.Length; i++) {
					f.list1_[i] = members[i].id_;
					if (members[i] == c)
					{
						f.page_ = i;
					}
				}
				break;
			}
			case TYPE_DESK: f = new SubForm(SubForm.TYPE_OWNER_INFO); break;
			case TYPE_GARBAGE: f = new SubForm(SubForm.TYPE_GARBAGE); break;
			case TYPE_TRANSPORTER: f = new SubForm(SubForm.TYPE_PRESENT); break;
			case TYPE_RQ: f = new SubForm(SubForm.TYPE_ENTRY_LIST); break;
			}
			// Types not listed in the switch leave f null and push nothing.
			if (f != null)
			{
				FormManager.GetInstance().Push(f);
			}
		}
	}
}
