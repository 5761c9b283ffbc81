/*
 * Renders two composition screens: one for picking materials to feed into a target machine or
 * part, and one for picking the part to improve from paged lists. The material screen takes its
 * target from car_, tabs_ and page_, or from parts_. It draws the filled material slots from
 * ary1_, totals their experience and cost, and lists candidates from ary2_ five rows at a time
 * starting at scrollValue_. Touch regions registered while drawing carry the row index in their
 * value, so input handling depends on these rectangles. Slot animations kept in ary3_ are turned
 * from requests into running entries inside this draw pass.
 */
using System;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.math;
using kairo.unity.graph;
using game;
using game.ui;
using data;
using surface;
using main;
using java.util;

namespace form {

	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		// 合成 素材選択
		private void TYPE_COMPOSE_MATERIAL_Draw(Graphics g){

			// An optional swipe strip adds 24 pixels to the window height and pushes the header
			// down by the same amount.
			int sbh = swipeBox_ != null ? 14+10 : 0;

			int[] info = DrawWindow( g, 230, 219+sbh, LT("合成素材を選びましょう"), 8, 24+sbh, 27, 0);
			int sx = info[9]+10;
			int ty = GetBoxHeaderY( info[6] );

			g.PushImageClip( (float)(info[3]-1), (float)(info[0]+1), (float)(info[4]+2), (float)(sbh-1) );
			apdat_.resCom_.DrawSeb( g, (float)(info[3]-1), (float)(info[0]+1), 111, 0 );
			g.PopImageClip();

			if( swipeBox_ != null ){
				g.PushClip( (float)info[3], (float)info[0], (float)info[4], (float)sbh );
				swipeBox_.Draw( g, info[3]-1, info[0], info[4]+2, sbh, null );
				g.PopClip();
			
				DrawSwipeScroll( g, info, swipeBox_ );
			}

			Vector datas = ary2_;

			Car ca = null;
			Parts pa = null;

			// Tab value -1 selects the car itself, any other tab selects one of its parts, and
			// with no car the standalone part is used. Later lines dereference ca or pa without
			// checks, so one of them must end up set.
			if( car_ != null ){
				// マシーン
				if( tabs_[page_] == -1 ){
					ca = car_;
				}
				else{
					pa = car_.parts_[ tabs_[page_] ];
				}
			}
			else{
				// パーツ
				pa = parts_;
			}

			// Set when the target is at or above its level limit; it removes the material +/-
			// touches and replaces the start command with a message.
			bool lvlb = false;

			if( ca != null ){
				int cx = info[9]+8;
				int cy = ty+10;
				g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
				g.BeginLocalCoordination( ref cx, ref cy );
				apdat_.DrawCar( g, cx, cy, new game.paint.PaintCar( ca, 4, 0, 0, 0 ), 0 );
				g.EndLocalCoordination();
				g.PopMatrix();
				int bw = 20;
				int x1 = info[9]+bw;
				int x2 = info[7]-10-16*ary1_.Size();
				TextLayout.Draw( g, ca.name_, x1, ty, x2, 12, Graphics.GetColorOfRGB( 60, 100, 200 ) );
				lvlb = ca.level_ >= ca.GetBodyStyle().levelLimit_;
			}
			if( pa != null ){
				apdat_.DrawIcon( g, info[9], ty-2, pa, true );
				int bw = 20;
				int x1 = info[9]+bw;
				int x2 = info[7]-10-16*ary1_.Size();
				TextLayout.Draw( g, pa.GetName(), x1, ty, x2, 12, Graphics.GetColorOfRGB( 60, 100, 200 ) );
				lvlb = pa.level_ >= pa.GetPartsType().levelLimit_;
			}

			// Slots are laid out right to left, 16 pixels per icon plus a 1-pixel gap. With three
			// slots and info[7] at 200, slot 2 lands at x 184, slot 1 at 167 and slot 0 at 150.
			int[][] positions = new int[ary1_.Size()][];
			int px = info[7];
			for( int n=0;n<ary1_.Size();n++ ){
				int p = ary1_.Size()-1-n;
				DataPack data = (DataPack)ary1_.ElementAt( p );
				// A slot is drawn empty while ary3_ holds a pending (100) or running (1) add
				// animation aimed at it, so the flying icon is not shown twice.
				bool bb = true;
				if( data != null ){
					for( int m=0;m<ary3_.Size();m++ ){
						int[] arr = (int[])ary3_.ElementAt( m );
						if( arr[0] == 1 || arr[0] == 100 ){
							if( arr[1] == p ){
								bb = false;
							}
						}
					}
				}
				if( data == null || bb == false ){
					px -= 16;
					apdat_.DrawIcon( g, px, ty-3, (Parts)null, true );
				}
				else if( data.type_ == 3 ){
					// マシーン素材
					px -= 16;
					g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
					apdat_.resCom_.DrawSeb( g, px, ty-3, 69, 1 );
					g.PopMatrix();
					apdat_.DrawIcon( g, px, ty-3, data.Get<Car>(), true );
				}
				else if( data.type_ == 9 ){
					// キット素材
					px -= 16;
					g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
					apdat_.resCom_.DrawSeb( g, px, ty-3, 69, 1 );
					g.PopMatrix();
					apdat_.DrawIcon( g, px, ty-3, data.Get<CarKit>(), true );
				}
				else if( data.type_ == 1 ){
					// パーツ素材
					px -= 16;
					apdat_.DrawIcon( g, px, ty-3, data.Get<Parts>(), true );
				}
				else if( data.type_ == 4 ){
					// 資材アイテム素材
					px -= 16;
					apdat_.DrawIcon( g, px, ty-3, data.Get<ItemData>(), true );
				}
				// Icon centres are kept per slot index so the fly-in and fly-out animations below
				// know where each slot sits.
				positions[p] = new int[]{ px+7, ty+6 };
				px--;
			}

			apdat_.DrawBox( g, info[9], info[6], info[7], info[6]+24 );
			ty=info[6]+6;

			int exp = 0;
			int cost = 0;
			// Experience and cost add up the contribution of every slot against the current
			// target.
			for( int n=0;n<ary1_.Size();n++ ){
				DataPack pack = (DataPack)ary1_.ElementAt(n);
				exp += apdat_.GetComposeExp( ca, pa, pack );
				cost += apdat_.GetComposeCost( ca, pa, pack );
			}
			// Element 0 of the level-up info is the number of levels the summed experience would
			// add.
			int[] lvlup = ca != null ? ca.GetLevelUpInfo( exp ) : pa.GetLevelUpInfo( exp );

			g.PushFont(10);

			int lvl = ca != null ? ca.level_ : pa.level_;
			int rare = ca != null ? ca.GetRare() : pa.GetRare();

			// The summary strip has three columns: rarity and level, total experience, and total
			// cost.
			for( int n=0;n<3;n++ ){
				int x1 = info[9]+10;
				int x2 = info[7]-10;
				if( n == 0 ){
					x2 -= 120+15;
				}
				else{
					// Columns 1 and 2 share the last 125 pixels of the strip, split by n-1, then
					// get small hand-tuned offsets.
					int[] xxs = apdat_.GetEvenlyDivisionArea( x2-125, x2, 10, n-1, 2, true );
					x1 = xxs[0];
					x2 = xxs[1];
					if( n == 1 ){
						x1 -= 3;
						x2 -= 15;
					}
					else{
						x1 -= 15;
					}
				}
				if( n == 0 ){
					apdat_.DrawSebIconLevel( g, x1, ty, rare );
					apdat_.DrawLevel( g, x2-20-2, ty, ca, null, pa, lvl, true, 4 );
					// When a level-up is predicted, an arrow bobs one pixel every 5 frames, and
					// the new level glows additively with alpha eased from 0 to 200 over a
					// 14-frame cycle.
					if( lvlup[0] > 0 ){
						apdat_.resCom_.DrawSeb( g, (float)(x2-20+loopCounter_/5%2), (float)(ty+5), 5, 5 );
						int gg = Util.Easing2( 0, 200, 14, loopCounter_%14, 0 );
						g.PushBlendMode( Graphics.BlendMode.ADD, 255, 255, 255, gg );
						apdat_.DrawLevel( g, x2-13, ty, ca, null, pa, lvl+lvlup[0], true, 0 );
						g.PopBlendMode();
					}
				}
				else if( n == 1 ){
					apdat_.resCom_.DrawSeb( g, (float)x1, (float)(ty+1), 79 );
					g.SetColor( 30, 30, 30 );
					g.DrawString( exp, (float)x2, (float)(ty+1), 4 );
				}
				else if( n == 2 ){
					g.SetColor( 60, 100, 200 );
					g.DrawString( LT("費用"), (float)x1, (float)(ty+1) );
					g.SetColor( 30, 30, 30 );
					// Cost turns red when the player cannot afford it.
					if( !apdat_.CheckMoney( cost ) ){
						g.SetColor( 255, 0, 0 );
					}
					g.DrawString( YEN(cost), (float)x2, (float)(ty+1), 4 );
				}
			}

			g.PopFont();

			// Moves the list box below the 24-pixel summary strip plus a 3-pixel gap.
			info[6] += 27;

			apdat_.DrawBox( g, info[9], info[6], info[7], info[8] );

			DrawScroll( g, info, datas.Size(), 5, 0, 0x20000 );

			int tx = 23;
			int ty2 = info[6]+7+2;
			int dy=ty2;
			if( mode_ == 1 ){
				apdat_.resCom_.DrawSeb( g, (float)(sx+20), (float)info[6]-3, 79 );
			}
			g.PushFont(10);
			// Shows at most five rows of 23 pixels each, starting at the scroll offset.
			for( int i=scrollValue_;i<scrollValue_+5;i++){
				if( i>= datas.Size() ){
					break;
				}
				DataPack pack = (DataPack)datas.ElementAt(i);
				bool bn = select_==i;
				int ex = info[7]-70;
				int color = bn?AppData.COLOR_SELECT_TEXT:Graphics.GetColorOfRGB( 30, 30, 30 );
				if( bn ){
					int xt = sx+20;
					g.SetColor( AppData.COLOR_SELECT_BG );
					g.FillRect( xt-1, dy-1, ex-xt+2, tx-9 );
				}
				// opt_[0] counts how many of this material are chosen out of opt_[1] available; a
				// fully used row is greyed.
				if( pack.opt_[0] >= pack.opt_[1] ){
					color = Graphics.GetColorOfRGB( 128, 128, 128 );
				}
				// The touch value ORs the absolute list index into 0x20000, which is how a row tap
				// is mapped back to its data pack.
				GameView.AddTouch( g, 11, sx+20-1, dy-1, ex-(sx+20)+2, tx-9, 0x20000|i, TouchOption.Create().ExtendValues(1441792) );
				bool hot2 = false;
				bool lmt = false;
				if( pack.type_ == 1 ){
					Parts ppp = pack.Get<Parts>();
					apdat_.DrawIcon( g, sx, dy-2, ppp, true );
					if( mode_ == 0 ){
						g.SetColor( color );
						g.DrawString( pack.GetName(), sx+20, dy+1, 17 );
					}
					// Drawing a visible row marks its data as read, while the separate new_ flag
					// decides whether the NEW badge is shown.
					ppp.GetData().read_ = true;
					hot2 = ppp.GetData().new_;
					lmt = ppp.lock_;
				}
				else if( pack.type_ == 3 ){
					Car hhh = pack.Get<Car>();
					apdat_.DrawIcon( g, sx, dy-2, hhh, true );
					if( mode_ == 0 ){
						int e = ex-6;
						g.SetColor( color );
						g.DrawText( hhh.name_, sx+20, dy+1, e-(sx+20)-1, 17 );
						apdat_.resGame_.DrawSebAnchor( g, ex-14, dy+2, 74, 4 );
						apdat_.resCom_.DrawSebAnchor( g, ex, dy, 34, hhh.GetRank(), 4 );
					}
					hhh.GetData().read_ = true;
					hot2 = hhh.GetData().new_;
					lmt = hhh.lock_ || hhh.IsFameEntry();
				}
				else if( pack.type_ == 9 ){
					CarKit kit = pack.Get<CarKit>();
					apdat_.DrawIcon( g, sx, dy-2, kit, true );
					if( mode_ == 0 ){
						g.SetColor( color );
						g.DrawString( kit.name_, sx+20, dy+1, 17 );
						apdat_.resGame_.DrawSebAnchor( g, ex-14, dy+2, 74, 4 );
						apdat_.resCom_.DrawSebAnchor( g, ex, dy, 34, kit.GetRank(), 4 );
					}
					kit.car_.read_ = true;
					hot2 = kit.car_.new_;
					lmt = kit.lock_;
				}
				else if( pack.type_ == 4 ){
					ItemData item = pack.Get<ItemData>();
					apdat_.DrawIcon( g, sx, dy-2, item, true );
					if( mode_ == 0 ){
						g.SetColor( color );
						g.DrawString( item.name_, sx+20, dy+1, 17 );
					}
					g.SetColor( color );
					// For items the remaining count, available minus chosen, is shown.
					g.DrawString( item.GetNumText( pack.opt_[1]-pack.opt_[0] ), info[7]-70, dy+1, 4 );
					item.read_ = true;
					hot2 = item.new_;
				}

				// Mode 1 replaces names with each material's experience and cost. Affordability is
				// checked against the running total plus this material's cost.
				if( mode_ == 1 ){
					g.SetColor( color );
					g.DrawString( apdat_.GetComposeExp(ca,pa,pack), sx+20, dy+1 );
					int co = apdat_.GetComposeCost(ca,pa,pack);
					g.SetColor( color );
					if( !apdat_.CheckMoney(cost+co) ){
						g.SetColor( 255, 0, 0 );
					}
					g.DrawString( YEN(co), info[7]-70-26, dy+1, 4 );
				}

				// Locked materials, and cars in the fame list, show a lock; otherwise a mark is
				// shown when the compatibility check returns 1.
				if( lmt ){
					apdat_.DrawLock( g, info[9]-9, dy+1, 0 );
				}
				else if( apdat_.GetComposeCompatible( ca, pa, pack ) == 1 ){
					apdat_.resCom_.DrawSeb( g, (float)(info[9]-6), (float)dy, 77, 0 );
				}
				// The + touch exists only while some are left to choose, and the − touch only
				// while at least one is chosen.
				if( lmt == false && lvlb == false ){
					if( pack.opt_[0] < pack.opt_[1] ){
						GameView.AddTouch( g, 31, info[7]-70, dy-6, 30, 24, 0x20000|i, TouchOption.Create().Keys(67108864).ExtendValues(1441792) );
					}
					if( pack.opt_[0] > 0 ){
						GameView.AddTouch( g, 32, info[7]-40, dy-6, 30, 24, 0x20000|i, TouchOption.Create().Keys(134217728).ExtendValues(1441792) );
					}
				}

				if( hot2 ){
					apdat_.DrawNew( g, sx-6, dy-2, 0, 0.67f );
				}

				dy+=tx;

			}

			// With no candidates, a message is centred vertically in the list box.
			if( datas.Size() == 0 ){
				int dx = info[6]+info[11]/2-6-8;
				g.SetColor( 60, 100, 200 );
				g.DrawString( LT("合成可能な素材がありません"), (float)(120), (float)(dx), 2 );
			}

			g.PopFont();

			// Entries of 100 or -100 are requests to animate between list row arr[2] and slot
			// arr[1], and are rewritten into running entries of 1 or -1. Running entries hold
			// direction, slot, row, frame, frame count, start x/y and end x/y.
			for( int m=0;m<ary3_.Size();m++ ){
				int[] arr = (int[])ary3_.ElementAt(m);
				if( arr[0] == 100 || arr[0] == -100 ){
					int bx = 0;
					// Row centre y follows the scroll offset, so an off-screen row yields a start
					// point outside the list.
					int by = ty2 + (arr[2]-scrollValue_)*tx + 6;
					int tx2 = positions[arr[1]][0];
					int ty3 = positions[arr[1]][1];
					if( arr[0] == 100 ){
						bx = (info[7]-70)+15;
					}
					else if( arr[0] == -100 ){
						bx = (info[7]-40)+15;
					}
					// arr[3] of 1 makes the animation start from the row's left edge instead of
					// the +/- button.
					if( arr[3] == 1 ){
						bx = info[9]+10+7;
					}
					int xx = tx2 - bx;
					int yy = ty3 - by;
					int dist = (int)kairo.unity.m3d4.util3d.FastMath.Sqrt(xx*xx+yy*yy);
					// Duration grows one frame per 120 pixels of distance, starting at 4; a
					// 130-pixel flight lasts 5 frames.
					int rn = (dist/120)+4;
					if( arr[0] == 100 ){
						ary3_.Add( new int[]{ 1, arr[1], arr[2], 0, rn, bx, by, tx2, ty3 } );
					}
					else if( arr[0] == -100 ){
						ary3_.Add( new int[]{ -1, arr[1], arr[2], 0, rn, tx2, ty3, bx, by } );
					}
					// The running entry is appended, so this same loop reaches it later in the
					// frame; m-- keeps the index on the element that shifted into place.
					ary3_.RemoveElementAt( m );
					m--;
				}
				else if( arr[0] == 1 || arr[0] == -1 ){
					// The curve's control point sits off the midpoint along the segment's normal,
					// 10 pixels per frame of duration, so longer flights arc wider.
					float[] uv = KairoMath.GetNormalVector2D( arr[5], arr[6], arr[7], arr[8] );
					kairo.unity.m3d4.util3d.Vector3D place = new kairo.unity.m3d4.util3d.Vector3D( uv[0], uv[1], 0 );
					place.Normalize();
					int xx = (arr[5]+(arr[7]-arr[5])/2)+(int)(place.GetX()*10*arr[4]);
					int yy = (arr[6]+(arr[8]-arr[6])/2)+(int)(place.GetY()*10*arr[4]);
					int[] res = null;
					if( arr[0] == -1 ){
						res = Graph.Bezier( arr[5], arr[6], xx, yy, arr[7], arr[8], Graph.Easing( 0, 4096, arr[4], arr[3], 80 ), null );
					}
					else{
						res = Graph.Bezier( arr[5], arr[6], xx, yy, arr[7], arr[8], Graph.Easing( 0, 4096, arr[4], arr[3], -80 ), null );
					}
					// Adding fades the additive glow from 255 to 0 and grows the icon from 0.5 to
					// 1.1; removing reverses both.
					int x9 = Graph.Easing( 255, 0, arr[4], arr[3], -80 );
					float a9 = Graph.Easing( 0.5f, 1.1f, arr[4], arr[3], 80 );
					if( arr[0] == -1 ){
						x9 = Graph.Easing( 0, 255, arr[4], arr[3], 80 );
						a9 = Graph.Easing( 1.1f, 0.5f, arr[4], arr[3], -80f );
					}
					g.PushBlendMode( Graphics.BlendMode.ADD, 255, 255, 255, x9 );
					g.PushMatrix( Matrix.Scale( a9, a9, 0, 0 ) );
					// arr[2] is an absolute index into the list, not a visible row number.
					DataPack bb = (DataPack)datas.ElementAt( arr[2] );
					apdat_.DrawIcon( g, res[0], res[1], bb, 34 );
					g.PopMatrix();
					g.PopBlendMode();
				}
			}

			ty = GetBoxFooterY(info[8]);
			int cc = 120;
			int[] bufb;

			bool lv3 = false;
			bool evo = false;
			// An evolution icon appears while the grade is below its limit (for cars, only in
			// state 0). It is highlighted when evolution targets exist and shifts the command 5
			// pixels right.
			if( ca != null && ca.state_ == 0 && ca.grade_ < ca.GetGradeLimit() ){
				lv3 = true;
				evo = ca.GetEvolutionCars().Count > 0;
			}
			if( pa != null && pa.grade_ < pa.GetGradeLimit() ){
				lv3 = true;
				evo = pa.GetEvolutionParts().Count > 0;
			}

			if( lv3 ){
				int x8 = info[9]+6;
				int y8 = ty+9;
				DrawPopupIcon( g, x8, y8, PopupPanel.PopupType.Evolution, evo, true, 0.5f );
				cc += 5;
			}

			g.SetColor( 0,0,0 );
			// A zero total cost greys the start command, and its touch is registered only when
			// cost is positive.
			if( cost == 0 ){
				g.SetColor( 128, 128, 128 );
			}
			if( lvlb ){
				g.DrawString( LT("レベル上限に達しています"), (float)(120), (float)(ty+3), 2 );
			}
			else{
				bufb = DrawCommand( g, LT("合成を開始する"), cc, ty+3, 2, focus_==1, 10, focus_==1 );
				if( cost > 0 ){
					GameView.AddTouch( g, 2, bufb[0], bufb[1], bufb[2], bufb[3], 1441793, TouchOption.Create(258).Keys(33554432) );
				}
			}

		}

		// 合成 パーツ選択
		private void TYPE_COMPOSE_PARTS_SELECT_Draw(Graphics g){

			// ary1_ here holds one Object[] per page: a boxed start index and a Vector of parts
			// data packs.
			int[] info = DrawWindow( g, 218, 206, LT("改良するパーツの選択"), 8, 24, 21, 4, page_, ary1_.Size() );
			int ty = GetBoxHeaderY( info[6] );
			Object[] objs = (Object[])ary1_.ElementAt( page_ );
			int si = ((java.lang.JInteger)objs[0]).IntValue();

			DrawPartsTable( g, info, si, (Vector)objs[1], tabs_[tab_] );

			Vector datas = (Vector)objs[1];

			int sx = info[9]+5;
			ty = GetBoxFooterY(info[8]);

			// The footer details apply only on this screen type and when select_ is a valid index
			// on the current page.
			if( type_ == TYPE_COMPOSE_PARTS_SELECT && 0 <= select_ && select_ < datas.Size() ){
				DataPack pack = (DataPack)datas.ElementAt(select_);
				Parts pa = pack.Get<Parts>();
				if( pa != null ){
					if( pa.HasLevel() ){
						apdat_.DrawSebLevel( g, info[9], ty+11, pa.GetRare(), 64 );
						apdat_.DrawLevel( g, info[9]+18, ty+11, pa, -1, 65 );
						apdat_.resCom_.DrawSeb( g, (float)(info[9]+40), (float)(ty+1), 79 );
						int ggg = info[9]+40+18;
						int ggg2 = info[7]-45;
						apdat_.DrawSebGauge( g, ggg, ty, ggg2-ggg, 65, pa.exp_, pa.GetNextExp(), 0, 3 );
						// A next-experience value of -1 suppresses the numeric exp/next text while
						// the gauge is still drawn.
						if( pa.GetNextExp() != -1 ){
							g.PushFont(10);
							g.SetColor( 30, 30, 30 );
							g.DrawString( ""+pa.exp_+"/"+pa.GetNextExp(), ggg2+2, ty+1 );
							g.PopFont();
						}
					}
					else{
						g.SetColor( 30, 30, 30 );
						g.DrawString( LT("このパーツは合成出来ません"), (float)(120), (float)ty, 2 );
					}
				}
			}

		}

	}

}
