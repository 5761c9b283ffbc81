/*
 * The title. The terms (KIYAKU) come first until they are accepted; then "continue" loads the save and
 * "new game" makes a team, asking first through the save menu when a save exists (continue, overwrite, erase).
 * A loaded or a new team goes on to the factory.
 */
using kairo.unity.ui;
using main;

namespace form
{
	public class TitleForm : MyFormBase
	{
		private const int ID_COMMAND = 2;
		private int select_;
		private SubForm sub_;

		public override bool Init()
		{
			select_ = 0;
			sub_ = null;
			SetSoftLabel(null, null);
			if (apdat_.sysSave_.ints[23] != 1)
			{
				return Push(new SubForm(SubForm.TYPE_KIYAKU));
			}
			return true;
		}

		public override bool Update()
		{
			if (!Active())
			{
				return true;
			}
			if (sub_ != null)
			{
				SubForm sub = sub_;
				sub_ = null;
				if (sub.type_ == SubForm.TYPE_SAVE_MENU)
				{
					// 続きから: the game loaded for the menu goes on (BACK leaves result -1 and stays here)
					if (sub.result_ == 0)
					{
						return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
					if (sub.result_ == 1)
					{
						return PushSub(SubForm.TYPE_MAKE_TEAM);
					}
					if (sub.result_ == 2)
					{
						apdat_.EraseGame();
						select_ = 0;
					}
				}
				else if (sub.type_ == SubForm.TYPE_MAKE_TEAM && sub.result_ == 0)
				{
					return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				return true;
			}
			string[] commands = Commands();
			if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP))
			{
				select_ = (select_ + commands.Length - 1) % commands.Length;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN))
			{
				select_ = (select_ + 1) % commands.Length;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				if (commands.Length == 2 && select_ == 0)
				{
					if (!apdat_.ContinueGame())
					{
						return Push(LT("セーブデータを読み込めませんでした"));
					}
					return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				// セーブメニューは保存済みのゲームの上に出す(メニューが工場のバーを描く)
				if (apdat_.ExistGame() && apdat_.ContinueGame())
				{
					return PushSub(SubForm.TYPE_SAVE_MENU);
				}
				return PushSub(SubForm.TYPE_MAKE_TEAM);
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			int w = cfg.MyConfig.SCREEN_WIDTH;
			int h = cfg.MyConfig.SCREEN_HEIGHT;
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0, 0, w, h);
			string[] commands = Commands();
			for (int i = 0; i < commands.Length; i++)
			{
				int[] r = DrawCommand(g, commands[i], w / 2, h / 2 + i * (COMMAND_H + 8), 120, 2, true, select_ == i);
				surface.GameView.AddTouch(g, ID_COMMAND, r[0], r[1], r[2], r[3], (ID_COMMAND << 16) | i);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			// ビューは領域の値の上位16ビットを種別として渡す
			if (type == ID_COMMAND << 16)
			{
				select_ = value;
			}
		}

		private string[] Commands()
		{
			if (apdat_.ExistGame())
			{
				return new string[] { LT("つづきから"), LT("はじめから") };
			}
			return new string[] { LT("はじめから") };
		}

		private bool PushSub(int type)
		{
			sub_ = new SubForm(type);
			return Push(sub_);
		}
	}
}
