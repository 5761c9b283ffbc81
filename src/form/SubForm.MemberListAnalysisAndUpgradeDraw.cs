/*
 * Draws three dialog variants of SubForm each frame: a scrollable character list used for members,
 * hires, mechanic training and reassignment, the machine-analysis result, and the upgrade-complete
 * notice. Each routine lays out a window with DrawWindow or apdat_.DrawWindow and paints into the
 * rectangle it returns, indexed by Row constants. It also registers touch regions through
 * surface.GameView.AddTouch, so the draw pass defines what can be tapped. Several animations
 * depend on frame_ and loopCounter_. The upgrade notice increments frame_ itself, and the training
 * view turns ary3_ requests into flight entries while drawing.
 */
using UnityEngine;

using KairoLibrary;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.ui;

using game;
using game.paint;
using data;
using main;
using surface;

using System;
using java.util;
using Graphics = kairo.unity.ui.Graphics;
using Matrix = kairo.unity.ui.Matrix;
using AppData = main.AppData;
namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable
{
	#region Draw
	/// <summary>
	/// Renders the list for several type_ values; list1_ holds one entry per row, either an index
	/// into apdat_.characters_ or a negative code for an action or section-header row.
	/// </summary>
	private void TYPE_MEMBERLIST_Draw(Graphics g)
	{
		int width		= 218;
		int height		= 196;
		int gap1 		= 8;
		int lines		= 7;
		string title	= string.Empty;
		// The title, and below that the window size and header gap, depend only on type_; the
		// column layout depends on the current tab.
		if (type_ == TYPE_MEMBERLIST || type_ == TYPE_GROUPINFO) {
			title	= LT("ｸﾞﾙｰﾌﾟﾒﾝﾊﾞｰ");
		} else if (type_ == TYPE_MEC_TRAINING_MEMBER) {
			title	= LT("教育するﾒｶﾆｯｸの登録");
		} else if (type_ == TYPE_ASSIGN_CHANGE) {
			title	= LT("人事異動");
		} else {
			title	= LT("契約可能な人材");
		}
		// Training mode adds 22 px of height for the slot strip drawn above the footer.
		if (type_ == TYPE_GROUPINFO) { width = 218; height = 186; }
		else if (type_ == TYPE_MEC_TRAINING_MEMBER) { height += 22; gap1 = 21; }
		else { gap1 = 21; }
		
		// In group-info mode the window's pages are the groups and value1_ is the current one;
		// otherwise pages are tabs_ and page_.
		int cp			= page_;
		int ctab		= tabs_.Length;
		if(type_ == TYPE_GROUPINFO) {
			ctab		= apdat_.groups_.Length;
			cp			= value1_;
		}
		// rm is the window rectangle; all later coordinates derive from its XL/XH/YH/YE entries.
		int[] rm		= DrawWindow(g, width, height, title, 8, 24, gap1, 4, cp, ctab, 0, 0);
		int x			= rm[Row.DRAWWINDOW_XL] + 10;
		int y			= GetBoxHeaderY(rm[Row.DRAWWINDOW_YH]);
		
		// tabs_[page_] is read in every mode, so tabs_ must be non-empty even in group-info mode.
		int tab			= tabs_[page_];
		if(type_ == TYPE_GROUPINFO) {
			DrawScroll(g, rm, 2, 1, 0, 131072);
		} else {
			int len			= list1_.Length;
			// With lines = 7, a 6-entry list that starts with a header row (code <= -10) reports
			// only 5 scrollable items.
			if (list1_.Length+1 == lines && list1_[0] <= -10) {
				len--;
			}
			DrawScroll(g, rm, len, lines, 0, 131072);
		}
		y				= GetBoxHeaderY(rm[Row.DRAWWINDOW_YH]);
		apdat_.resCom_.DrawSebAnchor(g, x+20, y+1, 50, 0, 4);
		g.SetColor(Graphics.GetColorOfRGB(0, 100, 200));
		if (tab == 0) {
			g.DrawString(LT("名前"), x+21, y);
		} else if (tab == 1) {
			g.PushFont(10);
			int[] ss		= data.Character.MAIN_STATUS;
			for (int i=0;i<ss.Length;i++) {
				int st		= ss[i];
				// Status columns are right-aligned 24 px apart from XH-10; with three statuses the
				// first sits at XH-58, and the row values below use the same positions.
				int xx		= rm[Row.DRAWWINDOW_XH]-10 - (ss.Length-i-1)*24;
				if (!MyFormBase.Jp() && i==0) xx-=4;
				g.DrawString(data.Character.STATUSNAME[st], xx-5, y+1, 2);
			}
			g.PopFont();
		} else if (tab == 2) {
			g.DrawString(LT("名前"), x+21, y);
			g.DrawString(LT("現在"), rm[Row.DRAWWINDOW_XH]-21, y, 4);
			apdat_.resCom_.DrawSeb(g, rm[Row.DRAWWINDOW_XH]-24, y-2, 8);
		} else if (tab == 3) {
			g.DrawString(LT("名前"), x+21, y);
			if (arg1_ == 0 || arg1_ == 1) {
				g.DrawString(LT("契約金"), rm[Row.DRAWWINDOW_XH]-10, y, 4);
			}
		} else if (tab == 4) {
			g.DrawString(LT("名前"), x+21, y);
			g.DrawString(LT("費用"), rm[Row.DRAWWINDOW_XH]-10, y, 4);
		} else if (tab == 5 || tab == 6) {
			g.DrawString(LT("スキル"), x+21, y);
		} else if (tab == 7) {
			int xx	= x+21;
			g.SetColor(0, 100, 200);
			g.DrawText(LT("配属先をタッチ!!"), xx, y, rm[Row.DRAWWINDOW_XH] - 10 - xx, 2);
		}
		// Rows start 6 px under the header band, with 4 px more in group-info mode.
		y					= rm[Row.DRAWWINDOW_YH] + 6;
		if(type_ == TYPE_GROUPINFO) y += 4;
		
		if(list1_.Length == 0) {
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			if(type_ == TYPE_OFFERLIST) g.DrawString(LT("応募が一件もありません"), 120, y+4, 2);
		}
		
		// In group-info mode the list is not scrolled, select_ is compared one lower, and touch
		// IDs are one higher, so select_ 1 matches row 0.
		int	listMin		= scrollValue_;
		int listSelect	= select_;
		int add			= 0;
		if(type_ == TYPE_GROUPINFO) {
			listMin		= 0;
			listSelect --;
			add			= 1;
		}
		int ydef		= y;
		// The loop covers at most `lines` rows from scrollValue_ and stops at the end of list1_.
		for(int i=listMin; i < (scrollValue_+lines); i++) {
			if(i >= list1_.Length) break;
			int nameX		= x+21;
			int nameW		= 88;
			int maxX		= rm[Row.DRAWWINDOW_XH]-10;
			
			// On the assignment tab the row's highlight and touch area end at the name column,
			// leaving the group icons to the right free for their own touches.
			if(tab == 7) {
				maxX		= nameX + nameW;
			}
			
			// The highlight is skipped for header rows and when select2_ is non-zero, meaning
			// focus is on the bottom command.
			if (listSelect == i && list1_[listSelect] > -10 && select2_==0) {
				g.SetColor(AppData.COLOR_SELECT_BG);
				g.FillRect(x-1, y-1, maxX-x+2, 14);
			}
			// Each visible row, header or not, registers a touch whose ID ORs 131072 with the row
			// index plus the group-info offset.
			kairo.unity.surface.TouchOption option	= kairo.unity.surface.TouchOption.Create().ExtendValues(1376256);
			if (list1_[i] > -10) {
				surface.GameView.AddTouch(g, 11, x-1, y-1, maxX-x+2, 14, 131072 | (i+add), option);
			} else {
				surface.GameView.AddTouch(g, 11, x-1, y-1, maxX-x+2, 14, 131072 | (i+add), option);
			}
			
			int select		= list1_[i];
			// -1 and -2 are action rows drawn as blue text; any other negative code becomes a
			// header band.
			if (select < 0) {
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
				if (select == -1) {
					g.DrawString(LT("ﾄﾞﾗｲﾊﾞｰと契約する"), rm[Row.DRAWWINDOW_XL]+30, y);
				} else if (select == -2) {
					g.DrawString(LT("ﾒｶﾆｯｸを雇用する"), rm[Row.DRAWWINDOW_XL]+30, y);
				} else {
					int xx	= rm[Row.DRAWWINDOW_XL]+2+5;
					int xw	= rm[Row.DRAWWINDOW_XH]-2-5;
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 200));
					g.FillRect(xx, y-2, xw-xx, 16);
					g.SetColor(Graphics.GetColorOfRGB(0, 100, 200));
					// Codes -10..-14 label the driver section, -15..-19 the mechanic section, and
					// -100..-102 the group section.
					if (select <= -10 && select > -15) {
						g.DrawString(LT("ﾄﾞﾗｲﾊﾞｰ"), rm[Row.DRAWWINDOW_XL]+30, y);
					} else if (select <= -15 && select > -20) {
						g.DrawString(LT("ﾒｶﾆｯｸ"), rm[Row.DRAWWINDOW_XL]+30, y);
					} else if(select == -100 || select == -101 || select == -102) {
						g.DrawString(LT("ｸﾞﾙｰﾌﾟ"), rm[Row.DRAWWINDOW_XL]+30, y);
					}
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
					g.DrawLine(xx, y+14, xw-1, y+14, 1); 
					// The group index comes from the code's distance into its block of five: -12
					// gives 12%5-1 = 1, and -10 or -15 give -1, so no icon. Group codes map
					// directly to 0, 1 and 2.
					int no	= (-select)%5-1;
					if (select == -100) no = 0;
					if (select == -101) no = 1;
					if (select == -102) no = 2;
					// The group icon appears only when there is more than one group; each team
					// color owns three consecutive frames, hence color_*3+no.
					if (no >= 0 && apdat_.groups_.Length>1) {
						apdat_.resGame_.DrawSeb(g, xw-14, y-2, 30, apdat_.teamData_[0].color_*3+no);
					}
				}
			} else {
				// Non-negative codes index apdat_.characters_ directly; every row gets a portrait
				// and a level number before the tab-specific columns.
				Character ch	= apdat_.characters_[select];
				apdat_.DrawChara(g, x+7, y+12, 0, 2, ch, 0, -1);
				apdat_.DrawNumImage(g, AppData.FONT_TYPE_M, (ch.level_), x+20, y+1, 2, 4);
				g.PushFont(10);
				int yy			= y+1;
				if(tab == 0) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawText(ch.name_, nameX, yy, nameW, 0);
					// Characters with flag 4 also show their remaining contract_ value in days.
					if (ch.Check(4L)) {
						g.SetColor(Graphics.GetColorOfRGB(0, 100, 200));
						g.DrawString(LT("残り"), rm[Row.DRAWWINDOW_XH]-30, yy, 4);
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LT("<0>日", ch.contract_), rm[Row.DRAWWINDOW_XH]-10, yy, 4);
					}
				} else if(tab == 1) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					int[] ss				= data.Character.MAIN_STATUS;
					for (int j=0;j<ss.Length;j++) {
						int st				= ss[j];
						int xx				= rm[Row.DRAWWINDOW_XH]-10 - (ss.Length-j-1)*24;
						
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						int sv				= ch.GetStatus(st);
						// Characters with flag 8 show a dash instead of a zero status.
						if (ch.Check(8L) && sv == 0) {
							g.DrawString(LT("－"), xx, yy, 4);
						} else {
							g.DrawString(sv.ToString(), xx, yy, 4);
						}
					}
				} else if(tab == 3) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawText(ch.name_, nameX, yy, nameW, 0);
					// A negative contract cost is printed as its absolute value beside a separate
					// blue label.
					if (ch.GetContractCost() < 0) {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
						g.DrawString(LT("持込"), rm[Row.DRAWWINDOW_XH]-30, yy, 4);
						g.DrawString(YEN(-ch.GetContractCost()), rm[Row.DRAWWINDOW_XH]-10, yy, 4);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						// The cost turns red when it exceeds apdat_.save_.lngs[0].
						if(apdat_.save_.lngs[0] 
							< ch.GetContractCost()) {
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						}
						g.DrawString(YEN(ch.GetContractCost()), rm[Row.DRAWWINDOW_XH]-10, yy, 4);
					}
				} else if(tab == 4) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawText(ch.name_, nameX, yy, nameW, 0);
						// sy counts filled training slots (entries other than -1), plus one if a
						// free slot remains, so the affordability test covers adding this row.
						// With 3 slots and 1 filled, sy is 2, and the red check uses twice the
						// training cost while the figure shown is the single cost.
						int sy	= 0;
						for(int j=0; j<list2_.Length; j++) {
							if(list2_[j] != -1) sy ++;
						}
						if(sy<list2_.Length) sy ++;
						int cost	= sy*building_.GetTrainingCost();
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						if(!apdat_.CheckMoney(cost)) g.SetColor(255, 0, 0);
						g.DrawString(
							YEN(building_.GetTrainingCost()), 
							rm[Row.DRAWWINDOW_XH]-10, 
							yy, 
							4
						);
				} else if (tab == 5 || tab == 6) {
					// Tab 5 names the first skill slot and tab 6 the second; both show every
					// slot's icon and level.
					int[] slots			= ch.GetSkillSlots();
					int slotEndX		= rm[Row.DRAWWINDOW_XH]-10 - MyFormBase.OFFSET_X14 - 6;
					int slotMinX		= x + 21;
					int slotMaxX		= slotEndX;
					// The first slot's level is right-aligned at slotMaxX: on tab 5 near the right
					// edge, on tab 6 one OFFSET_X14 past the name start.
					if (tab == 6) {
						slotMaxX		= slotMinX + MyFormBase.OFFSET_X14;
					}
					for(int j=0; j<slots.Length; j++) {
						SkillData sk	= apdat_.skillData_[slots[j]];
						apdat_.DrawIcon(g, slotMinX, yy-2, sk);
						// Only the slot that matches the tab draws its name next to the icon.
						bool isSelected	= (tab == 5) ? (j==0) : (j==1);
						
						g.SetColor(30, 30, 30);
						if(isSelected) g.DrawText(sk.name_, slotMinX + 18, yy, 60, 0);
						if(ch.skillLevels_[sk.id_] == 0) {
							g.DrawString(LT("未"), slotMaxX, yy, 4);
						} else {
							g.DrawString("Lv."+ch.skillLevels_[sk.id_], slotMaxX, yy, 4);
						}
						// After the first slot, each later slot starts 6 px past the previous
						// level text and right-aligns to XH-10.
						slotMinX		= slotMaxX + 6;
						slotMaxX		= rm[Row.DRAWWINDOW_XH]-10;
					}					
				} else if (tab == 7) {
					// The group icon's bounding-rect width and height size each icon's touch area.
					int gw			= apdat_.resGame_.seb[30].GetBoundingRect()[2];
					int gh			= apdat_.resGame_.seb[30].GetBoundingRect()[3];
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawText(ch.name_, nameX, yy, nameW, 0);
					for (int j=0; j<apdat_.groups_.Length; j++) {
						// list2_[i] holds the row's assigned group; other groups' icons are drawn
						// dimmed by pushing blend and render modes, which are popped in reverse
						// order.
						bool onlySelected	= (j != list2_[i]);
						if (onlySelected)	{
							g.PushBlendMode(3, 0);
							g.PushRenderMode(1, 64, 191);
						}
						int groupX			= nameX + nameW + 5 + j*25;
						apdat_.resGame_.DrawSeb(g, groupX, yy-3, 30, apdat_.teamData_[0].color_*3+j);
						// Each icon touch carries the row in its ID and the group index as its
						// argument, with TYPE_OFFER as the touch kind.
						surface.GameView.AddTouch(g, TYPE_OFFER, groupX, yy-3, gw, gh, 131072|i, kairo.unity.surface.TouchOption.Create().Arg(new int[]{j}).Margin(6, 6, 1, 1));
						if (onlySelected) {
							g.PopRenderMode();
							g.PopBlendMode();
						}
					}
				}
				g.PopFont();
				// On the offer list, each frame that draws a new character's badge also increments
				// that character's list3_ counter.
				if(ch.new_ && type_ == TYPE_OFFERLIST) {
					apdat_.resCom_.DrawSeb(g, x-17, yy+4, 16);
					list3_[ch.id_] ++;
				}
			}
			
			// The pointer arrow follows the same rule as the highlight: selected, not a header,
			// and select2_ zero.
			if (listSelect == i && list1_.Length > 0) {
				if(list1_[listSelect] > -10 && select2_ == 0)
					apdat_.resCom_.seb[1].Draw(g, x-10, y+6, apdat_.resCom_.img, -1);
			}
			// Rows are 18 px apart; the flight-animation positions below rely on this spacing.
			y +=	18;
		}
		int ySub		= 0;
		
		
		// Training mode adds a strip of slot icons 22 px above the window bottom, with the total
		// fee.
		if(type_ == TYPE_MEC_TRAINING_MEMBER) {
			y			= rm[Row.DRAWWINDOW_YE] - 22;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine(rm[Row.DRAWWINDOW_XL]+2, y, rm[Row.DRAWWINDOW_XH]-3, y, 1);
			y			+= 4;
			ySub		= y;
			int cost	= 0;
			// The fee is the training cost times the number of filled slots in list2_.
			for(int i=0; i<list2_.Length; i++) {
				if(list2_[i] != -1) cost += building_.GetTrainingCost();
			}
			for(int i=0; i<list2_.Length; i++) {
				int gx		= rm[Row.DRAWWINDOW_XL]+5+i*17;
				bool noTaken	= true;
				// A slot counts as taken while an ary3_ entry of kind 1 or 100 targets it, so the
				// character appears in the slot only after its fly-in ends.
				for(int j=0; j<ary3_.Size(); j++) {
					int[] to	= (int[])ary3_.ElementAt(j);
					if(to[0] == 1 || to[0] == 100) {
						if(to[1] == i) noTaken = false;
					}
				}
				// The slot frame is highlighted only for a filled slot with no flight in progress,
				// and the portrait is clipped to the 16x16 slot.
				apdat_.resCom_.DrawSeb(g, gx, y-2, ResourceCommon.SEB_ARROW1, noTaken && list2_[i] != -1 ? 1 : 0);
				if(list2_[i] != -1 && noTaken) {
					g.PushClip(gx, y-2, 16, 16);
					apdat_.DrawChara(g, gx+8, y-2+15, 0, 2, apdat_.characters_[list2_[i]], 0, -1);
					g.PopClip();
				}
			}
			g.SetColor(0, 100, 200);
			g.DrawString(LT("費用"), rm[Row.DRAWWINDOW_XH]-22+2, y, 4);
			g.SetColor(30, 30, 30);
			if(!apdat_.CheckMoney(cost)) g.SetColor(255, 0, 0);
			g.DrawString(YEN(cost), rm[Row.DRAWWINDOW_XH]-5, y, 4);
		}
		y				= GetBoxFooterY(rm[Row.DRAWWINDOW_YE]);
		if (type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST) {
			if(type_ == TYPE_OFFERLIST && list1_.Length == 0) {
			} else {
				g.SetColor(Graphics.GetColorOfRGB(0, 100, 200));
				g.DrawString(LT("タッチで詳細を見ます"), 120, y, 2);
			}
		}
		if(type_ == TYPE_MEC_TRAINING_MEMBER) {
			// ary3_ holds animation entries. Kinds 100 and -100 are requests; they are replaced by
			// kinds 1 and -1 laid out as {kind, slot, row, counter, duration, fromX, fromY, toX,
			// toY}.
			for(int i=0; i<ary3_.Size(); i++) {
				int[] to	= (int[])ary3_.ElementAt(i);
				// A request is removed and its expanded entry appended; i-- keeps the index on the
				// next element, and the appended entry is drawn later in this same pass.
				if(to[0] == 100 || to[0] == -100) {
					int gi	= to[1];
					int fx		= x+7;
					// The row's on-screen y is taken relative to scrollValue_ using the 18 px row
					// pitch.
					int fy		= ydef + (to[2]-scrollValue_)*18 + 12;
					int tx		= rm[Row.DRAWWINDOW_XL] + 5 + to[1]*18 + 8;
					int ty		= ySub;
					int w		= tx - fx;
					int h		= ty - fy;
					// Duration grows with distance: a 150 px flight gives 4 + 1 = 5.
					int dis		= 4 + (int)(FastMath.Sqrt(w*w + h*h) / 100);
					if(to[0] == 100) {
						ary3_.Add(new int[]{1, to[1], to[2], 0, dis, fx, fy, tx, ty});
					} else if(to[0] == -100) {
						ary3_.Add(new int[]{-1, to[1], to[2], 0, dis, tx, ty, fx, fy});
					}
					// Kind -100 swaps the endpoints so the portrait travels from the slot back to
					// the list.
					ary3_.RemoveElementAt(i);
					i--;
				} else if(to[0] == 1 || to[0] == -1) {
					float[] nv	= KairoMath.GetNormalVector2D(to[5], to[6], to[7], to[8]);
					Vector3D nvv	= new Vector3D(nv[0], nv[1], 0);
					nvv.Normalize();
					
					int mx	= to[5] + (to[7]-to[5])/2 + (int)(-nvv.GetX() * 10 * to[4]);
					int my	= to[6] + (to[8]-to[6])/2 + (int)(-nvv.GetY() * 10 * to[4]);
					int[] xy	= null;
					
					// The Bezier parameter is eased from 0 to 4096 over to[4] steps at step to[3],
					// with opposite easing signs for the two directions.
					if(to[0] == -1) {
						xy	= Graph.Bezier(
							to[5], to[6],
								mx, my,
							to[7], to[8],
							Graph.Easing(0, 4096, to[4], to[3], 80),
							null);
					} else {
						xy	= Graph.Bezier(
							to[5], to[6],
								mx, my,
							to[7], to[8],
							Graph.Easing(0, 4096, to[4], to[3], -80),
							null);
					}
					// Forward flights fade 255 to 0 while growing from 0.5 to 1.1; return flights
					// run both ranges backwards.
					int alpha = Graph.Easing(255, 0, to[4], to[3], -80);
					float scale = Graph.Easing(0.5f, 1.1f, to[4], to[3], 80f); 
					if(to[0] == -1) {
						alpha = Graph.Easing(0, 255, to[4], to[3], 80);
						scale = Graph.Easing(1.1f, 0.5f, to[4], to[3], -80f); 
					}
					
					g.PushBlendMode(1, 255, 255, 255, alpha);
					g.PushMatrix(Matrix.Scale(scale, scale, 0, 0));
					// The scale matrix applies around the point mapped into local coordinates, so
					// the portrait scales about its own position.
					int fx = xy[0]; int fy = xy[1];
					g.BeginLocalCoordination(ref fx, ref fy);
					// to[2] is a list1_ row, so list1_ must not be reordered while a flight is
					// active.
					int ch	= list1_[to[2]];
					apdat_.DrawChara(g, fx, fy, 0, 2, apdat_.characters_[ch], 0, -1);
					g.EndLocalCoordination();
					g.PopMatrix();
					g.PopBlendMode();
				}
			}
			
			// Total time sums the training time of each filled slot; the clock icon is drawn at
			// half scale.
			long time	= 0;
			for(int i=0; i<list2_.Length; i++) {
				if(list2_[i] != -1) time += building_.GetTrainingTime();
			}
			int rx	= rm[Row.DRAWWINDOW_XL];
			int ry	= y+2;
			
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			apdat_.resCom_.DrawSeb(g, rx, ry+1, ResourceCommon.SEB_CLOCK);
			g.PopMatrix();
			string text	= AppData.GetTimeTextUnit(time, true, 2, false, ' ');
			g.PushFont(8);
			// The time text is drawn in white half a pixel offset, then in black, giving it a
			// shadow.
			g.SetColor(255, 255, 255);
			g.DrawString(text, rx+7+1+0.5f, ry+0.5f);
			g.SetColor(0, 0, 0);
			g.DrawString(text, rx+7+1, ry);
			g.PopFont();
			
			g.SetColor(0, 0, 0);
			// The Start command is highlighted while select2_ is 1, and its touch ID is 1376256+1.
			int[] rb	= DrawCommand(g, LT("スタート"), 120, y, 
							2, select2_ == 1, 10, select2_ == 1);
			surface.GameView.AddTouch(g, 2, rb[0], rb[1], rb[2], rb[3], 
						1376256+1, kairo.unity.surface.TouchOption.Create(256));
		}
		// GetGroupAssignInfo gives per-group counts: [0] drivers, [1] mechanics.
		if(type_ == TYPE_ASSIGN_CHANGE) {
			int	x2	= rm[Row.DRAWWINDOW_XH] - 60;
			int[][] groups	= GetGroupAssignInfo();
			string warn		= null;
			// The loop stops at the first group with more than one driver or more mechanics than
			// GetMechanicMax allows.
			for(int i=0; i<groups.Length && warn == null; i++) {
				if(groups[i][0] > 1) warn = LT("<0>のﾄﾞﾗｲﾊﾞｰが多すぎます", apdat_.groups_[i].GetName() + "\t" + groups[i][0]);
				else if(groups[i][1] > apdat_.GetMechanicMax()) warn = LT("<0>のﾒｶﾆｯｸが多すぎます", apdat_.groups_[i].GetName() + "\t" + groups[i][1]);
			}
			// While a warning stands, the completion button is neither drawn nor registered, so
			// the change cannot be confirmed.
			if(warn != null) {
				g.SetColor(255, 0, 0);
				g.DrawText(warn, rm[3], y, rm[4], 2);
			} else {
				g.SetColor(0, 0, 0);
				int[] rb	= DrawCommand(g, LT("完了する"), 120, y, 
							2, true, 10, false);
				surface.GameView.AddTouch(g, 2, rb[0], rb[1], rb[2], rb[3], 
						1310720, kairo.unity.surface.TouchOption.Create().Keys(33554432));
			}
		}
		
	}
	/// <summary>
	/// Plays the analysis sequence from frame_, which is read here but not advanced. The kit, car,
	/// result badge, character and message each appear or move at fixed frame thresholds.
	/// </summary>
	private void TYPE_ANALYSIS_Draw(Graphics g)
	{
		// Drawing is skipped unless this form is on top.
		if(!apdat_.IsTopForm(this)) return;
		Car car		= car_;
		int[] tm	= DrawWindow(g, 203, 186, LT("マシンの解析"), 8, 24, 8, 4);
		int ym		= GetBoxHeaderY(tm[Row.DRAWWINDOW_YH]);
		g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
		g.DrawString(car.name_, 120, ym, 2);
		int id		= eventIds_[page_];
		resEvents_[id].seb[0].DrawFrame(g, tm[Row.DRAWWINDOW_XL]+4, tm[Row.DRAWWINDOW_YH]+4, resEvents_[id].img, 0, -1);
		int y		= tm[Row.DRAWWINDOW_YH]+4+60+8+12;
		int anim	= 0;
		
		resEvents_[id].DrawSeb(g, 120, y-12, 1);
		// The kit appears from frame 5, clipped to the event sprite's bounds inset 3 px on each
		// side.
		int f		= frame_-5;
		if(f >= 0) {
			short[] rect	= resEvents_[id].seb[1].GetBoundingRect(0);
			g.PushClip(40+rect[0]+3, y-12+rect[1]+3, rect[2]-6, rect[3]-6);
			int ys	= y - 12 + 24;
			apdat_.DrawKit(g, 40, ys, kit_, 0.75f, true, true);
			g.PopClip();
		}
		
		// The car is drawn until frame 50; then effect sprite 8 plays one frame per two ticks
		// until its last frame.
		if(frame_ < 50) {
			apdat_.DrawCar(g, 120, y-12+24, new PaintCar(car, 4, 0, 0, 0), 0, -1);
		} else {
			anim 	= (frame_-50)/2;
			if(anim < apdat_.resCom_.seb[8].GetMaxFrame()) 
				apdat_.resCom_.DrawSeb(g, 120, y-12+24-12, 8, anim);
		}
		
		// From frame 57 the value badge rises 25 px over 7 steps, then drops back, while its
		// number counts from 0 to value1_ over 17 steps.
		if(frame_ >= 49+8) {
			anim	= frame_ - (49+8);
			int iy	= y-30+10;
			if(anim < 7) {
				iy += Graph.Easing(0, -25, 10, 3+anim, 80);
			} else {
				iy += Graph.Easing(-25, 0, 10, anim-7, -80);
			}
			int value	= Graph.Easing(0, value1_, 17, anim, 0);
			
			apdat_.resCom_.DrawSeb(g, 103, iy, ResourceCommon.SEB_KYAKUSHOKU1);
			apdat_.DrawNumImage(g, AppData.FONT_TYPE_M, (value), 123, iy+2, 2, 0);
		}
		
		if(list1_.Length > 0) {
			int i	= list1_[0];
			int ix	= 120+12;
			int iy	= y-10;
			int pose	= 14;
			// pt is half of TIME_ANALYSIS: in the first quarter the character alternates frames 6
			// and 7 every 5 frames, in the second it shifts 29 px left and alternates 0 and 1.
			int pt	= TIME_ANALYSIS/2;
			
			if(frame_ < pt) {
				if(frame_ < pt/2) {
					anim	= 6 + frame_/5 % 2;
				} else {
					ix		-= 29;
					iy		+= 4;
					anim	= 0 + frame_/5 % 2;
				}
			} else {
				// After pt it switches to pose 10, holding frame 0 until frame 64 and then
				// following GetBodyFrame.
				if(frame_ > 64) {
					pose	= 10;
					anim	= apdat_.GetBodyFrame(10, frame_-64);
					ix		-= 19;
					iy		+= 6;
				} else {
					pose	= 10;
					anim	= 0;
					ix		-= 19;
					iy		+= 6;
				}
			}
			apdat_.DrawChara(g, ix, iy, pose, anim, apdat_.characters_[i], 8, -1);
		}
		
		ym			= y+6;
		g.PushFont(10);
		// The message is revealed 3 px per frame from frame 10 through ClampMax with 132: at frame
		// 20, 30 px show.
		int hy		= AppData.ClampMax((frame_-10)*3, 132);
		if(hy > 0) {
			g.SetClip(0, ym, 240, hy);
			int num	= 0;
			// If the car has any non-null part, an extra line about parts is appended.
			for(int i=0; i<car.parts_.Length; i++) if(car.parts_[i] != null) num ++;
			string say	= LT("<0>", value1_);
			if(num > 0) say += LT("\n※パーツは倉庫に戻りました");
			kairo.unity.ui.TextLayout.Draw(g, say, tm[Row.DRAWWINDOW_XL]+5, ym, tm[Row.DRAWWINDOW_XH]-tm[Row.DRAWWINDOW_XL]-10, 44, Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
			g.ClearClip();
		}
		
		// The in-progress label shows until frame 70.
		if(frame_ < 70) {
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(LT("解析中…"), 120, ym + 22, 34);
		}
		g.PopFont();
		ym			= GetBoxFooterY(tm[Row.DRAWWINDOW_YE]);
		// The corner icon is shown only when mode_ is 1.
		if(mode_ == 1) apdat_.resCom_.seb[4].Draw(g, tm[Row.DRAWWINDOW_XH]-5, tm[Row.DRAWWINDOW_YL]-5, apdat_.resCom_.img, -1);
		surface.GameView.AddTouch(4);
	}
	/// <summary>
	/// Shows the building upgrade result; each draw increments frame_, which drives the text reveal
	/// and the delayed close icon.
	/// </summary>
	private void TYPE_UPGRADE_FINISH_Draw(Graphics g)
	{
		if(!apdat_.IsTopForm(this)) return;
		string title	= LT("建築完了");
		apdat_.DrawWindow(g, 200, 116, 0, title, 0, 0);
		apdat_.DrawBox(g, 25, 36, 212, 191);
		int id				= eventIds_[page_];
		int y				= 64;
		
		resEvents_[id].seb[0].DrawFrame(g, 29, y+2, 
			resEvents_[id].img, 0, -1);
		
		int fx				= 25+5;
		int fy				= y+2+1;
		int w				= 182;
		int h				= 100;
		g.SetClip(fx, fy, w, h);
		
		frame_ ++;
		
		// The message clip grows 3 px per frame up to 94: at frame 10 the clip is 30 px tall.
		int por				= frame_ * 3;
		if(por >= 94) por	= 94;
		
		int ymax			= y+31+2+100;
		g.SetClip(fx-1, fy-2, w+2, h+5);
		resEvents_[id].DrawSeb(g, 120, fy+h-5, 1, 0);
		int[] rect			= resEvents_[id].seb[1].GetBoundingRect();
		// The building model is clipped to the event sprite's bounding rect, inset 3 px per side.
		g.PushClip(40+rect[0]+3, fy+h-5+rect[1]+3, rect[2]-6, rect[3]-6);
		apdat_.DrawChipModel(g, building_, 40, fy+h-15, true);
		g.PopClip();
		g.ClearClip();
		// Both side sprites loop on loopCounter_ modulo their frame count.
		resEvents_[id].DrawSeb(g, 60, y+36, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());
		resEvents_[id].DrawSeb(g, 180, y+36, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());
		g.ClearClip();
		// The message is formatted from the building name and level_, joined with a tab.
		g.SetClip(28, y+4+24, 182, por);
		int ly		= y+4+24;
		int lh		= 19;
		string say	= LT("<co=3c64c8><0></co>の\nｱｯﾌﾟｸﾞﾚｰﾄﾞが完了しました!!", building_.GetName()+"\t"+building_.level_);
		if(say != null) kairo.unity.ui.TextLayout.Draw(g, say, 28, ly, 182, lh, kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 4, 34);
		
		g.ClearClip();
		// The close icon appears from frame 17.
		if(frame_ >= 4+13) apdat_.resCom_.seb[4].Draw(g, 25+178, y+132-16, apdat_.resCom_.img, -1);
		surface.GameView.AddTouch(2);
	}
	#endregion
}
}
