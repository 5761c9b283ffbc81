/*
 * Draws the bodies of two SubForm dialogs, chosen by which method the caller invokes. The nitro
 * method derives the team's remaining stock from the pending car amount value1_. It shows stock
 * and car amount in two gauges and registers touch areas for minus, plus, a drag slider and a
 * confirm command. The design method builds a scene from type_ (100, 102 or 104), places the
 * character or the scrolling test-drive car, then draws spec values from qlist1_, floating marks
 * from ary1_, an attempt counter and a completion icon once switch1_ is set. Both methods only
 * read fields, apart from advancing one sprite's frame.
 */
namespace form
{
	using data;
	using game;
	using game.paint;
	using java.lang;
	using java.util;
	using kairo.unity;
	using kairo.unity.graph;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using main;
	using surface;

	public partial class SubForm : MyFormBase, JRunnable
	{
		private void TYPE_NITRO_CHARGE_Draw(Graphics g)
		{
			int[] window = base.DrawWindow(g, 186, 206, MyFormBase.LT("ナイトロの補充"), 8, 24, 21, 4);
			int left = window[9] + 10;
			int textY = base.GetBoxHeaderY(window[6]);
			textY = base.GetBoxHeaderY(window[6]);
			g.SetColor(60, 100, 200);
			g.DrawString(this.car_.name_, 120f, (float)textY, 2);
			textY = window[6] + 12;
			int centerX = window[9] + window[10] / 2;
			int baseY = window[8] - 45 - 10;
			int gaugeY = baseY - 30;
			int carX = centerX - 35;
			// Stock shown is the stock minus the pending change: stock 50, car nitro_ 10, value1_
			// 25 gives 50 - 15 = 35; lowering value1_ to 5 gives 55, so withdrawing shows a refill
			// of stock.
			int nitroLeft = base.apdat_.GetNitro() - (this.value1_ - this.car_.nitro_);
			int tankWidth = base.apdat_.resGame_.seb[93].GetBoundingRect()[2];
			base.apdat_.resGame_.DrawSebAnchor(g, (float)centerX, (float)baseY, 93, 0, 66);
			base.apdat_.DrawTankGauge(g, centerX - tankWidth / 2 - 3, baseY - 28, nitroLeft, base.apdat_.GetNitroMax(), 207);
			carX = centerX + 35;
			base.apdat_.DrawCar(g, (float)carX, (float)(baseY - 15), new PaintCar(this.car_, 3, 0, 0, 0), 0, -1);
			int nitroTankNum = this.car_.GetNitroTankNum();
			base.apdat_.DrawNitroTank(g, 122f, (float)(baseY - 10), this.car_, 1, this.value1_, 2, 11f);
			// One scale serves both gauges, sized for the larger maximum: a 5-digit maximum gives
			// 50/70 ≈ 0.71, while 3 or fewer digits give more than 1 and are capped at 1.
			int maxNitro = AppData.ClampMin(base.apdat_.GetNitroMax(), this.car_.GetNitroMax());
			int numFigures = Util.GetNumFigures((long)maxNitro);
			float numScale = AppData.ClampMax(50f / (float)(numFigures * 14), 1f);
			// Pass 0 draws the team stock left of centre; pass 1 draws the car's pending amount on
			// the right.
			for (int i = 0; i < 2; i++)
			{
				int gaugeX = centerX;
				int amount = 0;
				int capacity = 0;
				if (i == 0)
				{
					gaugeX -= 35;
					amount = nitroLeft;
					capacity = base.apdat_.GetNitroMax();
				}
				else
				{
					gaugeX += 35;
					amount = this.value1_;
					capacity = this.car_.GetNitroMax();
				}
				gaugeY = baseY - 37;
				base.apdat_.resGame_.DrawSeb(g, (float)gaugeX, (float)gaugeY, 95, 0);
				int[] sprite = base.apdat_.resGame_.seb[95].GetSprite(1 + i, 0);
				int fillHeight = 0;
				// A zero amount leaves fillHeight at 0, so Easing is never called with amount - 1
				// = -1.
				if (amount > 0)
				{
					fillHeight = Graph.Easing(1, sprite[5], capacity - 1, amount - 1, 0);
				}
				// Shifting both the destination y and the source y down by sprite[5] - fillHeight
				// draws only the bottom rows of the fill image, so the gauge fills upward.
				g.DrawImage(base.apdat_.resGame_.img[sprite[1]], (float)(gaugeX + sprite[6]), (float)(gaugeY + sprite[7] + sprite[5] - fillHeight), sprite[2], sprite[3] + sprite[5] - fillHeight, sprite[4], fillHeight);
				// The scale is anchored at 0,0 and must be popped right after the number, or it
				// would shrink everything drawn later.
				g.PushMatrix(Matrix.ScaleTemporary(numScale, numScale, 0f, 0f));
				// The displayed amount is converted into the unit of itemData_[4] before drawing.
				base.apdat_.DrawNumImage(g, 120, AppData.ChangeMeasurementSystem((long)amount, base.apdat_.itemData_[4].unit_), (float)gaugeX - 0.5f, (float)gaugeY - 36f + 8.5f, 0, 34);
				g.PopMatrix();
			}
			int minusX = centerX - 70;
			int plusX = centerX + 70;
			baseY = window[8] - 30 - 10;
			GameView.AddTouch(g, 21, minusX - 8, baseY - 6, 30, 24, 131072, TouchOption.Create().ExtendValues(65552L));
			GameView.AddTouch(g, 20, plusX - 20, baseY - 6, 30, 24, 131072, TouchOption.Create().ExtendValues(65554L));
			// The slider spans the gap between the two buttons, starting 25 right of minus and
			// ending 25 left of plus. Its step count is the car's maximum + 1, and it carries the
			// car's current nitro, its maximum and the team stock.
			GameView.AddTouch(g, 41, minusX + 25, baseY - 6, plusX - minusX - 50, 24, 1703936, TouchOption.Drag(g.GetOriginX() + minusX + 25, g.GetOriginY(), plusX - minusX - 50, 0, this.car_.GetNitroMax() + 1, 0).Flag(4).ExtendValues(131072).Arg(this.car_.nitro_, this.car_.GetNitroMax(), base.apdat_.GetNitro()));
			textY = window[8] - 22;
			if (this.value1_ > 0)
			{
				// Integer percentage of tank capacity, capped at 100: value1_ 30 with capacity 40
				// gives 75; only exactly 100 gets the emphatic suffix.
				int percent = AppData.ClampMax(this.value1_ * 100 / this.car_.GetNitroTankCapacity(), 100);
				g.SetColor(60, 100, 200);
				g.DrawString(MyFormBase.LT("加速力"), 120f, (float)textY, 4);
				g.SetColor(30, 30, 30);
				if (percent < 100)
				{
					g.DrawString(percent + "%", 125f, (float)textY);
				}
				else
				{
					g.DrawString(percent + "%!!", 125f, (float)textY);
				}
			}
			textY = base.GetBoxFooterY(window[8]);
			g.SetColor(30, 30, 30);
			// An unchanged amount greys the label, disables the command and registers no confirm
			// touch, so a no-op cannot be confirmed.
			if (this.value1_ == this.car_.nitro_)
			{
				g.SetColor(128, 128, 128);
			}
			string label = MyFormBase.LT("補充する");
			// The label switches to the withdraw wording only when the pending amount is below the
			// car's current nitro.
			if (this.value1_ < this.car_.nitro_)
			{
				label = MyFormBase.LT("回収する");
			}
			int[] command = base.DrawCommand(g, label, 120, textY, 2, this.value1_ != this.car_.nitro_, 10, false);
			if (this.value1_ != this.car_.nitro_)
			{
				GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 131073, TouchOption.Create().Margin(31, 31, 5, 18));
			}
		}

		private void TYPE_DESIGN_Draw(Graphics g)
		{
			int[] window = base.DrawWindow(g, 218, 152, MyFormBase.LT("<0>さん", this.chara_.name_), 8, 24, 21, 4);
			int left = window[9] + 10;
			int textY = base.GetBoxHeaderY(window[6]);
			textY = base.GetBoxHeaderY(window[6]);
			g.SetColor(60, 100, 200);
			if (this.type_ == 100)
			{
				g.DrawString(MyFormBase.LT("車体設計中"), 120f, (float)textY, 2);
			}
			else if (this.type_ == 102)
			{
				g.DrawString(MyFormBase.LT("風洞実験中"), 120f, (float)textY, 2);
			}
			else if (this.type_ == 104)
			{
				g.DrawString(MyFormBase.LT("テスト走行中"), 120f, (float)textY, 2);
			}
			textY = window[6] + 12;
			int viewW = 82;
			int viewH = 64;
			int viewX = window[9] + 10;
			int viewY = window[8] - 23 + 10 - viewH;
			int charaX = 0;
			int charaY = 0;
			int effectY = 0;
			if (this.type_ == 100)
			{
				charaX = viewX + 43 + 5;
				charaY = viewY + 39;
				effectY = charaY;
				int direction = 39;
				int iconID = 1;
				// list2_[0] is the phase and list2_[1] the step within it; together they pick the
				// character icon.
				int phase = this.list2_[0];
				int step = this.list2_[1];
				switch (phase)
				{
				case 0:
					if (step < 4)
					{
						iconID = 0;
					}
					break;
				case 2:
				{
					// threshold = list1_[6] / 2 - 1 limited to 0..1: list1_[6] = 4 gives 1, so
					// steps 0 and 1 use icon 3; list1_[6] = 1 gives -1, clamped to 0.
					int threshold = AppData.Clamp(this.list1_[6] / 2 - 1, 0, 1);
					if (step <= threshold)
					{
						iconID = 3;
					}
					break;
				}
				case 99:
					iconID = 0;
					break;
				}
				base.apdat_.resDevCar_.DrawSeb(g, (float)viewX, (float)viewY, 0, 0);
				base.apdat_.resDevCar_.DrawSeb(g, (float)viewX, (float)viewY, 4);
				base.apdat_.DrawChara(g, charaX, charaY, 39, iconID, this.chara_, 0, -1);
			}
			else if (this.type_ == 102)
			{
				charaX = viewX + 18 + 5;
				charaY = viewY + 61;
				effectY = charaY;
				int direction = 38;
				int iconID = 2;
				int phase = this.list2_[0];
				int step = this.list2_[1];
				switch (phase)
				{
				case 0:
					if (step < 4)
					{
						iconID = 0;
					}
					break;
				case 2:
				{
					int threshold = AppData.Clamp(this.list1_[6] / 2 - 1, 0, 1);
					if (step <= threshold)
					{
						iconID = 1;
					}
					break;
				}
				case 99:
					iconID = 0;
					break;
				}
				int windFrame = 0;
				// The wind animation runs only in active phases, cycling frames 1 to 3 and
				// changing every second loop tick.
				if (phase != 0 && phase != 99)
				{
					windFrame = 1 + (int)((this.loopCounter_ / 2 % 3));
				}
				base.apdat_.resDevCar_.DrawSeb(g, (float)viewX, (float)viewY, 1, windFrame);
				base.apdat_.resDevCar_.DrawSeb(g, (float)viewX, (float)viewY, 4);
				base.apdat_.DrawChara(g, charaX, charaY, 38, iconID, this.chara_, 0, -1);
			}
			else if (this.type_ == 104)
			{
				charaX = viewX + viewW / 2 + 5;
				// list1_[11] moves the car vertically, while effectY stays fixed so marks do not
				// follow it.
				charaY = viewY + viewH - 2 - 10 + this.list1_[11];
				effectY = viewY + viewH - 2 - 10 - 5;
				g.SetColor(98, 237, 253);
				g.FillRect((float)viewX, (float)viewY, (float)viewW, (float)viewH);
				game.paint.PaintCar paintCar = new game.paint.PaintCar(this.car_, 5, 0, 0, 0);
				int phase = this.list2_[0];
				int step = this.list2_[1];
				if (this.list1_[12] > 0)
				{
					// Higher list1_[12] speeds the car's loop: 16 gives loopCounter_ × 3.
					paintCar.SetLoop(this.loopCounter_ * (1 + this.list1_[12] / 8));
				}
				g.SetClip((float)viewX, (float)viewY, (float)viewW, (float)viewH);
				int[] boundingRect = base.apdat_.resDevCar_.seb[2].GetBoundingRect();
				// Tiling starts one tile left of the view, offset by list1_[10] modulo the tile
				// width: width 40 and list1_[10] = 95 start at viewX - 55, so tiles cover the
				// whole view as it scrolls.
				int startX = viewX - boundingRect[2] - this.list1_[10] % boundingRect[2];
				for (int tileX = startX; tileX < viewX + viewW; tileX += boundingRect[2])
				{
					base.apdat_.resDevCar_.DrawSeb(g, (float)tileX, (float)viewY, 2, 0);
				}
				bool carDrawn = false;
				// The extra iteration with a null effect ensures the car is drawn even when no
				// effect's effect[1] reaches list1_[11]. Otherwise the car is drawn just before
				// the first such effect in list order.
				for (int index = 0; index < this.ary2_.Size() + 1; index++)
				{
					int[] effect = null;
					if (index < this.ary2_.Size())
					{
						effect = (int[])this.ary2_.ElementAt(index);
					}
					if (!carDrawn && (effect == null || this.list1_[11] <= effect[1]))
					{
						base.apdat_.DrawCar(g, (float)charaX, (float)charaY, paintCar, new game.paint.PaintChara(this.chara_, -1, -1, 0, -1), 0, -1);
						// At list1_[12] of 10 or more, an extra four-frame overlay animates beside
						// the car.
						if (this.list1_[12] >= 10)
						{
							base.apdat_.resDevCar_.DrawSeb(g, (float)(charaX - 15), (float)(charaY - 22), 3, (int)((this.loopCounter_ / 2 % 4)));
						}
						carDrawn = true;
					}
					if (effect == null)
					{
						break;
					}
					// Effects sit at an offset from the car and scroll left with list1_[10], like
					// the ground.
					int effectX = charaX + effect[0] - this.list1_[10];
					int groundY = viewY + viewH - 2 - 10 + effect[1];
					// Frame effect[3] / 2 is capped at the sprite's last frame, so old effects
					// hold their final image.
					int effectFrame = AppData.ClampMax(effect[3] / 2, base.apdat_.resDevCar_.seb[5].GetMaxFrame() - 1);
					base.apdat_.resDevCar_.DrawSeb(g, (float)effectX, (float)groundY, 5, effectFrame);
				}
				// The clip is cleared before the frame overlay, which may extend past the view.
				g.ClearClip();
				base.apdat_.resDevCar_.DrawSeb(g, (float)viewX, (float)viewY, 4);
			}
			int specX = viewX + viewW + 10;
			int specY = window[8] - 23 - 12;
			for (int j = 0; j < CarData.DESIGNSPECKS.Length; j++)
			{
				int spec = CarData.DESIGNSPECKS[j];
				int animOffset = 0;
				// A nonzero qlist1_[spec][1] is a 1-based index into DESIGN_PARAM_ANIM that
				// offsets the spec icon vertically.
				if (this.qlist1_[spec][1] != 0)
				{
					animOffset = DESIGN_PARAM_ANIM[this.qlist1_[spec][1] - 1];
				}
				// Spec columns are evenly divided between specX and 10 left of the window's right
				// edge.
				int[] evenlyDivisionArea = base.apdat_.GetEvenlyDivisionArea(specX, window[7] - 10, 0, j, CarData.DESIGNSPECKS.Length, true);
				base.apdat_.DrawNumImage(g, 57, (long)this.qlist1_[spec][0], (float)evenlyDivisionArea[2], (float)specY, 0, 2);
				base.apdat_.resDevCar_.DrawSebAnchor(g, (float)evenlyDivisionArea[2], (float)(specY - 23 + animOffset), 6, j, 2);
				g.PushFont(8);
				g.SetColor(60, 100, 200);
				g.DrawString(CarData.SPECKNAMES[spec], (float)evenlyDivisionArea[2], (float)(specY + 14), 2);
				g.PopFont();
			}
			// Clipping from just below the header hides marks that rise above it.
			g.SetClip(0f, (float)(window[6] + 1), 240f, 240f);
			for (int l = 0; l < this.ary1_.Size(); l++)
			{
				int[] mark = (int[])this.ary1_.ElementAt(l);
				int markFrame = 0;
				if (mark[0] == 2)
				{
					markFrame = 1;
				}
				else if (mark[0] == 3)
				{
					markFrame = 2;
				}
				int markX = 0;
				int markY = 0;
				// A mark with mark[3] == 1 floats above the character, higher in the wind tunnel.
				// Any other mark sits over the spec column whose id matches mark[0].
				if (mark[3] == 1)
				{
					int lift = 20;
					if (this.type_ == 102)
					{
						lift = 30;
					}
					markX = charaX;
					markY = effectY - lift + mark[1];
					g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f, 0f, 0f));
					base.apdat_.resDevCar_.DrawSebAnchor(g, (float)markX, (float)markY, 6, markFrame, 66);
					g.PopMatrix();
				}
				else
				{
					int[] evenlyDivisionArea = base.apdat_.GetEvenlyDivisionArea(specX, window[7] - 10, 0, Util.Search(CarData.DESIGNSPECKS, mark[0], 0, -1), CarData.DESIGNSPECKS.Length, true);
					markX = evenlyDivisionArea[2];
					markY = specY - 23 + mark[1];
					base.apdat_.resDevCar_.DrawSebAnchor(g, (float)markX, (float)markY, 6, markFrame, 2);
				}
			}
			g.ClearClip();
			string text = string.Empty;
			// The attempt number appears only from the second attempt, and completion replaces it.
			if (this.list1_[0] >= 2)
			{
				text = MyFormBase.LT("<0>回目", (long)this.list1_[0]);
			}
			if (this.switch1_)
			{
				text = MyFormBase.LT("完了");
			}
			g.SetColor(60, 100, 200);
			g.DrawString(text, (float)(specX + (window[7] - 10 - specX) / 2), (float)(specY - 48 + 4), 2);
			textY = base.GetBoxFooterY(window[8]);
			if (this.text_ != null)
			{
				g.SetColor(30, 30, 30);
				g.DrawString(this.text_, 120f, (float)textY, 2);
			}
			if (this.switch1_)
			{
				// On completion the icon is drawn near the window's right edge, its sprite frame
				// advanced, and touch id 2 registered without a rectangle, the same id the nitro
				// dialog's confirm command uses.
				base.apdat_.resCom_.DrawSeb(g, (float)(window[7] - 5), (float)(window[2] - 3), 4);
				base.apdat_.resCom_.seb[4].Frame();
				GameView.AddTouch(2);
			}
		}
	}
}
