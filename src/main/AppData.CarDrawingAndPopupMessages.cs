/*
 * Draws cars with their drivers, owner and resident figures and scroll bars, keeps the popup
 * message queue, and runs events. DrawCar walks the sprite layers of a vehicle frame and hands
 * driver layers to DrawOwner or DrawChara. Popup messages live in popupMessages_ as object arrays
 * holding a TextLayout, an int[] of state and an extra argument. AddPopupMessage appends entries,
 * UpdatePopupMessage advances and expires them once per frame, and DrawPopupMessage stacks them
 * upward from a bottom edge. Key lookups search both popupMessages_ and popupScriptBuffer_.
 * ExecEvent counts runs in eventNum_, and EndEvent also cancels delayed events for that id.
 */
namespace main
{
	using form;
	using surface;
	using data;
	using game;
	using java.lang;
	using java.util;
	using kairo.common.cfg;
	using kairo.unity.graph;
	using kairo.unity.math;
	using kairo.unity.ui;
	using kairo.unity.util;
	using paint = game.paint;

	/// <summary>
	/// @since 1.0.0
	/// </summary>
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Uses two paths: a car with state_ 1 draws only fixed sprites and returns, and any other
		/// car draws sprite layers beginLayer up to beginLayer+layerLength. Each layer row holds a
		/// type code in [1], a source offset in [2],[3], a size in [4],[5], a draw offset in
		/// [6],[7], flip flags in [8],[9], a blend kind in [10] and a colour in [11].
		/// </summary>
		public void DrawCar(Graphics g, float x, float y, paint.PaintCar car, paint.PaintChara driver, int beginLayer = 0, int layerLength = -1)
		{
			if (car.Car != null && car.Car.state_ == 1)
			{
				x -= 2;
				y--;
				// The sprite is drawn 2 pixels left and 1 pixel up from the given position.
				resGame_.DrawSeb(g, x, y, 20, 0);
				Group group = null;
				// Matches groups by reference, and the loop does not stop at a match, so when
				// several groups qualify the last one wins.
				for (int i = 0; i < groups_.Length; i++)
				{
					Group gp = groups_[i];
					if (gp.mecWork_ == 1)
					{
						if (object.ReferenceEquals(gp.car_, car.Car))
						{
							group = gp;
						}
					}
				}
				if (group != null)
				{
					// Draws overlay frame i for each part slot up to the first zero. For example
					// parts {3,5,0,2} draw frames 0 and 1 only.
					for (int i = 0; i < group.devCarParts_.Length; i++)
					{
						int part = group.devCarParts_[i];
						if (part == 0)
						{
							break;
						}
						resGame_.DrawSeb(g, x, y, 21, i);
					}
				}
				return;
			}

			// The driver offset is the negated draw offset of an anchor layer in the driver's own
			// sprite. It stays 0 when the driver is empty or has no Seb.
			int dx = 0;
			int dy = 0;
			// 人物の位置調整
			if (!driver.IsEmpty() && driver.Seb != -1)
			{
				if (driver.Frame == -1)
				{
					// Writes the car direction back into the driver, so a Frame of -1 stays
					// replaced after this call.
					driver.Frame = car.Dir;
				}
				int[][] ps = resBody_.seb[driver.Seb].GetSprites(driver.Frame);
				foreach (int[] layer in ps)
				{
					if (driver.Chara != null)
					{
						// A Character anchors on layer type 10 and an Owner on type 0, and the
						// first matching layer wins.
						if (layer[1] == 10)
						{
							dx = -layer[6];
							dy = -layer[7];
							break;
						}
					}
					else if (driver.Owner != null)
					{
						if (layer[1] == 0)
						{
							dx = -layer[6];
							dy = -layer[7];
							break;
						}
					}
				}
			}

			// While the car is in the air, tire rotation is reset to 0 unless data flag 2048 is
			// set.
			if (car.Jump > 0 && !car.Data.Check(2048))
			{
				car.TireRotation = 0;
			}
			int index = car.Dir;
			if (car.Transform)
			{
				// Transformed cars use frames 8 and up, so Dir 3 becomes frame 11.
				index += 8;
			}
			int[][] layers = resVehicle_.seb[car.Data.sebId_].GetSprites(index);
			if (layerLength == -1)
			{
				// A length of -1 means "to the last layer". With 12 layers and beginLayer 3 the
				// length becomes 9, and endLayer is also clamped so an oversized length cannot run
				// past the array.
				layerLength = layers.Length - beginLayer;
			}
			int endLayer = ClampMax(beginLayer + layerLength, layers.Length);

			float[] shadowClip = null;
			// Scans every layer, not just the range, for the first type -10 layer. DrawCar_clip is
			// one shared array, so each call overwrites the rectangle.
			foreach (int[] layer in layers)
			{
				if (layer[1] == -10)
				{
					shadowClip = DrawCar_clip;
					shadowClip[0] = x + layer[6];
					shadowClip[1] = y + layer[7] - car.Jump;
					shadowClip[2] = layer[4];
					shadowClip[3] = layer[5];
					break;
				}
			}

			// ドライバー適用
			bool isDriverApplied = false;
			int dlx = 0;
			int dly = 0;
			// The last type-30 layer in range gives dlx as its horizontal centre and dly as its
			// bottom edge, which later place the aura. For example offset (10,-4) with size 8x12
			// gives dlx 14 and dly 8.
			for (int i = beginLayer; i < endLayer; i++)
			{
				int[] layer = layers[i];
				if (layer[1] == 30)
				{
					dlx = layer[6] + layer[4] / 2;
					dly = layer[7] + layer[5];
				}
			}

			// Counts type -11 layers in order, so the n-th such layer reads car.Shots[n].
			int cnt = 0;

			for (int i = beginLayer; i < endLayer; i++)
			{
				int[] layer = layers[i];
				bool isAlpha = false;
				// A layer gets its own blend mode only when the current mode is operator 0 with
				// source ratio 255. Otherwise it draws under whatever mode the caller pushed.
				if (layer[10] != 0 && g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio() == 255)
				{
					isAlpha = true;
				}
				int sx = layer[2];
				int sy = layer[3];
				int _x = layer[6];
				int _y = layer[7];
				int i1 = layer[1];
				int type = i1;
				// Layers 0 and 1 never bob. Later layers drop 1 pixel when the car is damaged, or
				// rise 1 pixel when it shakes on the ground with flag 2.
				if (i >= 2)
				{
					if (car.Damaged)
					{
						_y += 1;
					}
					else if (car.Shake > 0 && car.Jump == 0 && car.Data.Check(2))
					{
						_y -= 1;
					}
				}
				// Every layer except index 0 rises by Jump, which keeps layer 0 on the ground.
				if (i >= 1 && car.Jump > 0)
				{
					_y -= car.Jump;
				}
				// For car id 37 every layer type below 30 gets an extra lift from Graph.Easing
				// driven by Jump - 5.
				if (i1 < 30 && car.Data.id_ == 37)
				{
					_y -= Graph.Easing(0, 3, 5, car.Jump - 5, 0);
				}
				// Driver layers 30 and 31 are clipped to the type -10 rectangle when one exists.
				bool isClip = shadowClip != null && (i1 == 30 || i1 == 31);
				if (isClip)
				{
					g.SetImageClip(shadowClip[0], shadowClip[1], shadowClip[2], shadowClip[3]);
				}
				// Layer 0 always gets an additive mode with an alpha from Graph.Easing over Jump.
				// isAlpha is forced true so the finally block pops that mode.
				if (i == 0)
				{
					// 影のレイヤーは減光させる
					int a = Graph.Easing(128, 0, 40, car.Jump, 0);
					// 加算合成
					g.PushRenderMode(1, a, 255 - a);
					isAlpha = true;
				}
				else if (isAlpha)
				{
					// Takes alpha from the top byte of layer[11], so 0x80FFFFFF gives 128. Kind 1
					// uses destination ratio 255-alpha, kind 2 keeps the destination at 255, and
					// kind 3 uses operator 2.
					long col = (layer[11] & 0xFF000000) >> 24 & 0xFF;
					if (layer[10] == 1)
					{
						// 加算
						g.PushRenderMode(1, (int)col, 255 - (int)col);
					}
					else if (layer[10] == 2)
					{
						// 加算+不透明
						g.PushRenderMode(1, (int)col, 255);
					}
					else if (layer[10] == 3)
					{
						// 半透明
						g.PushRenderMode(2, (int)col, 255);
					}
				}
				// The finally block undoes the clip and the pushed mode on every continue taken
				// inside.
				try
				{
					int tireSeb = -1;
					// The downforce effect is drawn just before layer index 1.
					if (i == 1 && car.DownForce > 0)
					{
						DrawDownForce(g, x, y, car.Dir, car.DownForceFrame, car.DownForce);
					}
					// A type -11 layer plays sprite 82 at its position while the matching Shots
					// counter is non-negative, advancing one frame every two counter ticks,
					// rotated toward the car direction. cnt advances even when nothing draws.
					if (i1 == -11 && car.Shots != null)
					{
						if (cnt < car.Shots.Length && car.Shots[cnt] >= 0)
						{
							int frame = car.Shots[cnt] / 2;
							if (frame < resRace_.seb[82].GetMaxFrame())
							{
								int angle = (int)KairoMath.VecToAngle(ROTATE8VECTOR[car.Dir][0], -ROTATE8VECTOR[car.Dir][1]) - 180;
								g.PushMatrix(Matrix.RotateTemporary(90 + angle, 0, 0));
								resRace_.DrawSeb(g, x + _x, y + _y - 1, 82, frame);
								g.PopMatrix();
							}
						}
						cnt++;
					}
					// Negative types only mark positions and are never drawn as images.
					if (i1 < 0)
					{
						continue;
					}
					kairo.unity.ui.Image image = null;
					// Types 50 to 199 take the car body image chosen by colour, grade and damage.
					if (50 <= i1 && i1 < 200)
					{
						image = car.Data.GetImage(car.Color, car.Grade, car.Damaged);
					}
					else if (i1 == 30 || i1 == 31)
					{
						if (driver.IsEmpty())
						{
							continue;
						}

						// The aura is drawn once per car, before the first driver layer, and only
						// for a Character with no Seb and flag 16 clear. Its frame is 10 + level*2
						// plus a bit that flips every two loop ticks, so level 1 alternates frames
						// 12 and 13.
						if (!isDriverApplied && driver.Seb == -1 && driver.Chara != null && !BitUtil.Check(driver.Flag, 16))
						{
							int auraLayer = driver.Chara.auraLevel_;
							if (!BitUtil.Check(driver.Flag, 8) && driver.Chara.useAuraType_ != -1)
							{
								auraLayer = driver.Chara.useAuraLevel_;
							}
							if (auraLayer != -1)
							{
								FormManager fm = FormManager.GetInstance();
								resCom_.DrawSeb(g, x + dlx, y + (_y - layer[7]) + dly - 11 - car.Data.waisted_, 61, 10 + auraLayer * 2 + (fm.loopCounter_ / 2) % 2);
							}
						}

						// Driver layers are raised by waisted_, which the aura position above also
						// subtracts.
						_y -= car.Data.waisted_;
						isDriverApplied = true;
						Character chara = driver.Chara;
						// When the driver has a Seb, the head layer is skipped because DrawChara
						// at layer 31 draws the whole figure. An Owner driver is drawn entirely at
						// layer 30 through DrawOwner and skips layer 31.
						if (i1 == 30)
						{
							if (chara != null)
							{
								i1 = chara.head_;
								image = resHead_.img[i1];
								if (driver.Seb != -1)
								{
									continue;
								}
							}
							else
							{
								if (driver.Seb != -1)
								{
									DrawOwner(g, (float)(x + _x + dx), (float)(y + _y + dy), driver.Seb, driver.Frame, driver.Owner);
								}
								continue;
							}
						}
						else if (i1 == 31)
						{
							if (chara != null)
							{
								// A body_[0] below 100 indexes resBody_ images from 10. Values of
								// 100 and up index imgBody_ by body % 100, colour and gender, so
								// 105 uses imgBody_[5].
								if (driver.Chara.body_[0] < 100)
								{
									image = resBody_.img[10 + chara.body_[0]];
								}
								else
								{
									image = imgBody_[chara.body_[0] % 100][chara.GetColor()][chara.gender_];
								}
								if (driver.Seb != -1)
								{
									DrawChara(g, (float)(x + _x + dx), (float)(y + _y + dy), driver.Seb, driver.Frame, driver.Chara, driver.Flag | 32, driver.HeadDir);
									continue;
								}
							}
							else
							{
								continue;
							}
						}
					}
					else if (i1 < 30)
					{
						// A tire_ of -1 picks the image at type + car.Tire and falls back to the
						// bare type when that image is null. sx advances by TireRotation*width*2,
						// so width 6 and rotation 2 add 24. tireSeb = 40 + tire/3, so tire 7 gives
						// 42.
						int tire = car.Data.tire_;
						if (car.Data.tire_ == -1)
						{
							tire = i1 + car.Tire;
							if (resVehicle_.img[tire] == null)
							{
								tire = i1;
							}
						}
						image = resVehicle_.img[tire];
						sx += car.TireRotation * layer[4] * 2;
						if (car.Damaged)
						{
							continue;
						}
						tireSeb = 40 + tire / 3;
					}
					else if (i1 == 33)
					{
						if (car.Damaged)
						{
							continue;
						}
						// Type 33 picks its image by adding the tire rotation to the type.
						i1 += car.TireRotation;
						image = resVehicle_.img[i1];
					}
					else if (i1 == 35)
					{
						// ブースト時のエフェクト
						if (car.EffectFrame < 0)
						{
							continue;
						}
						// The boost effect cycles 8 columns, holding each for 2 frames.
						// EffectFrame 5 gives column 2, so sx = 2*width.
						sx = (car.EffectFrame / 2 % 8) * layer[4];
						image = resVehicle_.img[i1];
					}
					else
					{
						image = resVehicle_.img[i1];
					}
					if (image == null)
					{
						continue;
					}
					// layer[8] sets bit 1 and layer[9] sets bit 2, and the mode is reset to 0
					// after the layer is drawn.
					int flipmask = (layer[8] * 0x01) + (layer[9] * 0x02);
					if (flipmask != 0)
					{
						g.SetFlipMode(flipmask);
					}
					g.DrawImage(image, x + _x, y + _y, sx, sy, layer[4], layer[5]);

					// A zero speed is replaced by 1 so the division yields a zero direction
					// instead of NaN. The length is capped at 6 only after normalising.
					float ovel = (float)System.Math.Sqrt(car.OldVX * car.OldVX + car.OldVY * car.OldVY);
					if (ovel <= 0)
					{
						ovel = 1F;
					}
					float nx = car.OldVX / ovel;
					float ny = car.OldVY / ovel;
					ovel = ClampMax(ovel, 6f);
					// Tire layers with Kers above 0 draw faded copies every 2 pixels back along
					// the last motion, then one copy in place. A speed of 6 gives copies at 6, 4
					// and 2. sx is wrapped modulo the overlay width.
					if (tireSeb != -1 && car.Kers > 0)
					{
						int ea = Graph.Easing(0, 255, 10, car.Kers, -80);
						g.PushBlendMode(0, 0);
						for (float j = ovel; j > 0; j -= 2F)
						{
							int aa = ea * (int)Graph.Easing(255f, 0f, ovel, j, 0f) / 255;
							g.PushRenderMode(1, aa, 255 - aa);
							g.DrawImage(resVehicle_.img[tireSeb], x + _x - nx * j, y + _y - ny * j, sx % resVehicle_.img[tireSeb].GetWidth(), sy, layer[4], layer[5]);
							g.PopRenderMode();
						}
						g.PushRenderMode(1, ea, 255 - ea);
						g.DrawImage(resVehicle_.img[tireSeb], x + _x, y + _y, sx % resVehicle_.img[tireSeb].GetWidth(), sy, layer[4], layer[5]);
						g.PopRenderMode();
						g.PopBlendMode();
					}
					bool lampOn = true;
					// 故障中はライト表示しない
					if (car.Data.Check(32))
					{
						// With flag 32 the lamp shows only on frames 0 and 1 of every 20.
						int tt = IApplication.GetCurrentApp().GetTotalFrames() % 20;
						if (tt > 1)
						{
							lampOn = false;
						}
					}
					// Lamp overlays draw only on body layers, and only when the source rectangle
					// fits inside the lamp image. The brake lamp below ignores the flicker and
					// draws at ratios 255/255.
					if (50 <= type && type < 200 && car.Lamp && car.Data.lamp_ != -1 && lampOn)
					{
						image = imgCarLamp_[car.Data.lamp_];
						if (image != null && sx + layer[4] <= image.GetWidth() && sy + layer[5] <= image.GetHeight())
						{
							g.PushBlendMode(0, 0);
							g.DrawImage(image, x + _x, y + _y, sx, sy, layer[4], layer[5]);
							g.PopBlendMode();
						}
					}
					if (50 <= type && type < 200 && car.BrakeLamp && car.Data.lamp_ != -1)
					{
						image = imgBreakeLamp_[car.Data.lamp_];
						if (image != null && sx + layer[4] <= image.GetWidth() && sy + layer[5] <= image.GetHeight())
						{
							g.PushBlendMode(0, 0);
							g.PushRenderMode(1, 255, 255);
							g.DrawImage(image, x + _x, y + _y, sx, sy, layer[4], layer[5]);
							g.PopRenderMode();
							g.PopBlendMode();
						}
					}
					if (flipmask != 0)
					{
						g.SetFlipMode(0);
					}
				}
				finally
				{
					if (isClip)
					{
						g.ClearImageClip();
					}
					if (isAlpha)
					{
						g.PopRenderMode();
					}
				}
			}
		}

		/// <summary>
		/// When the graphics has a local matrix, positions are applied as pushed translations with
		/// coordinates zeroed, and every push is popped. The skill background is drawn first, so it
		/// sits behind the figure.
		/// </summary>
		public void DrawOwner(Graphics g, float x, float y, int sebId, int frame, Owner owner)
		{
			bool hasMatrix = g.CheckLocalMatrix();
			if (hasMatrix)
			{
				g.PushMatrix(Matrix.TranslateTemporary(x, y));
				x = y = 0;
			}
			// 背景にスキルレベル表示
			CareerData cr = careerData_[owner.career_];
			if (owner.GetSkillLevel() > 0)
			{
				FormManager fm = FormManager.GetInstance();
				int addx = 0;
				// Sprite 26 shifts the background 1 pixel right. Skill level 3 alternates frames 4
				// and 5.
				if (sebId == 26)
				{
					addx = 1;
				}
				int level = owner.GetSkillLevel() - 1;
				resCom_.DrawSeb(g, x + addx, y, 61, level * 2 + (fm.loopCounter_ / 2) % 2);
			}
			int[][] ps = resBody_.seb[sebId].GetSprites(frame);
			foreach (int[] layer in ps)
			{
				int sx = layer[2];
				int sy = layer[3];
				int x1 = layer[6];
				int y1 = layer[7];
				int layerType = layer[1];
				if (layerType < 0)
				{
					continue;
				}

				// Types 0 and 1 take the owner's head, 10 and up take the career body by gender
				// when BODY_PARAMS[sebId][0] is 0, and 3 takes the career cap, skipped when it is
				// -1. Anything else draws resBody_ directly. Gender 1 lowers head and cap by 1
				// pixel.
				bool isResBody = layerType >= 10;
				bool isResHead = layerType <= 1;
				bool isResCaps = layerType == 3;
				kairo.unity.ui.Image image = null;
				if (isResHead)
				{
					layerType = owner.head_;
					image = resHead_.img[layerType];
					if (owner.gender_ == 1)
					{
						y1 += 1;
					}
				}
				else if (isResBody && BODY_PARAMS[sebId][0] == 0)
				{
					layerType = 10 + cr.body_[owner.gender_];
					image = resBody_.img[layerType];
				}
				else if (isResCaps)
				{
					layerType = cr.cap_[owner.gender_];
					if (layerType == -1)
					{
						continue;
					}
					image = resOwnerCaps_.img[layerType];
					if (owner.gender_ == 1)
					{
						y1 += 1;
					}
				}
				else
				{
					image = resBody_.img[layerType];
				}
				int flipmask = (layer[8] * 0x01) + (layer[9] * 0x02);
				if (flipmask != 0)
				{
					g.SetFlipMode(flipmask);
				}
				if (hasMatrix)
				{
					g.PushMatrix(Matrix.TranslateTemporary(x1, y1));
					x1 = y1 = 0;
				}
				g.DrawImage(image, x + x1, y + y1, sx, sy, layer[4], layer[5]);
				if (hasMatrix)
				{
					g.PopMatrix();
				}
				if (flipmask != 0)
				{
					g.SetFlipMode(0);
				}
			}
			if (hasMatrix)
			{
				g.PopMatrix();
			}
		}

		public void DrawResident(Graphics g, float x, float y, int seb, int frame, Character chara)
		{
			// Forwards the character's talk_ as the image id.
			DrawResident(g, x, y, seb, frame, chara.talk_);
		}

		/// <summary>
		/// Layer type 0 is swapped for the given id and type -1 is skipped. Each layer is
		/// translated separately when a local matrix is active, like DrawOwner but without an outer
		/// translation.
		/// </summary>
		public void DrawResident(Graphics g, float x, float y, int seb, int frame, int id)
		{
			bool hasMatrix = g.CheckLocalMatrix();
			int[][] ps = resResident_.seb[seb].GetSprites(frame);
			foreach (int[] layer in ps)
			{
				int layerType = layer[1];
				if (layerType == -1)
				{
					continue;
				}
				if (layerType == 0)
				{
					layerType = id;
				}
				int flipmask = (layer[8] * 0x01) + (layer[9] * 0x02);
				if (flipmask != 0)
				{
					g.SetFlipMode(flipmask);
				}
				int x1 = layer[6];
				int y1 = layer[7];
				if (hasMatrix)
				{
					g.PushMatrix(Matrix.TranslateTemporary(x1, y1));
					x1 = y1 = 0;
				}
				g.DrawImage(resResident_.img[layerType], x + x1, y + y1, layer[2], layer[3], layer[4], layer[5]);
				if (hasMatrix)
				{
					g.PopMatrix();
				}
				if (flipmask != 0)
				{
					g.SetFlipMode(0);
				}
			}
		}

		/// <summary>
		/// Uses strict bounds, so a point on an edge is outside. (5,5) against right 5 gives false.
		/// </summary>
		public static bool ColRect(int x, int y, int left, int top, int right, int bottom)
		{
			return left < x && x < right && top < y && y < bottom;
		}

		/// <summary>
		/// Edges count as overlap: right1 equal to left2 returns true.
		/// </summary>
		public static bool ColRect(int left1, int top1, int right1, int bottom1, int left2, int top2, int right2, int bottom2)
		{
			if (right1 < left2 || bottom1 < top2 || left1 > right2 || top1 > bottom2)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Inserts a comma before every third digit counted from the right, then restores the sign.
		/// For example -1234567 becomes "1234567", then "1,234,567", then "-1,234,567".
		/// </summary>
		public static string CommaSeparate(long value)
		{
			bool isMinus = value < 0;
			if (isMinus)
			{
				value = -value;
			}
			string str = string.Empty + value;

			string s = string.Empty;
			for (int i = 0, l = str.Length - 1; 0 <= l; l--, i++)
			{
				if (i > 0 && i % 3 == 0)
				{
					s = ',' + s;
				}
				s = StringEx.CharAt(str, l) + s;
			}
			if (isMinus)
			{
				s = "-" + s;
			}
			return s;
		}

		/// <summary>
		/// Returns the shared getBRectSeb_tmp array, which the next call overwrites. Only the
		/// position is offset, and width and height pass through unchanged.
		/// </summary>
		public int[] GetBRectSeb(kairo.unity.ui.Seb seb, int x, int y, int frame)
		{
			short[] rect = seb.GetBoundingRect(frame);
			getBRectSeb_tmp[0] = x + rect[0];
			getBRectSeb_tmp[1] = y + rect[1];
			getBRectSeb_tmp[2] = rect[2];
			getBRectSeb_tmp[3] = rect[3];

			return getBRectSeb_tmp;
		}

		/// <summary>
		/// <para>垂直スクロールを描画します。
		/// </para>
		/// <para>Drawshow vertical scroll</para>
		/// </summary>
		/// <param name="g">グラフィック<para>Graphics</para></param>
		/// <param name="x">座標(左)<para>coordinate (left)</para></param>
		/// <param name="y">座標(上)<para>coordinate (upper)</para></param>
		/// <param name="w">幅<para>width</para></param>
		/// <param name="h">高さ<para>height</para></param>
		/// <param name="value">値<para>value</para></param>
		/// <param name="maximum">最大値 largeChange - 1 より小さい値の場合は largeChange - 1 の値となる。
		/// </param><param name="largeChange">変更量</param>
		public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			if (maximum < (largeChange - 1))
			{
				maximum = largeChange - 1;
			}

			// 背景
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x + 1, y, 1, h - 2);
			g.FillRect(x, y, w, 1);
			g.FillRect(x, y - 1 + h - 2, w, 1);

			// A negative maximum can only remain when largeChange is below 1. Clamping it to 0
			// keeps the divisor maximum+1 at least 1.
			if (maximum < 0)
			{
				maximum = 0;
			}
			// はじっこを考慮する
			h -= 2;
			// The thumb is proportional within the track. With h=102, value 25, maximum 99 and
			// largeChange 10, h becomes 100, sy = y+25 and sh = 10. The thumb is cut at the track
			// end, and a thumb of size 0 or less draws nothing.
			int sy = y + (value * h) / (maximum + 1);
			int sh = (largeChange * h) / (maximum + 1);
			if ((sy + sh) > (y + h))
			{
				sh = (y + h) - sy;
			}
			if (sh <= 0)
			{
				return;
			}

			// 粒
			g.SetColor(Graphics.GetColorOfRGB(242, 30, 129));
			g.FillRect(x, sy, w, sh);
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			// The four thumb corners are repainted in the track colour.
			g.FillRect(x, sy, 1, 1);
			g.FillRect(x + w - 1, sy, 1, 1);
			g.FillRect(x, sy + sh - 1, 1, 1);
			g.FillRect(x + w - 1, sy + sh - 1, 1, 1);
		}

		/// <summary>
		/// <para>水平スクロールを描画します。
		/// </para>
		/// <para>Horizontal scrolling</para>
		/// </summary>
		/// <param name="g">グラフィック<para>Graphics</para></param>
		/// <param name="x">座標(左)<para>coordinate (left)</para></param>
		/// <param name="y">座標(上)<para>coordinate (upper)</para></param>
		/// <param name="w">幅<para>width</para></param>
		/// <param name="h">高さ<para>height</para></param>
		/// <param name="value">値<para>value</para></param>
		/// <param name="maximum">最大値 largeChange - 1 より小さい値の場合は largeChange - 1 の値となる。
		/// </param><param name="largeChange">変更量</param>
		public void DrawHorizontallScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			if (maximum < (largeChange - 1))
			{
				maximum = largeChange - 1;
			}

			// 背景
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(x, y + 1, w - 2, 1);
			g.FillRect(x, y, 1, h);
			g.FillRect(x - 1 + w - 2, y, 1, h);

			if (maximum < 0)
			{
				maximum = 0;
			}
			// Uses the full width with no edge allowance. With w=100, value 50, maximum 199 and
			// largeChange 20, sx = x+25 and sw = 10.
			int sx = x + (value * w) / (maximum + 1);
			int sw = (largeChange * w) / (maximum + 1);
			if ((sx + sw) > (x + w))
			{
				sw = (x + w) - sx;
			}
			if (sw <= 0)
			{
				return;
			}

			// 粒
			g.SetColor(Graphics.GetColorOfRGB(242, 30, 129));
			g.FillRect(sx, y, sw, h);
			g.SetColor(Graphics.GetColorOfRGB(196, 27, 123));
			g.FillRect(sx, y, 1, 1);
			g.FillRect(sx, y + h - 1, 1, 1);
			g.FillRect(sx + sw - 1, y, 1, 1);
			g.FillRect(sx + sw - 1, y + h - 1, 1, 1);
		}

		public void ClearPopupMessages()
		{
			// Only displayed messages are cleared; popupScriptBuffer_ keeps its entries.
			popupMessages_.RemoveAllElements();
		}

		public void AddPopupMessage(int id, string msg)
		{
			// The short overloads default to key -1, start -1, length 44, wait 0, animation on,
			// character -1 and no arg.
			AddPopupMessage(id, msg, -1, -1, 44, 0, true, -1, null);
		}
		public void AddPopupMessage(int id, string msg, int wait)
		{
			AddPopupMessage(id, msg, -1, -1, 44, wait, true, -1, null);
		}
		public void AddPopupMessage(int id, string msg, int start, int length)
		{
			AddPopupMessage(id, msg, -1, start, length, 0, true, -1, null);
		}
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait)
		{
			AddPopupMessage(id, msg, key, start, length, wait, true, -1, null);
		}
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, -1, null);
		}
		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character)
		{
			AddPopupMessage(id, msg, key, start, length, wait, isAnimation, character, null);
		}
		public void AddPopupMessage(int id, string msg, data.Character chara, int key = -1, int[] arg = null, int length = 44)
		{
			// Passes the character id, or -1 when chara is null, and always starts at -1 with wait
			// 0.
			AddPopupMessage(id, msg, key, -1, length, 0, true, chara == null ? -1 : chara.id_, arg);
		}

		public void AddPopupMessage(int id, string msg, int key, int start, int length, int wait, bool isAnimation, int character, int[] arg)
		{
			if (!popupMessageEnable_)
			{
				return;
			}
			// A message with id 0 and no character uses character 0.
			if (id == 0 && character == -1)
			{
				character = 0;
			}

			// 表示しようとしているメッセージと同じものが存在した場合は、最小の表示時間でスタートする
			// さっき表示した人が消える前と後に、同じ人のメッセージが連続して表示されるのを防ぐ
			foreach (object[] arg1 in popupMessages_)
			{
				TextLayout tl = (TextLayout)arg1[0];
				if (tl.GetText().Equals(msg))
				{
					int[] args = (int[])arg1[1];
					if (args[0] > start)
					{
						args[0] = start;
					}
					return;
				}
			}

			// A key replaces every earlier displayed or buffered message with the same key.
			if (key != -1)
			{
				RemovePopupMessages(key);
			}

			// 新規メッセージ
			TextLayout msg_tf = new TextLayout();
			msg_tf.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			msg_tf.SetFontSize(10);
			// 描画の都合上、原点を調整している
			msg_tf.SetAnchor(32);
			msg_tf.SetSize(240, 10);
			msg_tf.SetText(msg);
			msg_tf.Flush();

			// The int[] holds counter, id, length, key, wait, animation flag and character index,
			// in that order, and later methods read these slots by position.
			popupMessages_.AddElement(new object[]
			{
				msg_tf, new int[] { start, id, length, key, wait, isAnimation ? 1 : 0, character }, arg
			});
		}

		public void RemovePopupMessages(int key)
		{
			if (key == -1)
			{
				return;
			}
			// 表示中のメッセージ
			for (int i = popupMessages_.Size() - 1; 0 <= i; i--)
			{
				object[] args = (object[])popupMessages_.ElementAt(i);
				if (((int[])args[1])[3] == key)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
			// バッファリング中のメッセージ
			for (int i = popupScriptBuffer_.Size() - 1; 0 <= i; i--)
			{
				object[] args = (object[])popupScriptBuffer_.ElementAt(i);
				// Buffered entries keep their key as a JInteger at index 4.
				if (((JInteger)args[4]).IntValue() == key)
				{
					popupScriptBuffer_.RemoveElementAt(i);
				}
			}
		}

		public bool ExistPopupMessages(int key)
		{
			if (key == -1)
			{
				return false;
			}
			// 表示中のメッセージ
			bool exist = false;
			// Scans both lists fully without stopping early.
			for (int i = popupMessages_.Size() - 1; 0 <= i; i--)
			{
				object[] args = (object[])popupMessages_.ElementAt(i);
				if (((int[])args[1])[3] == key)
				{
					exist = true;
				}
			}
			// バッファリング中のメッセージ
			for (int i = popupScriptBuffer_.Size() - 1; 0 <= i; i--)
			{
				object[] args = (object[])popupScriptBuffer_.ElementAt(i);
				if (((JInteger)args[4]).IntValue() == key)
				{
					exist = true;
				}
			}
			return exist;
		}

		public void AddPopupScriptBuffer(int[] script, int popId, string popMsg, data.Character chara = null, int key = -1, int length = 44, int priority = 0)
		{
			if (popupScriptBuffer_ == null && script == null)
			{
				return;
			}
			if (popId == 0 && chara == null)
			{
				// A popup with id 0 and no character falls back to characters_[0].
				chara = characters_[0];
			}
			if (key != -1)
			{
				RemovePopupMessages(key);
			}
			if (script == null)
			{
				script = new int[0];
			}
			if (popMsg == null)
			{
				popMsg = string.Empty;
			}
			// Entries store script, popId, message, character id, key, length and priority, with
			// the numbers boxed as JInteger.
			popupScriptBuffer_.AddElement(new object[] { script, new JInteger(popId), popMsg, new JInteger(chara == null ? -1 : chara.id_), new JInteger(key), new JInteger(length), new JInteger(priority) });
		}

		public void DrawPopupMessage(Graphics g, int bottom)
		{
			DrawPopupMessage(g, bottom, false);
		}

		/// <summary>
		/// The first pass sums slot heights upward from bottom to find the top y, and the second
		/// draws from the last entry to the first, moving down. Entries still waiting are ignored.
		/// A fukidashi call advances y but draws nothing.
		/// </summary>
		public void DrawPopupMessage(Graphics g, int bottom, bool fukidashi)
		{
			GameView gv = GameView.GetInstance();
			GamePad pad = GamePad.GetInstance();

			// メッセージの移動位置を事前に計算する。
			int[] move = new int[popupMessages_.Size()];
			int y = bottom;
			for (int i = 0; i < popupMessages_.Size(); i++)
			{
				object[] arg1 = (object[])popupMessages_.ElementAt(i);
				int[] args = (int[])arg1[1];
				if (args[4] > 0)
				{
					continue;
				}
				int fc = args[0];
				// Index 0 gets 17 pixels and others 15. Animated entries grow over the first 6
				// frames and shrink over the last 6. With length 44, end_time is 56, fc 3 gives h
				// 7 and fc 54 gives 15*3/6 = 7. A counter of 0 or below yields no height and is
				// skipped.
				int end_time = 12 + args[2];

				int height = 15;
				if (i == 0)
				{
					height = 17;
				}
				int h = height;

				if (args[5] == 1)
				{
					if (fc <= 6)
					{
						h = height * fc / 6;
					}
					else if (fc >= end_time - 6 + 1)
					{
						h = height * (end_time - fc + 1) / 6;
					}
				}
				move[i] = h;
				if (h <= 0)
				{
					continue;
				}
				y -= h;
			}

			int translateX = 0;
			if (GamePad.GetInstance().GetMode() == 2)
			{
				translateX += gv.GetSideSoftWidth();
			}

			// ソフトキー出る出ない問題に対応するため、座標取る
			float scale = (gv.GetGameWidth() - gv.GetSideSoftWidth() * 2) / (float)240;
			bool beginScale = pad.GetMode() == 2 && scale < 1;
			if (beginScale)
			{
				int hh = ((int)((21) * (1F - scale))) + 1;
				y += hh;
				g.PushMatrix(Matrix.Scale(scale, scale, 0f, 0f));
				g.BeginLocalCoordination(ref translateX, ref y);
			}
			try
			{
				for (int i = popupMessages_.Size() - 1; 0 <= i; i--)
				{
					object[] view = (object[])popupMessages_.ElementAt(i);
					int[] args = (int[])view[1];
					if (args[4] > 0)
					{
						continue;
					}

					int id = args[1];
					TextLayout tl1 = (TextLayout)view[0];

					// 移動幅が0の時は描画しない
					if (move[i] <= 0)
					{
						continue;
					}

					if (!fukidashi)
					{
						// フキダシは未対応です。
						// 高さ変更分も吹出し自体は変わらない
						int type = 0;
						int htw = 8;
						// サブタイトル描画
						if (id == 1)
						{
							type = 1;
							htw = 30;
						}
						resCom_.DrawSeb(g, translateX, y, 10, type);
						// サブタイトル時はキャラを描画しない
						if (id == 0)
						{
							Character character = characters_[args[6]];
							g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0f, 0f));
							DrawChara(g, 226f, y + 17, 0, 0, character, 0, -1);
							g.PopMatrix();
						}

						tl1.Draw(g, htw + translateX, y + 4);
					}
					y += move[i];
				}
			}
			finally
			{
				if (beginScale)
				{
					g.EndLocalCoordination();
					g.PopMatrix();
				}
			}
		}

		public void DrawPopupMessage(Graphics g, int id, string text, int bottom)
		{
			// Draws one message directly from its arguments, anchored at bottom, independent of
			// the queue.
			resCom_.DrawSebAnchor(g, 0, bottom, 10, 64);
			g.PushFont(10);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString2(text, 6, bottom - 4, 64);
			g.PopFont();
		}

		/// <summary>
		/// fcounterを進め、再生終了したポップアップメッセージを消去します。
		/// </summary>
		public void UpdatePopupMessage()
		{
			// Wait counts down on every call, and the counter advances only after wait reaches 0.
			// An entry with start -1 and length 44 is removed on the 58th counting update, when
			// the counter passes 56.
			for (int i = popupMessages_.Size() - 1; 0 <= i; i--)
			{
				object[] view = (object[])popupMessages_.ElementAt(i);
				int[] args = (int[])view[1];
				if ((--args[4]) > 0)
				{
					continue;
				}

				int fc = args[0];
				args[0] = ++fc;
				int end_time = 12 + args[2];
				if (fc > end_time)
				{
					popupMessages_.RemoveElementAt(i);
				}
			}
		}

		public object[] GetPopupMessage(int key)
		{
			// Returns the live entry most recently added with that key, so editing its int[]
			// changes the display. Key -1 matches messages added without a key.
			for (int i = popupMessages_.Size() - 1; 0 <= i; i--)
			{
				object[] view = (object[])popupMessages_.ElementAt(i);
				int[] args = (int[])view[1];
				if (args[3] == key)
				{
					return view;
				}
			}
			return null;
		}

		public SubForm ExecEvent(int id, string args = null, int[] argi = null)
		{
			// Out-of-range ids return null. Missing args default to save_.strs[0], and each run
			// increments eventNum_[id].
			if (id < 0 || eventData_.Length <= id)
			{
				return null;
			}
			if (args == null && save_ != null)
			{
				args = save_.strs[0];
			}
			EventData ev = eventData_[id];
			if (eventNum_ != null)
			{
				eventNum_[id] = ClampMax(eventNum_[id] + 1, int.MaxValue);
			}
			if (Config.PRINT)
			{
				if (ev.execsScript_ == null || ev.execsScript_.Length == 0)
				{
					Log.Info("ID[" + id + "] のイベントは存在しません", null);
				}
			}
			return ExecuteScript(ev.execsScript_, true, args, argi, 0);
		}

		public bool CheckAlreadyEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return false;
			}
			// True once the event has run at least once.
			return eventNum_[id] > 0;
		}

		public void EndEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return;
			}
			// Sets the run count to exactly 1 and drops pending delayed runs of the event.
			eventNum_[id] = 1;
			RemoveDelayEvent(id);
		}

		public void RemoveDelayEvent(int id)
		{
			if (id < 0 || eventData_.Length <= id)
			{
				return;
			}
			for (int i = delayEvents_.Count - 1; 0 <= i; i--)
			{
				DelayEvent ev = delayEvents_[i];
				if (ev.delayId_ == -1)
				{
					continue;
				}
				// delayId_ packs kind*1000 + eventId. Id 42 is kind 0, event 42 and is removed,
				// while 1042 is kind 1 and is kept.
				int kind = ev.delayId_ / 1000;
				int eventId = ev.delayId_ % 1000;
				if (kind == 0 && eventId == id)
				{
					delayEvents_.RemoveAt(i);
				}
			}
		}

		public void AddDelayScript(int[][] script, string args, int[] argi, int wait)
		{
			// Needs save_ to be set, since it reads save_.ints[8]. The id comes from
			// GetDelayId(script).
			DelayEvent ev = new DelayEvent(GetDelayId(script), 0, wait, -1, save_.ints[8], args, argi, 20);
			delayEvents_.Add(ev);
		}
	}
}
