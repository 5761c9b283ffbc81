/*
 * Holds shared helpers on the partial AppData class, which derives from SaveRecorder. Floating
 * effects go into effect_ as int records. The Add methods queue them, UpdateEffect ages and
 * expires them, and DrawEffect paints whatever is left, so both must work on the same list every
 * frame. Other members convert between cell indices, isometric screen positions and a top-view
 * frame, and write or read characters, scripts and flag arrays through StreamUtil. Others change
 * the money kept in save_.lngs[0], start and stop sounds through SoundPlayer, and draw outlined
 * sprites using two cached off-screen images that the seb-based outline overloads share.
 */
namespace main
{
	using System;

	using kairo.unity.io; // RecordStore

	using kairo.unity.ui;

	using kairo.unity.util;
	using kairo.unity.graph;
	using kairo.common.cfg;

	using java.io;
	using java.util; // Vector
	using data;
	using form;
	using game;
	using java.lang; // Int;

	/// <summary>
	/// アプリケーションデータクラス
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		// --------------------------------------------------------
		// [Main追加] エフェクトを追加
		// 引数 xi, yi セルＩＤ
		// 引数 x,y  描画位置
		// 引数 value エフェクトの動作値（種類によって任意の値）
		// --------------------------------------------------------
		public void AddEffectNitro(int xi, int yi, int x, int y, int value)
		{
			// Each effect is a seven-int record [type, xi, yi, x, y, age, value]. The age starts
			// at 0 and UpdateEffect counts it up. Type 2 is drawn in DrawEffect's number branch,
			// with itemData_[4] as its rate source and icon 48 from resGame_.
			effect_.AddElement(new int[] { 2, xi, yi, x, y, 0, value });
		}

		public void AddEffectPoint(int xi, int yi, int x, int y, int value)
		{
			// Type 3 is drawn as a plain number with icon 45 from resCom_; its rate source stays
			// null, so it is never converted.
			effect_.AddElement(new int[] { 3, xi, yi, x, y, 0, value });
		}

		public void AddEffectFireWorks(int xi, int yi, int x, int y, int value)
		{
			// Type 4 plays seb 83 with the age as the frame number; DrawEffect reads only its
			// position and age, not value.
			effect_.AddElement(new int[] { 4, xi, yi, x, y, 0, value });
		}

		// エフェクト描画
		public void DrawEffect(Graphics g, int camX, int camY, int scale = 100)
		{
			// Effects are drawn in the order they were added, so later ones paint over earlier
			// ones.
			for (int i = 0; i < effect_.Size(); i++)
			{
				int[] e = (int[])effect_.ElementAt(i);
				int type = e[0];
				if (type == 0)
				{
					// 【お金】
					int y = (e[4] + camY) * scale / 100 - Graph.Easing(2, 10, 4, e[5], 100) - 2;
					// DrawMoney's return value is used as the x for the coin icon, placed 8 pixels
					// left of it. The icon frame changes every 3 ages and cycles through 4 frames;
					// age 7 gives 7/3%4 = 2.
					int xo = DrawMoney(g, (e[3] + camX) * scale / 100, y, e[6], 2, 125, false);
					resCom_.DrawSeb(g, xo - 8, y - 1, 126, e[5] / 3 % (4));
				}
				if(type == 1 || type == 2 || type == 3)
				{
					//【得点・燃料・研究点】
					int x = (e[3] + camX) * scale / 100 + 6;
					// World position plus camera is scaled by scale percent, then shifted up by
					// Graph.Easing of the age and 2 more pixels. With scale 100, e[4] 50 and camY
					// 10 this gives 60 minus the easing minus 2.
					int y = (e[4] + camY) * scale / 100 - Graph.Easing(2, 10, 4, e[5], 100) - 2;
					int  num = e[6];
					// Text width is estimated as index 2 of seb 57's bounding rect times
					// Util.GetNumFigures(num); the icon is then placed at x - w/2 - 1.
					int w = resCom_.seb[57].GetBoundingRect()[2] * Util.GetNumFigures(num);

					/* 燃料をKmPL変換対応 */
					ItemData fuelRate = null;
					// Only types 1 and 2 get a rate item; for type 3 fuelRate stays null, so the
					// conversion below is skipped.
					if (type == 1)
					{
						//【燃料】
						fuelRate = itemData_[3];
					}
					else if (type == 2)
					{
						//【連camp】
						fuelRate = itemData_[4];
					}

					bool IsKmPlStr = false;
					string strKmpl;
					// When a rate item is set and ChangeMeasurementSystem succeeds on the
					// comma-separated text, its output string is drawn instead of the plain
					// number.
					if( fuelRate != null && ChangeMeasurementSystem(CommaSeparate(num), out strKmpl, fuelRate.unit_) )
					{
						// 正式な燃費表記「,」は置き換えておかないとバグる（カンマ区切り数値が変換したことで,が数値と誤認識されるため）
						strKmpl = strKmpl.Replace(",", string.Empty).Replace(".", ";");
						DrawNumImage(g, 57, strKmpl, x, y, 0, 2);
						IsKmPlStr = true;
						// The width is recomputed from the converted string's length so the icon
						// sits against the text that was actually drawn.
						w = resCom_.seb[57].GetBoundingRect()[2] * strKmpl.Length;
					}

					// 通常処理
					if (!IsKmPlStr)
					{
						DrawNumImage(g, 57, (long)num, x, y, 0, 2);
					}

					// Icons use anchor 4 at x - w/2 - 1, y - 4; types 1 and 2 take their icon from
					// resGame_, type 3 from resCom_.
					if (type == 1)
					{
						//【燃料】
						resGame_.DrawSebAnchor(g, x - w / 2 - 1, y - 4, 47, 4);
					}
					if (type == 2)
					{
						//【連camp】
						resGame_.DrawSebAnchor(g, x - w / 2 - 1, y - 4, 48, 4);
					}
					if (type == 3)
					{
						//【研究点】
						resCom_.DrawSebAnchor(g, x - w / 2 - 1, y - 4, 45, 4);
					}
				}
				// Fireworks neither rise nor take the +6 x shift that numbers get.
				if (type == 4)
				{
					//（革新的な成果・クリップ花火風）
					int x = (e[3] + camX) * scale / 100;
					int y = (e[4] + camY) * scale / 100;
					resCom_.DrawSeb(g, x, y, 83, e[5]);
				}
			}
		}

		// エフェクト更新処理
		public void UpdateEffect()
		{
			// The loop runs backward so that RemoveElementAt does not shift elements the loop has
			// not reached yet.
			for (int i = effect_.Size() - 1; i >= 0; i--)
			{
				int[] e = (int[])effect_.ElementAt(i);
				int type = e[0];
				// The age is raised before the checks. Non-firework effects are removed on the
				// update that takes their age to 21. Fireworks are removed once the age reaches
				// seb 83's frame count, so after an update no firework holds a frame past the last
				// one.
				e[5]++;
				if (type == 4) // 花火風エフェクト
				{
					if (e[5] >= resCom_.seb[83].GetMaxFrame())
					{
						effect_.RemoveElementAt(i);
					}
				}
				else
				{
					if (e[5] > 20)
					{
						effect_.RemoveElementAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Format: an int count, then each Human's own Serialize output. A null list is written as
		/// count -1, so DeserializeHumans returns null instead of an empty list.
		/// </summary>
		public void SerializeHumans(OutputStream os, Vector humans)
		{
			if (humans == null)
			{
				StreamUtil.WriteInt(os, -1);
				return;
			}

			StreamUtil.WriteInt(os, humans.Size());
			for (int i = 0; i < humans.Size(); i++)
			{
				Human h = (Human)humans.ElementAt(i);
				h.Serialize(os);
			}
		}

		public Vector DeserializeHumans(InputStream @is)
		{
			// -1 gives null; 0 gives an empty Vector.
			int num = StreamUtil.ReadInt(@is);
			if (num == -1)
			{
				return null;
			}
			// All Humans are created first and then filled. If one Deserialize throws, that Human
			// and every later one are removed, so a short stream yields the prefix that was read
			// fully.
			Vector humans = new Vector();
			for (int i = 0; i < num; i++)
			{
				Human h = new Human();
				humans.AddElement(h);
			}
			for (int i = 0; i < humans.Size(); i++)
			{
				Human h = (Human)humans.ElementAt(i);
				try
				{
					h.Deserialize(@is);
				}
				catch (System.Exception)
				{
					// 途中までしか読込めない場合は、そこまででブレイク
					// humans を戻す
					for (int j = humans.Size() - 1; j >= i; j--)
					{
						humans.RemoveElementAt(j);
					}
					break;
				}
			}

			return humans;
		}

		/// <summary>
		/// Format: script count, then for each script its length followed by its ints. Unlike
		/// humans there is no -1 marker, so scripts must not be null.
		/// </summary>
		public void SerializeScripts(OutputStream os, Vector scripts)
		{
			StreamUtil.WriteInt(os, scripts.Size());
			for (int i = 0; i < scripts.Size(); i++)
			{
				int[] script = (int[])scripts.ElementAt(i);
				StreamUtil.WriteInt(os, script.Length);
				for (int j = 0; j < script.Length; j++)
				{
					StreamUtil.WriteInt(os, script[j]);
				}
			}
		}

		/// <summary>
		/// Mirrors SerializeScripts. A failing read is not caught here, unlike DeserializeHumans,
		/// so it reaches the caller. A negative stored length makes the array allocation throw.
		/// </summary>
		public Vector DeserializeScripts(InputStream @is)
		{
			Vector scripts = new Vector();
			int num = StreamUtil.ReadInt(@is);
			for (int i = 0; i < num; i++)
			{
				int[] script = new int[StreamUtil.ReadInt(@is)];
				for (int j = 0; j < script.Length; j++)
				{
					script[j] = StreamUtil.ReadInt(@is);
				}
				scripts.AddElement(script);
			}

			return scripts;
		}

		// 現在の季節を返します
		public int GetSeason(int month) // month ... (0:Jan 1:Feb 2:Mar 3:)
		{
			// Converts the 0-based month to 1-based. 0 (Jan) becomes 1 and 11 (Dec) becomes 12,
			// both Winter, and any value outside 0..11 also falls through to 3.
			month += 1;
			if (3 <= month && month <= 5)
			{
				return 0; // Spring
			}
			if (6 <= month && month <= 8)
			{
				return 1; // Summer
			}
			if (9 <= month && month <= 11)
			{
				return 2; // Autumn
			}
			return 3; // Winter
		}

		/// <summary>
		/// Every element must be a JInteger; any other element makes the cast throw.
		/// </summary>
		public int[] IntegerVectorToIntAry(Vector ary)
		{
			int[] result = new int[ary.Size()];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = ((JInteger)ary.ElementAt(i)).IntValue();
			}
			return result;
		}

		public void PlayBgm(int bgm)
		{
			// -1 stops every BGM entry whose GetState() is 2 and starts nothing.
			if (bgm == -1)
			{
				for (int i = 0; i < BGM.Length; i++)
				{
					if (resSound_.sound[BGM[i]].GetState() == 2)
					{
						resSound_.sound[BGM[i]].Stop();
					}
				}
				return;
			}
			// A requested track already in state 2 is left running rather than restarted.
			if (resSound_.sound[bgm].GetState() == 2)
			{
				return;
			}
			// Every BGM entry in state 2 is stopped before the new track starts, so the new track
			// does not overlap them.
			for (int i = 0; i < BGM.Length; i++)
			{
				if (resSound_.sound[BGM[i]].GetState() == 2)
				{
					resSound_.sound[BGM[i]].Stop();
				}
			}
			SoundPlayer instance = SoundPlayer.GetInstance();
			instance.Play(resSound_.sound[bgm]);
		}

		public void PlaySe(int se)
		{
			// -1 stops sounds in state 2 but skips null slots and any index listed in BGM.
			if (se == -1)
			{
				// すべてのSEを止める（BGMなし）
				for (int i = 0; i < resSound_.sound.Length; i++)
				{
					if (resSound_.sound[i] == null)
					{
						continue;
					}
					if (Util.Search(BGM, i) != -1)
					{
						continue;
					}
					if (resSound_.sound[i].GetState() == 2)
					{
						resSound_.sound[i].Stop();
					}
				}
				return;
			}
			// Any other index, BGM ones included, goes straight to SoundPlayer with no state
			// check.
			SoundPlayer instance = SoundPlayer.GetInstance();
			instance.Play(resSound_.sound[se]);
		}

		public void PlayJingle(int jingle, int wait = 20)
		{
			// -1 stops the jingle Main currently holds, if any. Otherwise the sound and wait are
			// registered with Main before it is played through PlaySe.
			if (jingle == -1)
			{
				SoundBase sb = Main.GetJingle();
				if (sb != null)
				{
					SoundPlayer.GetInstance().Stop(sb);
				}
			}
			else
			{
				Main.SetJingle(resSound_.sound[jingle], wait);
				PlaySe(jingle);
			}
		}

		/// <summary>
		/// Http通信エラーの文字列を取得
		/// </summary>
		public string GetHttpErrorText()
		{
			// The localized fallback text is used only when Http has no error text of its own.
			string msg = Language.LT("通信を許可し電波状況\nを確認して下さい", string.Empty);
			if (Http.GetErrorText() != null)
			{
				msg = Http.GetErrorText();
			}
			return msg;
		}

		/// <summary>
		/// Cell steps are 30 pixels across and 15 down; cell (2,1) maps to x 30 and y 45.
		/// </summary>
		public int GetIsometricX(int xi, int yi)
		{
			return (xi * 30 - yi * 30);
		}

		/// <summary>
		/// Same as the two-argument form, but with a caller-chosen vertical step.
		/// </summary>
		public int GetIsometricY(int xi, int yi, int stepY)
		{
			return (yi * stepY + xi * stepY);
		}

		public int GetIsometricX(int xi, int yi, int stepX)
		{
			return (xi * stepX - yi * stepX);
		}

		public int GetIsometricY(int xi, int yi)
		{
			return (yi * 15 + xi * 15);
		}

		/// <summary>
		/// Returns the shared getIsometricView_tmp array, so the next call overwrites it; copy the
		/// values before calling again. The other _tmp-returning methods below behave the same way.
		/// </summary>
		public int[] GetIsometric(int xi, int yi)
		{
			getIsometricView_tmp[0] = GetIsometricX(xi, yi);
			getIsometricView_tmp[1] = GetIsometricY(xi, yi);
			return getIsometricView_tmp;
		}

		public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
		{
			// Adds (30,15) to the cell's isometric origin, then moves 2 pixels in x and 1 in y per
			// unit of sub-cell offset. Cell (0,0) with ofsx 3 and ofsy 1 gives (30+4, 15+4) = (34,
			// 19).
			getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 30 + (ofsx - ofsy) * 2;
			getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 15 + (ofsx + ofsy) * 1;
			return getCellCenter_tmp;
		}

		public int[] GetCellCenter(int xi, int yi)
		{
			return GetCellCenter(xi, yi, 0, 0);
		}

		public int TransormTopViewX(int isoX, int isoY)
		{
			// Top-view x is isoX + 2*isoY and y is isoY - isoX/2; iso (30,45) maps to top
			// (120,30).
			return (isoX + isoY * 2);
		}

		public int TransormTopViewY(int isoX, int isoY)
		{
			return (isoY - isoX / 2);
		}

		public int[] TransormTopView(int isoX, int isoY)
		{
			transormTopView_tmp[0] = TransormTopViewX(isoX, isoY);
			transormTopView_tmp[1] = TransormTopViewY(isoX, isoY);
			return transormTopView_tmp;
		}

		/// <summary>
		/// Inverse of the top-view transform: top (120,30) returns iso (30,45). Odd values lose
		/// precision to integer division.
		/// </summary>
		public int TransormIsometricViewX(int topX, int topY)
		{
			return topX / 2 - topY;
		}

		public int TransormIsometricViewY(int topX, int topY)
		{
			return (topY + topX / 2) / 2;
		}

		public int[] TransormIsometricView(int topX, int topY)
		{
			transormIsometricView_tmp[0] = TransormIsometricViewX(topX, topY);
			transormIsometricView_tmp[1] = TransormIsometricViewY(topX, topY);
			return transormIsometricView_tmp;
		}

		// 上位と下位の整数(32Bit)を、一つの64bitに変換する
		public long IntsToLong(int hi, int lo)
		{
			// ビット演算
			return ((long)hi << 32) | (uint)lo;
		}

		private void Post(string url, string file, string index, string date, byte[] data)
		{
			Http.Connect(
					url +
					"&file=" + file +
					"&index=" + index +
					"&date=" + "(" + date + ")",
					data, true);
		}

		//  ２点の座標から交差した座標を算出
		public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side)
		{
			// Both points are moved into the top-view frame. The corner takes x from the second
			// point and y from the first when side is true, and the reverse when it is false, then
			// is converted back to isometric. The result is the shared crossPointTmp_.
			int t1 = TransormTopViewX(x1, y1);
			int t2 = TransormTopViewY(x1, y1);

			int t3 = TransormTopViewX(x2, y2);
			int t4 = TransormTopViewY(x2, y2);
			// 横向き側
			if (side)
			{
				crossPointTmp_[0] = TransormIsometricViewX(t3, t2);
				crossPointTmp_[1] = TransormIsometricViewY(t3, t2);
			}
			// 縦向き側
			else
			{
				crossPointTmp_[0] = TransormIsometricViewX(t1, t4);
				crossPointTmp_[1] = TransormIsometricViewY(t1, t4);
			}
			return crossPointTmp_;
		}

		/// <summary>
		/// 二点(x1,y1)(x2,y2)のクロス判定 - n==0が縦に移動 , n==1が横に移動
		/// </summary>
		public int[][] GetCrossPoint(int x1, int y1, int x2, int y2)
		{
			// Computes both corners at once: [0] takes the x of the second point and the y of the
			// first, [1] the reverse. crossPoint2Tmp_'s inner arrays must already exist.
			int t1 = TransormTopViewX(x1, y1);
			int t2 = TransormTopViewY(x1, y1);

			int t3 = TransormTopViewX(x2, y2);
			int t4 = TransormTopViewY(x2, y2);
			crossPoint2Tmp_[0][0] = TransormIsometricViewX(t3, t2);
			crossPoint2Tmp_[0][1] = TransormIsometricViewY(t3, t2);
			crossPoint2Tmp_[1][0] = TransormIsometricViewX(t1, t4);
			crossPoint2Tmp_[1][1] = TransormIsometricViewY(t1, t4);

			return crossPoint2Tmp_;
		}

		// ---------------------------------------------------------------
		// 年 月 日を秒数に換算[int型でセーブするから容量注意]
		// ---------------------------------------------------------------
		public int DateToTime(int year, int month, int day, int time)
		{
			// Days times 86400 plus time. Any day count above 24855 overflows int.
			return DateToDays(year, month, day) * 24 * 60 * 60 + time;
		}

		public int DateToDays(int year, int month, int week)
		{
			// The third argument is multiplied by 7, the month by 28 and the year by
			// CHIP_SNOW_POUDER; year 0, month 2, week 1 gives 63.
			return year * CHIP_SNOW_POUDER + month * 28 + week * 7;
		}

		// 所持金を増やす
		public long AddMoney(long add, bool se = true)
		{
			// Sound 59 plays only when add is positive and se is true; a negative add lowers the
			// balance silently. The new balance is returned.
			save_.lngs[0] = Clamp(save_.lngs[0] + add, long.MinValue, long.MaxValue);
			if (add > 0 && se)
			{
				PlaySe(59);
			}
			return save_.lngs[0];
		}

		// 所持金を減らす
		public long SubMoney(long sub, bool se = true)
		{
			// Same as AddMoney, but subtracts and uses sound 60, played only for a positive sub.
			save_.lngs[0] = Clamp(save_.lngs[0] - sub, long.MinValue, long.MaxValue);
			if (sub > 0 && se)
			{
				PlaySe(60);
			}
			return save_.lngs[0];
		}

		// 研究ポイントを増やす
		public int AddResearch(int add)
		{
			// Research points are kept by AddPoint and SubPoint; these two only forward to them.
			return AddPoint(add);
		}

		// 研究ポイントを減らす
		public int SubResearch(int sub)
		{
			return SubPoint(sub);
		}

		// (x,y)を dir 回90度回転した座標を返す
		public int[] RotatePoint(int x, int y, int dir)
		{
			// dir 1 maps (x,y) to (-y,x) and dir 2 negates both. Any other dir, including negative
			// values or 4 and up, acts as dir 3, giving (y,-x). (2,1) with dir 1 gives (-1,2).
			if (dir == 0)
			{
				rotatePoint_tmp[0] = x;
				rotatePoint_tmp[1] = y;
			}
			else if (dir == 1)
			{
				rotatePoint_tmp[0] = -y;
				rotatePoint_tmp[1] = x;
			}
			else if (dir == 2)
			{
				rotatePoint_tmp[0] = -x;
				rotatePoint_tmp[1] = -y;
			}
			else
			{
				rotatePoint_tmp[0] = y;
				rotatePoint_tmp[1] = -x;
			}
			return rotatePoint_tmp;
		}

		/// <summary>
		/// 車庫状態から遷移するメニューフォームを全て削除する（マスク画面維持のため
		/// </summary>
		public bool RemoveAllMenuForms()
		{
			// Walks the form stack from the last index down. Only forms whose id is 5 are cast to
			// SubForm and popped, and only when IsMenu is true; the result is always true.
			FormManager fm = FormManager.GetInstance();

			// スタックされているサブフォームすべてを削除
			int s = fm.GetFormsNum();
			for (int i = s - 1; i >= 0; i--)
			{
				var f = fm.GetForm(i);

				if (f.GetId() != 5)
				{
					continue;
				}

				var subf = (SubForm)f;

				if (subf.IsMenu())
				{
					fm.Pop(subf);
				}
			}

			return true;
		}

		// ==== サーバ通信系まとめ =====
		public static int[] GetIntArray(string src)
		{
			// GetIntArray splits on ',', GetInt2Array on '&' then ',', GetInt3Array on '@' first.
			// "1,2&3@4" becomes [[[1,2],[3]],[[4]]].
			string[] s = StringUtil.Split(src, ",");
			int[] ret = new int[s.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = JInteger.ParseInt(s[i]);
			}

			return ret;
		}

		public static int[][] GetInt2Array(string src)
		{
			string[] s = StringUtil.Split(src, "&");
			int[][] ret = new int[s.Length][];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = GetIntArray(s[i]);
			}

			return ret;
		}

		public static int[][][] GetInt3Array(string src)
		{
			string[] s = StringUtil.Split(src, "@");
			int[][][] ret = new int[s.Length][][];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = GetInt2Array(s[i]);
			}

			return ret;
		}

		public byte[] BooleanToByteArray(bool[] bools)
		{
			// Format: an int count, then one byte per bool (1 or 0); SbyteArrayToBoolean reads
			// this layout.
			var baos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(baos, bools.Length);
			for (int i = 0; i < bools.Length; i++)
			{
				StreamUtil.WriteByte(baos, (sbyte)((bools[i]) ? 1 : 0));
			}
			byte[] result = baos.ToByteArray();
			baos.Close();
			return result;
		}

		public bool[] SbyteArrayToBoolean(byte[] src)
		{
			return SbyteArrayToBoolean(src, -1);
		}

		public bool[] SbyteArrayToBoolean(byte[] src, int size)
		{
			var bais = new ByteArrayInputStream(src);
			// Size -1 means the stored count is used. A larger size pads with false, and a smaller
			// one stops reading early; stored 3 with size 5 leaves the last two false.
			int num = StreamUtil.ReadInt(bais);
			if (size == -1)
			{
				size = num;
			}
			bool[] bools = new bool[size];
			for (int i = 0; i < num && i < bools.Length; i++)
			{
				bools[i] = (StreamUtil.ReadByte(bais) == 1);
			}
			bais.Close();
			return bools;
		}

		/// <summary>
		/// Format: an int count, then each int; SbyteArrayToInt reads it back.
		/// </summary>
		public byte[] IntToByteArray(int[] ints)
		{
			var baos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(baos, ints.Length);
			for (int i = 0; i < ints.Length; i++)
			{
				StreamUtil.WriteInt(baos, ints[i]);
			}
			byte[] result = baos.ToByteArray();
			baos.Close();
			return result;
		}

		public int[] SbyteArrayToInt(byte[] src)
		{
			return SbyteArrayToInt(src, -1);
		}

		public int[] SbyteArrayToInt(byte[] src, int size)
		{
			var bais = new ByteArrayInputStream(src);
			// Size works as for bools: -1 uses the stored count, extra slots stay 0, and fewer
			// slots stop reading early.
			int num = StreamUtil.ReadInt(bais);
			if (size == -1)
			{
				size = num;
			}
			int[] ints = new int[size];
			for (int i = 0; i < num && i < ints.Length; i++)
			{
				ints[i] = StreamUtil.ReadInt(bais);
			}
			bais.Close();
			return ints;
		}

		public int FrameToMilliSecond(int frame)
		{
			// Assumes 20 frames per second, so 30 frames give 1500 ms. Multiplying first avoids
			// truncating before the division.
			return 1000 * frame / 20;
		}

		// すべてのセブとフレーム数
		// 複数パーツを合成して、外線を引く
		public void DrawOutline(kairo.unity.ui.Graphics g, int x, int y, kairo.unity.ui.Seb[] seb, kairo.unity.ui.Image[][] images, int[] frame, int[][] offset, int lineWidth, int color)
		{
			// ---------------------
			// [実装]描画矩形を求める
			// ---------------------
			int[] brect = new int[4];
			// Builds the union of all parts' bounding rects, each shifted by its offset. The first
			// rect is copied so seb[0]'s own array is not changed.
			java.lang.JSystem.Arraycopy(seb[0].GetBoundingRect(), 0, brect, 0, brect.Length);
			brect[0] += offset[0][0];
			brect[1] += offset[0][1];
			brect[2] += offset[0][0];
			brect[3] += offset[0][1];
			for (int i = 1; i < seb.Length; i++)
			{
				int[] tmp = seb[i].GetBoundingRect(); // 描画矩形配列 [x, y, x2, y2] 
				int x1 = tmp[0] + offset[i][0];
				int y1 = tmp[1] + offset[i][1];
				int x2 = tmp[2] + offset[i][0];
				int y2 = tmp[3] + offset[i][1];
				if (x1 < brect[0])
				{
					brect[0] = x1;
				}
				if (y1 < brect[1])
				{
					brect[1] = y1;
				}
				if (x2 > brect[2])
				{
					brect[2] = x2;
				}
				if (y2 > brect[3])
				{
					brect[3] = y2;
				}
			}
			// -------------------------
			// キャッシュイメージ用意
			// -------------------------
			int w = brect[2] - brect[0] + lineWidth * 2;
			// The image is padded by lineWidth on every side so the widened silhouette fits.
			int h = brect[3] - brect[1] + lineWidth * 2;
			// The cached pair is reused and replaced only when too small, so it never shrinks. The
			// single-seb overload shares the same cache.
			if (imgOutline1_ != null)
			{
				if (imgOutline1_.GetWidth() < w || imgOutline1_.GetHeight() < h)
				{
					graOutline1_.Dispose(false); // trueだと画像縮小してた…orz
					graOutline1_ = null;
					imgOutline1_.Dispose();
					imgOutline1_ = null;
					graOutline2_.Dispose(false);
					graOutline2_ = null;
					imgOutline2_.Dispose();
					imgOutline2_ = null;
				}
			}
			if (imgOutline1_ == null)
			{
				// 画面にギリギリサイズ
				imgOutline1_ = Image.CreateImage(w, h, Image.Format.ARGB, Image.Filter.ALL);
				graOutline1_ = imgOutline1_.GetGraphics();
				// 板アクリルサイズ
				imgOutline2_ = Image.CreateImage(w, h, Image.Format.ARGB, Image.Filter.ALL);
				graOutline2_ = imgOutline2_.GetGraphics();
			}
			// ----------------------------------
			// 輪郭レンダリング - 準備
			// ----------------------------------
			graOutline1_.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP)); // 透明ではなく白
			graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight()); // クリア
			graOutline1_.SetRenderMode(0, 0, 0);
			// ----------------------------------
			// 輪郭レンダリング - 輪郭結果出力 (3*3)
			// ----------------------------------
			for (int i = 0; i < seb.Length; i++)
			{
				// Eight copies of every part are drawn at offsets 0, lineWidth and 2*lineWidth
				// with the centre skipped. Together they form the silhouette widened by lineWidth
				// in each direction.
				for (int j = 0; j < 3; j++)
				{   // ( )=self (o)=out
					for (int k = 0; k < 3; k++)
					{
						if (j == 1 && k == 1)
						{
							// 画像は描画しません
							continue;
						}
						seb[i].DrawFrame(graOutline1_, k * lineWidth - brect[0] + offset[i][0],
													   j * lineWidth - brect[1] + offset[i][1],
														   images[i], frame[i], -1);
					}
				}
			}
			// ----------------------------------
			// 輪郭レンダリング - 板用意
			// ----------------------------------
			graOutline1_.SetRenderMode(0, 0xff, 0); // 色パターン切り替え
			// The plate is filled with the outline colour, the mask from graOutline1_ is laid over
			// it in render mode 2, and the parts are then drawn on top at the centre offset.
			graOutline2_.SetColor(color);
			graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
			// 色パターンだけ反転させて、そこにくっつける
			graOutline2_.SetRenderMode(2, 0xff, 0xff); // imgOutline1_
			graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, w, h);
			// ----------------------------------
			// 輪郭レンダリング - 本体
			// ----------------------------------
			graOutline2_.SetRenderMode(0, 0, 0); // 標準に戻す
			for (int i = 0; i < seb.Length; i++)
			{
				seb[i].DrawFrame(graOutline2_, lineWidth - brect[0] + offset[i][0],
											   lineWidth - brect[1] + offset[i][1],
												 images[i], frame[i], -1);
			}

			// ----- しめくくり ------
			graOutline2_.SetRenderMode(0, 0xff, 0); // 標準に戻す
			// Pure black pixels become transparent when the plate is drawn to g.
			imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			imgOutline2_.SetTransparentEnabled(true);
			// Shifting by the rect origin minus lineWidth makes the body land where a plain
			// DrawFrame at (x,y) would draw it.
			g.DrawImage(imgOutline2_, x + brect[0] - lineWidth, y + brect[1] - lineWidth, 0, 0, w, h);
		}

		// 単一セブの輪郭描画
		public void DrawOutline(kairo.unity.ui.Graphics g, int x, int y, kairo.unity.ui.Seb seb, kairo.unity.ui.Image[] images, int frame, int lineWidth, int color)
		{
			// Same steps as the multi-part overload but for one seb, using its rect with no
			// offsets.
			int[] brect = seb.GetBoundingRect(); // 描画矩形配列 [x, y, x2, y2] 
			int w = brect[2] - brect[0] + lineWidth * 2;
			int h = brect[3] - brect[1] + lineWidth * 2;
			if (imgOutline1_ != null)
			{
				if (imgOutline1_.GetWidth() < w || imgOutline1_.GetHeight() < h)
				{
					graOutline1_.Dispose(false); // trueだと画像縮小してた…orz
					graOutline1_ = null;
					imgOutline1_.Dispose();
					imgOutline1_ = null;
					graOutline2_.Dispose(false);
					graOutline2_ = null;
					imgOutline2_.Dispose();
					imgOutline2_ = null;
				}
			}
			if (imgOutline1_ == null)
			{
				// 画面にギリギリサイズ
				imgOutline1_ = Image.CreateImage(w, h, Image.Format.ARGB, Image.Filter.ALL);
				graOutline1_ = imgOutline1_.GetGraphics();
				// 板アクリルサイズ
				imgOutline2_ = Image.CreateImage(w, h, Image.Format.ARGB, Image.Filter.ALL);
				graOutline2_ = imgOutline2_.GetGraphics();
			}
			// ----------------------------------
			// 輪郭レンダリング - 準備
			// ----------------------------------
			graOutline1_.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP)); // 透明ではなく白
			graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight()); // クリア
			graOutline1_.SetRenderMode(0, 0, 0);
			// ----------------------------------
			// 輪郭レンダリング - 輪郭結果出力 (3*3)
			// ----------------------------------
			for (int i = 0; i < 3; i++)
			{   // ( )=self (o)=out
				for (int j = 0; j < 3; j++)
				{
					if (i == 1 && j == 1)
					{
						// 画像は描画しません
						continue;
					}
					seb.DrawFrame(graOutline1_, j * lineWidth - brect[0],
												i * lineWidth - brect[1],
												  images, frame, -1);
				}
			}
			// ----------------------------------
			// 輪郭レンダリング - 板用意
			// ----------------------------------
			graOutline1_.SetRenderMode(0, 0xff, 0); // 色パターン切り替え
			graOutline2_.SetColor(color);
			graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
			// 色パターンだけ反転させて、そこにくっつける
			graOutline2_.SetRenderMode(2, 0xff, 0xff); // imgOutline1_
			graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, w, h);
			// ----------------------------------
			// 輪郭レンダリング - 本体
			// ----------------------------------
			graOutline2_.SetRenderMode(0, 0, 0); // 標準に戻す
			seb.DrawFrame(graOutline2_, lineWidth - brect[0],
										lineWidth - brect[1],
										  images, frame, -1);

			// ----- しめくくり ------
			graOutline2_.SetRenderMode(0, 0xff, 0); // 標準に戻す
			imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			imgOutline2_.SetTransparentEnabled(true);
			g.DrawImage(imgOutline2_, x + brect[0] - lineWidth, y + brect[1] - lineWidth, 0, 0, w, h);
		}

		// 画像の輪郭描画
		public void DrawOutline(kairo.unity.ui.Graphics g, int x, int y, kairo.unity.ui.Image img, int u, int v, int w, int h, int lineWidth, int color)
		{
			// These locals hide the cached fields. Fresh images sized w and h plus padding are
			// made on every call and disposed at the end, so the cache is untouched.
			kairo.unity.ui.Image		imgOutline1_, imgOutline2_;
			kairo.unity.ui.Graphics	 graOutline1_, graOutline2_;
			imgOutline1_ = kairo.unity.ui.Image.CreateImage(w + lineWidth * 2, h + lineWidth * 2, Image.Format.ARGB, Image.Filter.ALL);
			imgOutline2_ = kairo.unity.ui.Image.CreateImage(imgOutline1_.GetWidth(), imgOutline1_.GetHeight(), Image.Format.ARGB, Image.Filter.ALL);
			graOutline1_ = imgOutline1_.GetGraphics();
			graOutline2_ = imgOutline2_.GetGraphics();
			// ----------------------------------
			// 輪郭レンダリング - 準備
			// ----------------------------------
			graOutline1_.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP)); // 透明ではなく白
			graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight()); // クリア
			graOutline1_.SetRenderMode(0, 0, 0);
			// ----------------------------------
			// 輪郭レンダリング - 輪郭結果出力 (3*3)
			// ----------------------------------
			for (int i = 0; i < 3; i++)
			{   // ( )=self (o)=out
				for (int j = 0; j < 3; j++)
				{
					if (i == 1 && j == 1)
					{
						continue;
					}
					graOutline1_.DrawImage(img, j * lineWidth, i * lineWidth, u, v, w, h);
				}
			}
			// ----------------------------------
			// 輪郭レンダリング - 板用意
			// ----------------------------------
			graOutline1_.SetRenderMode(0, 0xff, 0); // 色パターン切り替え
			graOutline2_.SetColor(color);
			graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
			// 色パターンだけ反転させて、そこにくっつける
			graOutline2_.SetRenderMode(2, 0xff, 0xff); // imgOutline1_
			graOutline2_.DrawImage(imgOutline1_, 0, 0);
			// ----------------------------------
			// 輪郭レンダリング - 本体
			// ----------------------------------
			graOutline2_.SetRenderMode(0, 0, 0); // 標準に戻す
			graOutline2_.DrawImage(img, lineWidth, lineWidth, u, v, w, h);
			// ----- しめくくり ------
			graOutline2_.SetRenderMode(0, 0xff, 0); // 標準に戻す
			imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
			imgOutline2_.SetTransparentEnabled(true);
			g.DrawImage(imgOutline2_, x - lineWidth, y - lineWidth);

			graOutline1_.Dispose(false);
			imgOutline1_.Dispose();
			graOutline2_.Dispose(false);
			imgOutline2_.Dispose();
		}

		// 12aug10 リスト要素数の縮小処理（exchange_.itemData_ とか）
		public T[] AdjustDataList<T>(T[] list) where T : BaseData
		{
			// Builds an array indexed by id_, one longer than the largest id. Ids {0,3} give
			// length 4 with slots 1 and 2 null. A duplicate id keeps the later entry, an empty
			// list gives one null slot, and a negative id throws.
			int max = 0;
			for (int i = 0; i < list.Length; i++)
			{
				if (max < list[i].id_)
				{
					max = list[i].id_;
				}
			}
			max += 1;

			T[] t = new T[max];
			for (int i = 0; i < list.Length; i++)
			{
				t[list[i].id_] = list[i];
			}

			return t;
		}

		/// <summary>
		/// 時間帯確認
		/// </summary>
		public static bool CheckTimeZone(int time, int start, int end)
		{
			// End is exclusive. When start > end the window wraps past midnight: with start 23 and
			// end 7, time 2 is inside and 12 is not. When start equals end, the result is always
			// false.
			if (start > end)
			{
				// 23:00 ~ 6:59
				return start <= time || time < end;
			}
			else
			{
				// 7:00 ~ 22:59
				return start <= time && time < end;
			}
		}


		// リソースファイルを再ダウンロード
		public void ResourceReDownload()
		{
			// Does nothing when APPLI_TYPE is 1.
			if (Config.APPLI_TYPE == 1)
			{
				return;
			}

			// ダウンロード完了フラグを取り消す
			sysSave_.ints[1] = BitUtil.Off(sysSave_.ints[1], 1);
			// Clears bit 1 of ints[1], zeroes ints[2] and empties record store 1. The finally
			// block closes the store and calls SaveSystem even if the removal throws, and that
			// exception still reaches the caller.
			sysSave_.ints[2] = 0;

			// リソース（Jar以外）のレコードを消去
			RecordStore rs = null;
			try
			{
				rs = RecordStore.OpenRecordStore(1);
				rs.RemoveAllRecord();
			}
			finally
			{
				if (rs != null)
				{
					try { rs.CloseRecordStore(); }
					catch (System.Exception) { }
				}
				rs = null;
				SaveSystem();
			}
		}

		/// <returns> key位置（ない場合-1）</returns>
		public static int SearchInteger(int[] array, int key)
		{
			// Null array gives -1; otherwise the index of the first match is returned.
			if (array == null)
			{
				return -1;
			}
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == key)
				{
					return i;
				}
			}
			return -1;
		}

		public Human SearchHuman(int chara)
		{
			return SearchHuman(chara, allHumans_);
		}

		public Human SearchHuman(int chara, Vector humans)
		{
			// Only Humans with type_ 0 are matched by characterIndex_; the one-argument overloads
			// search allHumans_.
			int index = SearchHumanIndex(chara, humans);
			if (index == -1)
			{
				return null;
			}
			return (Human)humans.ElementAt(index);
		}

		public int SearchHumanIndex(int chara)
		{
			return SearchHumanIndex(chara, allHumans_);
		}

		public int SearchHumanIndex(int chara, Vector humans)
		{
			for (int i = 0; i < humans.Size(); i++)
			{
				Human h = (Human)humans.ElementAt(i);
				if (h.type_ == 0 && h.characterIndex_ == chara)
				{
					return i;
				}
			}
			return -1;
		}

		// 車から登場人物を探す(見つからない場合null)
		public Human SearchCar(Car car)
		{
			// Checks only humans_[1], comparing car references rather than ids.
			for (int i = 0; i < humans_[1].Size(); i++)
			{
				Human h = (Human)humans_[1].ElementAt(i);
				if (h.car_ == car)
				{
					return h;
				}
			}
			return null;
		}

		// 20-01-20 ガレージデータ内の車両を検索する（-1で見つからない）
		public int SearchGarage(Car car)
		{
			// Compares by reference and returns the first slot; null gives -1.
			if (car == null)
			{
				return -1;
			}
			for (int i = 0; i < garage_.Count; i++)
			{
				if (garage_[i] == car)
				{
					return i;
				}
			}
			return -1;
		}

		// 20-01-20 ガレージデータ内の車両を検索する（IDで検索・-1で見つからない）
		public Car SearchGarage(int carId)
		{
			// -1 gives null; null garage slots are skipped, and the first car with that id_ is
			// returned.
			if (carId == -1)
			{
				return null;
			}
			for (int i = 0; i < garage_.Count; i++)
			{
				if (garage_[i] != null && garage_[i].id_ == carId)
				{
					return garage_[i];
				}
			}
			return null;
		}

		// 10mar10 [コマンド描画]
		public int[] DrawCommand(kairo.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, kairo.unity.form.FormBase form, int frame)
		{
			// Forwards with COLOR_COMMAND_TEXT as the text colour.
			return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_COMMAND_TEXT);
		}

	}
}
