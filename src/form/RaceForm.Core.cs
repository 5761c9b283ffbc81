using System;
using System.Collections.Generic;
using game;
using game.map;
using java.lang;
using java.util;
using kairo.unity.graphics;
using kairo.unity.util;
using main;
using data;

namespace form
{
	/// <summary>The race screen: construction, Init (runs init()), the race camera and the form's own state.</summary>
	public partial class RaceForm : MyFormBase
	{
		// レースのモードと初期化の進み(initErrは1, 9, 10, 11, 12, 13 ... 18と進む)
		public const int MODE_RESULT_SPONSOR = 10;
		public const int MODE_RESULT_EXP = 11;
		public const int MODE_GRID_READY = 12;
		public const int MODE_FIN = 16;
		public const int MODE_RETRY = 19;
		public const int MODE_RESULT_MATCH = 21;

		public static readonly int[] CTRLPANEL_BTN_POS = { 120, 150, 180, 210 };

		public data.GamePad pad_ = data.GamePad.GetInstance();
		public bool error_;
		public bool debugProStop_;
		public int initErr;
		public bool isRetry_;
		/// <summary>A safety race halves the damage the cars take (Human.Damage); no race sets it.</summary>
		public bool safetyRace_;
		public long proTime_;
		public long drawTime_;
		public long lastUpdateTime_;
		public int frameSkips_;
		public long randomSeed_;
		public int bgm_;
		public SubForm menu_;
		public int selMenu_;
		public Vector modeStack_ = new Vector();
		public Vector script_ = new Vector();
		public Vector controlTower_ = new Vector();

		// 出走者
		public List<Group> playerGroups_ = new List<Group>();
		public List<Car> playerCars_ = new List<Car>();
		public CarData[] defaultCars_;
		public int[][] racerInfo_;
		public Human[] rankCars_;
		public long[][] calcRankBuf_;
		public int[][] winners_;
		public int[] winnersFrame_;
		public int bestPlayer_ = -1;
		public int fanPoints_;
		public int dforceEvent_;
		public int levelupWait_;
		public int showAllRankWait_;
		public int rapFrame_;
		public bool gpResultComment_;
		public ArrayUtil.CompareMethod<int[]> carScoreComparer_;
		public ArrayUtil.CompareMethod<int> sj;

		// カメラ
		public int[][] camParam_ = new int[3][];
		public int camVX_;
		public int camVY_;
		public int catchStartX_;
		public int catchStartY_;
		public bool focusGoal_;
		public int focusGoalWait_;
		public int[] getCameraPos_tmp = new int[2];
		public int[] getScaleRange_tmp = new int[2];
		public float[] GetScreenLocation_Result = new float[2];
		public int offScreenWidth_;
		public int offScreenHeight_;
		private int followWait_;

		// 情報バーと操作パネル
		public int barMaxWidth;
		public int barState_;
		public int barMoveDir_;
		public int barMoveFrame_;
		public int barMovePos_;
		public int barStartPos_;
		public int speedMeter_;
		public int speedMeterPlayer_ = -1;

		// エフェクト、サウンド、早送り
		public List<Bullet> bulltes_ = new List<Bullet>();
		public List<CasketBox> caskets_ = new List<CasketBox>();
		public List<Cow> cows_ = new List<Cow>();
		public int[] electricBuillboard_;
		public bool useJet_;
		public bool useJet2_;
		public int zawamekiFrame_;
		public int zawamekiInside_;
		public bool skipMode_;
		public int[][] skipModeInfo_;
		public List<int[]>[] skipSmokes_;

		// 表彰式
		public int celemonyMode_;
		public int celemonyFrame_;
		public int celemonyMsgFrame_;
		public int celemonyProcess_;
		public bool celemonyEnd_;
		public int celemonyCamX_;
		public int celemonyCamY_;
		public List<int[]> celemonyAudience_ = new List<int[]>();
		public Car[] championCars_;
		public int[][] championCharas_;
		public Vector confettis_;
		public int fadeFrame_;
		public int fadeType_;

		// リトライ用の控え
		public Queue<object>[] backups_;
		public int[] backupEventNum_;

		public RaceForm()
		{
		}

		public override int GetId()
		{
			return 2;
		}

		public override bool Init()
		{
			base.Init();
			error_ = false;
			lastUpdateTime_ = 0;
			frameSkips_ = 0;
			followWait_ = 0;
			try
			{
				init();
			}
			catch (System.Exception e)
			{
				error_ = true;
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info("RaceForm.init " + initErr + ": " + e);
				}
			}
			isRetry_ = false;
			return true;
		}

		/// <summary>Sizes the off-screen race image to the current view.</summary>
		public void InitOffscreen()
		{
			offScreenWidth_ = view_.GetGameWidth();
			offScreenHeight_ = view_.GetGameHeight();
			ResetOffscreen();
		}

		/// <summary>
		/// One step of the race, then the race camera. Every car drives (Control), is kept off the
		/// walls and the other cars, moves and updates; the places follow the distance run, with the
		/// finished cars first in the order they finished. When every car of the team has finished
		/// or is out, the race ends (Goal). The camera: the arrow keys (or a drag) move it freely
		/// for a while; otherwise it follows the focused racer, easing a quarter of the way each step.
		/// </summary>
		public void RaceUpdate()
		{
			if (state_ == 2 || state_ == 3)
			{
				StepRacers();
			}
			if (MoveCursor() || touchDragCamera_ && view_.IsTouch())
			{
				cursorHideWait_ = 40;
				followWait_ = 60;
				return;
			}
			if (followWait_ > 0)
			{
				followWait_--;
				return;
			}
			if (players_ == null || players_.Length == 0)
			{
				return;
			}
			focusIndex_ = AppData.Clamp(focusIndex_, 0, players_.Length - 1);
			int[] pos = GetCameraPos();
			int cx = apdat_.save_.ints[4];
			int cy = apdat_.save_.ints[5];
			int dx = pos[0] - cx;
			int dy = pos[1] - cy;
			if (focusGoal_ && focusGoalWait_ > 0)
			{
				focusGoalWait_--;
				return;
			}
			SetCursor(cx + (System.Math.Abs(dx) < 4 ? dx : dx / 4), cy + (System.Math.Abs(dy) < 4 ? dy : dy / 4));
		}

		private void StepRacers()
		{
			Vector cars = apdat_.humans_[1];
			int n = cars.Size();
			for (int i = 0; i < n; i++)
			{
				((Human)cars.ElementAt(i)).Control(i, 1f);
			}
			for (int i = 0; i < n; i++)
			{
				Human h = (Human)cars.ElementAt(i);
				if (h.destroy_)
				{
					continue;
				}
				h.CollisionWall(1f);
				h.CollisionCar(1f);
			}
			for (int i = 0; i < n; i++)
			{
				Human h = (Human)cars.ElementAt(i);
				if (!h.destroy_)
				{
					h.Move(1f);
				}
			}
			for (int i = 0; i < n; i++)
			{
				((Human)cars.ElementAt(i)).Update(i);
			}
			for (int i = 0; i < n; i++)
			{
				((Human)cars.ElementAt(i)).UpdateAcquireExp();
			}
			for (int i = 0; i < n; i++)
			{
				((Human)cars.ElementAt(i)).RecordPosition();
			}
			if (calcRankBuf_ == null || calcRankBuf_.Length != n)
			{
				calcRankBuf_ = new long[n][];
			}
			for (int i = 0; i < n; i++)
			{
				Human h = (Human)cars.ElementAt(i);
				// { 組(ゴール済み, ゴール中, 走行中, 脱落), 組内の順, 添字 }
				long key = h.goal_ ? h.rank_ : h.goalReserve_ ? n + h.goalTime_ : h.destroy_ ? long.MaxValue / 2 : 1000000000L - (long)h.movingTotalPosition_;
				calcRankBuf_[i] = new long[] { h.goal_ ? 0 : h.goalReserve_ ? 1 : h.destroy_ ? 3 : 2, key, i };
			}
			System.Array.Sort(calcRankBuf_, (a, b) => a[0] != b[0] ? a[0].CompareTo(b[0]) : a[1] != b[1] ? a[1].CompareTo(b[1]) : a[2].CompareTo(b[2]));
			for (int r = 0; r < n; r++)
			{
				Human h = (Human)cars.ElementAt((int)calcRankBuf_[r][2]);
				h.rank_ = r;
				if (h.goalReserve_ && !h.goal_)
				{
					h.goal_ = true;
				}
			}
			if (state_ != 2 || players_ == null)
			{
				return;
			}
			foreach (Human p in players_)
			{
				if (p != null && !p.goal_ && !p.destroy_)
				{
					return;
				}
			}
			Goal();
		}

		/// <summary>Orders cars by score, highest first.</summary>
		public long CompareCarScore(int[] a, int[] b)
		{
			return (long)b[1] - a[1];
		}

		/// <summary>Orders fan points, largest first.</summary>
		public long sm(int a, int b)
		{
			return (long)b - a;
		}

		public static SubForm MakeDialog(string text)
		{
			return SubForm.MakeDialog(text);
		}

		public static SubForm MakeDialog(string text, string buttons)
		{
			return SubForm.MakeDialog(text, buttons);
		}

		public static SubForm MakeDialog(string text, string buttons, int defaultSelect)
		{
			return SubForm.MakeDialog(text, buttons, defaultSelect);
		}

		public static SubForm MakeDialog(string text, int itemId, long num)
		{
			return SubForm.MakeDialog(text, itemId, num);
		}
	}
}
