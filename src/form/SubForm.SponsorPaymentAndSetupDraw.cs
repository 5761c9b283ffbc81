/*
 * Draws two sub-windows: a sponsor fee payment table and the driving view for a car setup run. The
 * payment window lists contracted sponsors with base fee and bonus on page_ 0, or item benefits on
 * page_ 1. It takes each cell value from qlistL1_, increments a matching qlist2_ counter that
 * feeds Graph.Easing, and adds a total row and a command button once select_ has passed every row.
 * The setup window draws the course and car, a list of stat changes from ary4_, the top times,
 * three scrolling number reels and an aura button. Both methods register touch areas as they draw,
 * and TYPE_SETUP_Draw changes human_ and value1_ state on every call.
 */
namespace form {
	using kairo;
	using kairo.unity.ui;
	using kairo.unity.graph;
	using surface;
	using data;
	using main;
	using java.lang;
	using java.util;
	
	/// <summary>
	/// SubFormクラスは追加ウインドウクラス。
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable {
		//ｽﾎﾟﾝｻｰ料の支払い
		private void TYPE_SPONSOR_PAY_Draw(Graphics g) {
			string title = MyFormBase.LT("ｽﾎﾟﾝｻｰ料の支払い");
			data.SponsorData[] sponsor = apdat_.GetContractSponsors();
			
			int height = 162;
			// Each sponsor beyond four adds one 18-pixel row, so six sponsors give 162 + 36 = 198.
			if (sponsor.Length > 4) { height += (sponsor.Length - 4) * 18; }
			int[] box = DrawWindow(g, 232, height, title, 8, 8, 21, 4);
			
			int leftX = box[9] + 5;
			int midX = box[6];
			int rightX = box[7] - 5 - 52 +3;
			int midX2 = rightX - 52;
			// From here midX holds a y coordinate that moves down the header, the rule and each
			// row, while midX2 and rightX mark the column borders.
			midX = box[6] + 6;
			
			g.PushFont(10);
			g.SetColor(Graphics.GetColorOfRGB(60,100,200));
			g.DrawString(MyFormBase.LT("ｽﾎﾟﾝｻｰ"), box[9] + (midX2-box[9])/2, midX+1, 2);
			if (page_ == 0) {
				g.DrawString(MyFormBase.LT("基本料"), midX2 + (rightX-midX2)/2, midX+1, 2);
				g.DrawString(MyFormBase.LT("ﾎﾞｰﾅｽ"), rightX + (box[7]-rightX)/2, midX+1, 2);
			} else {
				g.DrawString(MyFormBase.LT("支給品"), rightX, midX+1, 2);
			}
			
			midX += 14;
			g.SetColor(Graphics.GetColorOfRGB(153,153,153));
			g.DrawLine(box[9]+2, midX, box[7]-3, midX, 1);
			midX += 5;
			
			for (int i=0; i<sponsor.Length; i++) {
				data.SponsorData s = sponsor[i];
				// On page 0 a negative qlistL1_[i][0] hides the sponsor's icon and name, but the
				// row still takes its 18 pixels.
				if (page_==1 || qlistL1_[i][0]>=0) {
					apdat_.resCom_.DrawSeb(g, leftX, midX-2, 8, s.icon_);
					g.SetColor(Graphics.GetColorOfRGB(30,30,30));
					g.DrawString(s.name_, leftX+20, midX+1);
				}
				if (page_==0) {
					int sx=0, sy=0;
					// A negative value leaves the cell empty. Amounts of 10000 or more shift 2
					// pixels right, and the counter incremented here is passed to Graph.Easing,
					// whose result offsets x.
					if (qlistL1_[i][1] >= 0) {
						int mx = box[7] - 5 - 52;
						if (qlistL1_[i][1] >= 10000) { mx+=2; }
						g.SetColor(Graphics.GetColorOfRGB(30,30,30));
						g.DrawString(MyFormBase.YEN(qlistL1_[i][1])	,
							mx+Graph.Easing(-1, 0, 1, qlist2_[i][1]++, 0)+sx,
							midX+1+sy, 4);
					}
					if (qlistL1_[i][2] >= 0) {
						int mx = box[7] - 5;
						if (qlistL1_[i][2] >= 10000) { mx+=2; }
						g.SetColor(30,30,30);
						g.DrawString(MyFormBase.YEN(qlistL1_[i][2])	,
							mx+Graph.Easing(-1, 0, 1, qlist2_[i][2]++, 0), midX+1+sy, 4);
					}
				} else {
					if (s.benefitType_ == 2) {
						// benefitContents_ indexes apdat_.itemData_ directly, and mark 103 is
						// drawn at the right edge when the item's stock is at most benefitValue_.
						data.ItemData toItem = apdat_.itemData_[s.benefitContents_];
						apdat_.DrawIcon(g, midX2 + 4, midX -2, toItem, false);
						g.SetColor(30,30,30);
						g.DrawText(toItem.name_, midX2 + 4 + 18, midX, 47, 0);
						if (toItem.GetStock() <= s.benefitValue_) {
							apdat_.resGame_.DrawSebAnchor(g, box[7]-5, midX+0.5f, 103, 0, 4);
						}
					}
				}
				midX += 18;
			}
			
			int y2a=box[8]-3-18;
			g.SetColor(Graphics.GetColorOfRGB(153,153,153));
			g.DrawLine(midX2, box[6]+2, midX2, box[8]-3, 1);
			if (page_==0) {
				g.DrawLine(rightX, box[6]+2, rightX, y2a, 1);
			}
			g.DrawLine(box[9]+2, y2a, box[7]-3, y2a, 1);
			midX = box[8]-17;
			g.SetColor(Graphics.GetColorOfRGB(60,100,200));
			g.DrawString(MyFormBase.LT("合計"), box[9] + (midX2-box[9])/2, midX+1, 2);
			// qlistL1_ holds one row past the sponsors, with the total in column 0; its easing
			// counter, qlist2_[sponsor.Length][2], moves the total vertically.
			if (page_==1 || qlistL1_[sponsor.Length][0]>=0) {
				g.SetColor(Graphics.GetColorOfRGB(30,30,30));
				g.DrawString(MyFormBase.YEN(qlistL1_[sponsor.Length][0])	,
					midX2 + (box[7] - midX2)/2	,
					midX+1+Graph.Easing(-2, 0, 1, qlist2_[sponsor.Length][2]++, 0)	, 2);
			}
			
			g.PopFont();
			
			if (page_==0) {
				// The command appears only once select_ reaches qlistL1_.Length. On page 0 it
				// reads 次へ when any sponsor has benefitType_ 2, otherwise 受け取る.
				if (select_ >= qlistL1_.Length) {
					int benefitCount=0;
					for (int i=0; i<sponsor.Length; i++) {
						if (sponsor[i].benefitType_==2) { benefitCount++; }
					}
					midX = GetBoxFooterY(box[8]);
					int[] rect=DrawCommand(g, benefitCount>0 ? MyFormBase.LT("次へ") :	MyFormBase.LT("受け取る"), 120,
						midX, 2, true, 10, true);
					GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
				}
			} else {
				if (select_ >= qlistL1_.Length) {
					midX = GetBoxFooterY(box[8]);
					int[] rect=DrawCommand(g, MyFormBase.LT("受け取る"), 120,
						midX, 2, true, 10, true);
					GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
				}
			}
		}
		
		//走行中
		private void TYPE_SETUP_Draw(Graphics g) {
			data.Character driver = human_.driver_;
			int ah = 0;
			// When value3_ is 1 the window is 16 pixels taller.
			if (value3_ == 1) { ah = 16; }
			string label = MyFormBase.LT("<0> 走行中");
			if (entry_.type_ == 4) {
				label = MyFormBase.LT("<0> 練習中");
			}
			int[] box = DrawWindow(g, 218,206+ah, MyFormBase.LT(label, driver.name_), 8, 8, 8, 4);
			int clipX = box[9]+2;
			int clipY = box[6]+2;
			int clipW = box[7]-box[9]-4;
			int clipH = box[8]-box[6]-4;
			// Everything up to ClearClip is kept 2 pixels inside the box.
			g.SetClip(clipX, clipY, clipW, clipH);
			
			//ｺｰｽ
			int lineY = box[8]-140;
			int lineY3 = lineY+12;
			
			int px, py, d;
			int x = carSetup_[10];
			apdat_.mapRace_.DrawViewFactorBegin(g, box[9], box[6], box[7],
				box[8], x, 5, int.MinValue);
			
			int y=lineY3+30+15+carSetup_[1];
			// carSetup_[10] is both the view x given to DrawViewFactorBegin and subtracted from
			// the car's x.
			px = box[7] + carSetup_[0] - carSetup_[10];
			d = 0;
			if (driver.useAuraType_ != 2) { d = 16; }
			// rapid_ is reset and frame_ incremented on every draw, so the car's animation
			// advances once per frame of this window.
			human_.rapid_=0;
			human_.frame_++;
			apdat_.DrawCar(g, px, y, human_,	5,	d);
			
			apdat_.mapRace_.DrawViewFactorEnd(g);
			
			int textSizeB = 8;
			float textX=clipX+4;
			float textY=clipY+4;
			g.PushFont(textSizeB);
			for (int i=0; i<ary4_.Size(); i++) {
				// Each entry is an object array: [0] a SkillData or an int image variant, [1] the
				// label, [2] a percent change. Positive values show cyan with a plus sign,
				// negative ones red, and zero shows nothing.
				object[] si = (object[])ary4_.ElementAt(i);
				
				float sx=textX+80;
				
				data.SkillData skill=null;
				if (si[0] is data.SkillData) { skill = (data.SkillData)si[0]; }
				
				g.SetColor(0,0,0,128);
				g.FillRect(textX-1, textY-1, sx-textX+2, textSizeB+2);
				g.SetColor(255,255,255);
				if (skill!=null) {
					// Icons are scaled by 8/14, about 0.57, to fit the 8-point rows.
					float scale = textSizeB/14.0f;
					g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
					apdat_.DrawIcon(g, textX, textY, skill);
					g.PopMatrix();
				}
				if (si[0] is int) {
					float scale = textSizeB/14.0f;
					g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
					apdat_.resCom_.DrawSeb(g, textX, textY, 160, (int)si[0]);
					g.PopMatrix();
				}
				g.DrawString((string) si[1], textX+10, textY);
				int val = (int) si[2];
				if (val >0) {
					g.SetColor(0,255,255);
					g.DrawString("+"+val+"%", sx, textY, 4);
				} else if (val <0) {
					g.SetColor(255, 90, 90);
					g.DrawString(val+"%", sx, textY, 4);
				}
				textY += textSizeB+2.5f;
			}
			
			
			g.PopFont();
			
			if (page_==4) {
				int y3=-1;
				if (mode_==0) {
					y3=4;
				} else if (mode_==1) {
					y3=2;
				} else if (mode_==2) {
					y3=3;
				} else if (mode_==3) {
					y3=5;
				}
				// mode_ 0 to 3 selects the balloon variant; a fuelSpeckRatio_ below 100 replaces
				// it with 42, and any other mode_ leaves -1.
				if (human_.fuelSpeckRatio_ < 100) { y3 = 42; }
				apdat_.DrawFukidashi(g, px, y - 30 - human_.car_.GetData().fukiHeight_, y3, 1, 1);
			}
			// This balloon shows on page 0 only for frame_ 13 through 41.
			if (driver.useAuraType_ == 2 &&	 page_==0 &&
				12 < frame_ && frame_ < 42) {
				apdat_.DrawFukidashi(g, px, y - 30 - human_.car_.GetData().fukiHeight_, 21, 1, 1);
			}
			
			//ﾄｯﾌﾟﾀｲﾑ
			if (entry_.type_!=4) {
				if (page_==4 && frame_>20) {
					int y3 = lineY3+30+15+carSetup_[9];
					g.SetColor(Graphics.GetColorOfRGB(255,255,255));
					g.DrawStringBold(apdat_.GetTimeString(result_), 120	,
						y3-23 ,
						Graphics.GetColorOfRGB(0,0,255), 2);
				}
				g.SetColor(Graphics.GetColorOfRGB(255,255,255));
				g.DrawStringBold(MyFormBase.LT("ﾄｯﾌﾟﾀｲﾑ"), box[7]-5-56	,
					box[6]+5 ,
					Graphics.GetColorOfRGB(60,100,200), 4);
				string str="--:--:--";
				// An arg3_ of -1 shows dashes instead of a time.
				if (arg3_ != -1) { str = apdat_.GetTimeString(arg3_); }
				g.SetColor(Graphics.GetColorOfRGB(255,255,255));
				g.DrawStringBold(str, box[7]-5	,
					box[6]+5 ,
					Graphics.GetColorOfRGB(30,30,30), 4);
			}
			
			g.ClearClip();
			
			apdat_.resCom_.DrawSeb(g, box[9]+2, box[6]+2, 2, 4);
			apdat_.resCom_.DrawSeb(g, box[7]-4, box[6]+2, 2, 5);
			
			value1_+=13-0;
			
			int eligibleX = box[9] + (box[7]-box[9])/2 - 40;
			// value1_ grows by 13 per frame. Past eligibleX, value2_ takes the overshoot, but only
			// while page_ is below 4 or frame_ below 10.
			if (eligibleX < value1_) {
				if (page_<4 || frame_ < 10) {
					value2_ = value1_ - eligibleX;
				}
			}
			
			{
				// The reels are drawn under a 0.5 scale, which is why the image 34 sizes are
				// halved.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
				int w = apdat_.resRace_.seb[34].GetBoundingRect()[2]/2;
				int h = apdat_.resRace_.seb[34].GetBoundingRect()[3]/2;
				int x3 = 120 - w/2;
				int y2 = box[8] - h - 5;
				apdat_.resRace_.DrawSeb(g, x3, y2, 34);
				x = x3+16;
				int y3=y2+22;
				int w2=52;
				int h2=44;
				int[] list = {1,2,3};
				for (int j=0; j<list.Length; j++) {
					px=x+31*j;
					py=y3;
					int gh=22;
					g.PushClip(px, py, w2, h2);
					// qlist3_[j][0] % 100 is the reel's scroll in percent of the 22-pixel glyph
					// height; 150 gives 50, an 11-pixel shift. qlist2_[j][0..2] are drawn one step
					// above, at and below.
					d = y3+h2/4-gh/2-qlist3_[j][0]%100*gh/100;
					for (int k=0; k<3; k++) {
						int dd = d+(k-1)*gh;
						int wh = main.Util.GetNumFigures(qlist2_[j][k]);
						// Numbers of three or more digits are squeezed to 0.8 width.
						if (wh >= 3) {
							g.PushMatrix(Matrix.ScaleTemporary(0.8f, 1, 0, 0));
						}
						apdat_.DrawNumImage(g, 119, qlist2_[j][k], px+w2/2/2, dd+gh/2, 0, 34);
						if (wh >= 3) {
							g.PopMatrix();
						}
					}
					g.PopClip();
					apdat_.resRace_.DrawSeb(g, px, py, 35);
				}
				g.PopMatrix();
				for (int i=0; i<list.Length; i++) {
					px = x+31*i;
					py = y3;
					// Mark 64 appears under reel i once qlist3_[i][1] reaches 3 and
					// save_.ints[41+i] is above 0 but below list1_[i].
					if (qlist3_[i][1]>=3 && apdat_.save_.ints[41+i]>0 &&	apdat_.save_.ints[41+i]<list1_[i]) {
						apdat_.resCom_.DrawSebAnchor(g, px+w2/2/2, y2+h-10, 64, 0, 2);
					}
				}
			}
			
			if (page_==4 && frame_ > 20) {
				int r = frame_-20;
				// With r = frame_ - 20 the mark is shown while r / 12 is even, so it blinks in
				// 12-frame phases.
				if (r /12%2==0) {
					apdat_.resCom_.DrawSeb(g, box[1]-12, box[2]-8, 5, 2);
				}
			}
			
			surface.GameView.AddTouch(4);
			
			//「ｵｰﾗを使って能力ｱｯﾌﾟ」
			if (driver.auraLevel_!=-1) {
				// The aura button shows while page_ is below 3, or during the first 10 frames of
				// page 3.
				if (page_ < 3 || (page_==3 && frame_<10)) {
					string str3 = MyFormBase.LT("オーラを使って性能アップ!!");
					int w = g.StringWidth(str3)+10;
					textX = 120 - w/2;
					textY = box[2]+3;
					// The touch state is read before drawing. While it is set, a second pass
					// repeats the button under PushRenderMode(1, 128, 255) with no text.
					bool touch = view_.CheckTouch(3, 1310720);
					int[] sprite = apdat_.resRace_.seb[64].GetSprite(1, 0);
					for (int j=0; j<2; j++) {
						if (j==1 && !touch) { break; }
						if (j==1) {
							g.PushRenderMode(1, 128, 255);
						}
						apdat_.resRace_.DrawSebAnchor(g,  textX, textY, 64, 0,	4);
						
						// The middle of the button is tiled with pieces of sprite width sprite[4],
						// and ClampMax limits each piece by the width still left.
						for (int i=0; i<w;) {
							int w2 = main.AppData.ClampMax(sprite[4],  w-i);
							g.DrawImage(apdat_.resRace_.img[sprite[1]], textX+i, textY,
								sprite[2], sprite[3],	w2, sprite[5]);
							i+=w2;
						}
						
						apdat_.resRace_.DrawSebAnchor(g,  textX+w, textY, 64, 2,	1);
						
						if (j==1) {
							g.PopRenderMode();
						}
						
						g.SetColor(255,255,0);
						if (j==0) {
							main.Util.DrawStringShadow(g,  str3, 120, textY+4, 
							Graphics.GetColorOfRGB(0,0,0),	2);
						}
					}
					surface.GameView.AddTouch(g, 3, (int)textX, (int)textY, w, sprite[5],
						1310720, kairo.unity.surface.TouchOption.Create(1024).Keys(33554432));
				}
			}
		}
	}
}
