/*
 * Drawing helpers shared by many screens: window frames, bordered boxes, rounded and bevelled
 * rectangles, sprite sets drawn from Seb frames, cars and characters, plus queries on the form
 * stack. Most methods read a sprite row from a Seb frame and pass its fields to Graphics. As used
 * here, index 1 is the image index (negative rows are skipped by most methods), 2 and 3 are the
 * source offset, 4 and 5 the cell size, 6 and 7 the draw offset, and 8 and 9 the flip flags.
 * DrawCar turns a Human into PaintCar and PaintChara values and hands them to another DrawCar
 * overload. DrawChara composes a character from head, body, cap and aura layers.
 */
using System;

using java.lang;
using java.util;

using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.form;
using kairo.unity.util;

using data;
using form;
using game;
using game.map;
using cfg;
using game.paint;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws a window of GWidth by GHeight centred on the screen, lowered by GTop and shifted
		/// by the offsets. It then draws a title bar from Seb frame windowTitle_ and centres the
		/// title text over it.
		/// </summary>
		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, String T_S, int offsetX=0, int offsetY=0){
			T_S = Language.TranslateSoftLabel(T_S);
			// Only the part before the last space is run through TranslateText; the tail is kept
			// as it is. For example, "Race Results 3" translates "Race Results" and re-appends "
			// 3". A title with no space is left as the soft-label translation alone.
			int lastSpace = T_S.LastIndexOf(' ');
			if (lastSpace != -1) {
				string head = StringEx.SubstringJ(T_S, 0, lastSpace);
				string trans = Language.TranslateText(head, true);
				if (head != trans) {
					T_S = trans + StringEx.SubstringJ(T_S, lastSpace);
				}
			}
			Font font = g.GetFont(null);
			int nWidth  = MyConfig.SCREEN_WIDTH;
			int nHeight = MyConfig.SCREEN_HEIGHT;
			// Centring example: a screen 240 wide and GWidth 200 give leftX = 120 - 100 = 20
			// before offsetX is added.
			int leftX = nWidth/2-GWidth/2 + offsetX;
			int topY  = nHeight/2-GHeight/2+GTop + offsetY;
			g.SetColor(Graphics.GetColorOfRGB(28, 28, 28));
			g.DrawRect(leftX-1, topY-2, GWidth+1, GHeight+2);
			g.SetColor(Graphics.GetColorOfRGB(245, 245, 245));
			g.FillRect(leftX, topY-1, GWidth, GHeight);
			g.SetColor(Graphics.GetColorOfRGB(57, 57, 57));
			g.DrawRect(leftX, topY-1, GWidth-1, 17);
			// The title bar is stretched to GWidth-2 through maxWidth, while maxHeight -1 keeps
			// each sprite's own height.
			DrawSeb(g, leftX+1, topY, resCom_.seb[6], resCom_.img, windowTitle_, 1000, 1000, GWidth-2, -1);
			g.SetColor(Graphics.GetColorOfRGB(222, 222, 222));
			// The bottom line and right line are drawn after the title bar so they sit on top of
			// the fill.
			g.FillRect(leftX+1, topY-1+GHeight, GWidth-1, 1);
			g.FillRect(leftX+GWidth-1, topY+18, 1, GHeight-18-1);
			g.SetColor(Graphics.GetColorOfRGB(245, EVENT_FIRST_RACE_CHAMP, 241));
			// Title 1 overrides the colour set just above, so its text is drawn in black.
			if(windowTitle_ == 1){
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			}
			// The text is centred on x = 120 plus offsetX, not on leftX.
			g.DrawString(T_S, 120-font.StringWidth(T_S)/2+offsetX, nHeight/2-GHeight/2-1+GTop+3 + offsetY);
		}
		
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
		{
			DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}
		/// <summary>
		/// BoxX2 and BoxY2 act as the far edge, so the fill is BoxX2-BoxX1 wide. The two rect
		/// outlines give a two-tone border inset by one pixel. The four corner pieces are frames
		/// head to head+3, drawn top-left, top-right, bottom-right and bottom-left.
		/// </summary>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			int w = BoxX2-BoxX1;
			int h = BoxY2-BoxY1;
			g.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP));
			g.FillRect(BoxX1, BoxY1, w, h);
			g.SetColor(Graphics.GetColorOfRGB(204, 204, 204));
			g.DrawRect(BoxX1, BoxY1, w-1, h-1);
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			g.DrawRect(BoxX1+1, BoxY1+1, w-2-1, h-2-1);
			resCom_.seb[2].DrawFrame(g, BoxX1, BoxY1,          resCom_.img, head);
			resCom_.seb[2].DrawFrame(g, BoxX2, BoxY1,          resCom_.img, head+1);
			resCom_.seb[2].DrawFrame(g, BoxX2, BoxY2, resCom_.img, head+2);
			resCom_.seb[2].DrawFrame(g, BoxX1, BoxY2, resCom_.img, head+3);
		}
		
		/// <summary>
		/// Outlines a rounded rectangle: four straight sides stop r short of each corner, and a
		/// quarter arc in a 2r square closes each corner. The radius must be at most half of w and
		/// h, or the side lengths turn negative.
		/// </summary>
		public void DrawArcRect(Graphics g, int x, int y, int w, int h, int r){
		    g.DrawLine(x    , y+r    , x    , y+h-r, 1);
		    g.DrawLine(x+w  , y+r    , x+w  , y+h-r, 1);
		    g.DrawLine(x+r  , y      , x+w-r, y    , 1);
		    g.DrawLine(x+r  , y+h    , x+w-r, y+h  , 1);
		    g.DrawArc (x    , y      , r*2, r*2, 90 , 90 , 1);
		    g.DrawArc (x    , y+h-r*2, r*2, r*2, 180, 90 , 1);
		    g.DrawArc (x+w-r*2, y      , r*2, r*2, 0  , 90 , 1);
		    g.DrawArc (x+w-r*2, y+h-r*2, r*2, r*2, 270, 90 , 1);
		}
		/// <summary>
		/// Fills a rounded rectangle from five rects (a centre block plus four edge strips r thick)
		/// and four quarter pies. The strips begin at y+r and x+r, so they do not overlap the
		/// centre block.
		/// </summary>
		public void FillArcRect(Graphics g, int x, int y, int w, int h, int r){
		    int ba = r*2;
		    g.FillRect(x    , y+r     , r   , h-ba);
		    g.FillRect(x+w-r, y+r     , r   , h-ba);
		    g.FillRect(x+r  , y       , w-ba, r   );
		    g.FillRect(x+r  , y+h-r   , w-ba, r   );
		    g.FillRect(x+r  , y+r     , w-ba, h-ba);
		    g.FillArc (x    , y       , r*2 , r*2 , 90 , 90 );
		    g.FillArc (x    , y+h-r*2 , r*2 , r*2 , 180, 90 );
		    g.FillArc (x+w-r*2, y       , r*2 , r*2 , 0  , 90 );
		    g.FillArc (x+w-r*2, y+h-r*2 , r*2 , r*2 , 270, 90 );
		}
		/// <summary>
		/// Fills one pixel inside the bounds first, then draws the outline at w-1 by h-1, so the
		/// outline is painted last and lies on the fill's edge.
		/// </summary>
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int r0, int g0, int b0, int r1, int g1, int b1){
			g.SetColor(Graphics.GetColorOfRGB(r0, g0, b0));
			FillArcRect(g, x+1, y+1, w-2, h-2, r);
			g.SetColor(Graphics.GetColorOfRGB(r1, g1, b1));
			DrawArcRect(g, x, y, w-1, h-1, r);
		}
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int color1, int color2){
			g.SetColor(color1);
			FillArcRect(g, x+1, y+1, w-2, h-2, r);
			g.SetColor(color2);
			DrawArcRect(g, x, y, w-1, h-1, r);
		}
		
		/// <summary>
		/// colors needs at least four rows of three channels: row 0 is the outer border, row 2 the
		/// top and left highlight, row 3 the bottom and right shade, and row 1 the interior. Each
		/// layer is inset one pixel further than the last.
		/// </summary>
		public void Draw3DBox(Graphics g, int offset_x, int offset_y, int width, int height, int[][] colors)
		{
			int x = offset_x;
			int y = offset_y;
			int w = width;
			int h = height;
			g.SetColor(Graphics.GetColorOfRGB(colors[0][0], colors[0][1], colors[0][2]));
			g.DrawRect(x, y, w - 1, h - 1);
			x = offset_x + 1;
			y = offset_y + 1;
			w = width - 2;
			h = height - 2;
			g.SetColor(Graphics.GetColorOfRGB(colors[2][0], colors[2][1], colors[2][2]));
			g.DrawLine(x, y, x + w - 1, y, 1);
			g.DrawLine(x, y + 1, x, y + h - 2, 1);
			g.SetColor(Graphics.GetColorOfRGB(colors[3][0], colors[3][1], colors[3][2]));
			g.DrawLine(x, y + h - 1, x + w - 1, y + h - 1, 1);
			g.DrawLine(x + w - 1, y + 1, x + w - 1, y + h - 2, 1);
			x = offset_x + 2;
			y = offset_y + 2;
			w = width - 4;
			h = height - 4;
			g.SetColor(Graphics.GetColorOfRGB(colors[1][0], colors[1][1], colors[1][2]));
			g.FillRect(x, y, w, h);
		}
		
		public bool IsTopForm(FormBase formBase){
			FormManager formManager = FormManager.GetInstance();
			return formBase == formManager.GetTopForm();
		}
		/// <summary>
		/// True only when the top form has id 5 and, read as a SubForm, its type_ equals
		/// subFormType.
		/// </summary>
		public bool IsTopForm(int subFormType){
			FormManager formManager = FormManager.GetInstance();
			FormBase formBase = formManager.GetTopForm();
			if(formBase.GetId() == 5 && ((SubForm)formBase).type_ == subFormType){
				return true;
			}
			return false;
		}
		/// <summary>
		/// Same test as IsTopForm(int), but it scans every form in the manager, so a covered sub
		/// form also counts.
		/// </summary>
		public bool IsContainsForm(int subFormType){
			FormManager formManager = FormManager.GetInstance();
			for(int i=0; i<formManager.GetFormsNum(); i++){
				FormBase formBase = formManager.GetForm(i);
				if(formBase.GetId() == 5 && ((SubForm)formBase).type_ == subFormType){
					return true;
				}
			}
			return false;
		}
		
		public float[] DrawSeb(Graphics g, float x, float y, Seb seb, Image[] imgs, int frame, int w1000, int h1000) {
			return DrawSeb(g, x, y, seb, imgs, frame, w1000, h1000, -1, -1);
		}
		
		/// <summary>
		/// Scales each sprite in a frame by w1000 and h1000 in thousandths, clamped to 0..1000, and
		/// returns the area covered. The result is the same drawSeb_tmp array on every call, so a
		/// later call overwrites what a caller still holds. With g null nothing is drawn, so the
		/// method can be used just to measure.
		/// </summary>
		public float[] DrawSeb(Graphics g, float x, float y, Seb seb, Image[] imgs, int frame, int w1000, int h1000, int maxWidth, int maxHeight) {
			drawSeb_tmp[0] = x;
			drawSeb_tmp[1] = y;
			drawSeb_tmp[2] = 0;
			drawSeb_tmp[3] = 0;
			w1000 = Clamp(w1000, 0, 1000);
			h1000 = Clamp(h1000, 0, 1000);
			// A zero scale on either axis returns x, y, 0, 0 with no drawing.
			if (w1000 <= 0 || h1000 <= 0) {
				return drawSeb_tmp;
			}
			int nDrawed = 0;
			foreach (Int32[] sprite in seb.GetSprites(frame)) {
				if (sprite[1] < 0) {
					continue;
				}
				int setW = maxWidth;
				int setH = maxHeight;
				// -1 means use the sprite's own cell size; any other value replaces it, which lets
				// DrawWindow stretch a sprite to a set width.
				if (setW == -1) {
					setW = sprite[4];
				}
				if (setH == -1) {
					setH = sprite[5];
				}
				Image img = imgs[sprite[1]];
				// After the early return the scale is always positive, so the +1 below always
				// runs. Example: setW 32 at 500 gives 31*500/1000 = 15, then 16; at 1000 it gives
				// 31 + 1 = 32, the full size.
				int addW = (setW - 1) * w1000 / 1000;
				int addH = (setH - 1) * h1000 / 1000;
				if (w1000 > 0) {
					addW++;
				}
				if (h1000 > 0) {
					addH++;
				}
				if (g != null) {
					// A target larger than the cell is stretched from a source capped by ClampMax
					// at the cell size. Otherwise the top-left addW by addH part of the cell is
					// drawn unscaled, cropping it.
					if (sprite[4] < addW || sprite[5] < addH) {
						g.DrawScaledImage(img, x + sprite[6], y + sprite[7], addW, addH, sprite[2], sprite[3], ClampMax(addW, sprite[4]), ClampMax(addH, sprite[5]));
					} else {
						g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], addW, addH);
					}
				}
				float tmpX = x + sprite[6] + addW;
				if (nDrawed > 0 && drawSeb_tmp[0] + drawSeb_tmp[2] < tmpX) {
					drawSeb_tmp[2] = tmpX - drawSeb_tmp[0];
				}
				float tmpY = y + sprite[7] + addH;
				if (nDrawed > 0 && drawSeb_tmp[1] + drawSeb_tmp[3] < tmpY) {
					drawSeb_tmp[3] = tmpY - drawSeb_tmp[1];
				}
				float sebX = x + sprite[6];
				float sebY = y + sprite[7];
				// The first sprite seeds the result with its position and scaled size. Later
				// sprites lower the position and raise the size only when theirs exceed the stored
				// values.
				if (nDrawed == 0) {
					drawSeb_tmp[0] = sebX;
					drawSeb_tmp[1] = sebY;
					drawSeb_tmp[2] = addW;
					drawSeb_tmp[3] = addH;
				} else {
					if (sebX < drawSeb_tmp[0]) {
						drawSeb_tmp[0] = sebX;
					}
					if (sebY < drawSeb_tmp[1]) {
						drawSeb_tmp[1] = sebY;
					}
					if (addW > drawSeb_tmp[2]) {
						drawSeb_tmp[2] = addW;
					}
					if (addH > drawSeb_tmp[3]) {
						drawSeb_tmp[3] = addH;
					}
				}
				nDrawed++;
			}
			return drawSeb_tmp;
		}
		
		/// <summary>
		/// Picks cell ucnt along a horizontal strip that starts at the sprite's source cell.
		/// Example: source x 0, width 16, ucnt 2 reads from x 32, provided 32 + 16 is less than the
		/// image width. Otherwise it falls back to the base cell.
		/// </summary>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt) {
			foreach (int[] sprite in seb.GetSprites(frame)) {
				Image img = imgs[sprite[1]];
				if (sprite[2] + ucnt * sprite[4] + sprite[4] < img.GetWidth()) {
					g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2] + ucnt * sprite[4], sprite[3], sprite[4], sprite[5]);
				} else {
					g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
		
		/// <summary>
		/// Single-layer form of the strip lookup above, using the sprite at frame and layer.
		/// </summary>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt) {
			int[] sprite = seb.GetSprite(frame, layer);
			Image img = imgs[sprite[1]];
			if (sprite[2] + ucnt * sprite[4] + sprite[4] < img.GetWidth()) {
				g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2] + ucnt * sprite[4], sprite[3], sprite[4], sprite[5]);
			} else {
				g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}
		
		/// <summary>
		/// Vertical counterpart of DrawSebU: it moves the source y by vcnt cell heights, with the
		/// same fallback to the base cell.
		/// </summary>
		public void DrawSebV(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt) {
			foreach (int[] sprite in seb.GetSprites(frame)) {
				Image img = imgs[sprite[1]];
				if (sprite[3] + vcnt * sprite[5] + sprite[5] < img.GetHeight()) {
					g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3] + vcnt * sprite[5], sprite[4], sprite[5]);
				} else {
					g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
		
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame) {
			foreach (int[] sprite in seb.GetSprites(frame)) {
				if (sprite[1] < 0) {
					continue;
				}
				g.DrawImage(img, x + sprite[6], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		/// <summary>
		/// Mirrors the layout horizontally about x. Example: offset 4 and width 16 place the sprite
		/// at x-20, so its right edge lands at x-4. The image pixels themselves are not flipped
		/// here.
		/// </summary>
		public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs) {
			foreach (int[] sprite in seb.GetSprites(frame)) {
				if (sprite[1] < 0) {
					continue;
				}
				Image img = imgs[sprite[1]];
				g.DrawImage(img, x - sprite[6] - sprite[4], y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}
		
		/// <summary>
		/// dir -1 means take the Human's own direction. Without a car_, the car data and PaintCar
		/// come from carData_ at characterIndex_ % 1000; for example, 1003 uses entry 3.
		/// </summary>
		public void DrawCar(Graphics g, float x, float y, Human human, int dir=-1, int flag = 0){
			if (dir==-1) {
				dir = human.GetDirect();
			}
			Group group = null;
			if (human.belong_ != -1) {
				if (groups_ != null) {
					group = groups_[human.belong_];
				}
			}
			//炎の見た目はトップスピードを見るのでrapidは独自・・
			int div = 4;
			// div is the divisor applied to frame_ for the car animation, so a higher rapid_ gives
			// a smaller div and faster animation. Example: rapid_ 7 gives div 2, and frame_ 24
			// becomes animation frame 12.
			if(human.rapid_ >= 8f){
				div = 1;
			}else if(human.rapid_ >= 6f){
				div = 2;
			}else if(human.rapid_ >= 3f){
				div = 3;
			}
			CarData carData;
			if(human.car_ != null){
				carData = human.car_.GetData();
			}else{
				carData = carData_[human.characterIndex_ % 1000];
			}
			int way = 0;
			int body = 0;
			// Outside a race with a grouped human whose carFrame_ is below 5, the car pose is
			// fixed: carFrame_ 0 to 4 map to way 5, 6, 5, 4 and 2, and body stays 0.
			if(mapRace_ == null && group != null && group.carFrame_ < 5){
			    int carFrame = group.carFrame_;
			    if(carFrame == 0){ way = 5;//前左
				}else if(carFrame == 1){ way = 6;
				}else if(carFrame == 2){ way = 5;
				}else if(carFrame == 3){ way = 4;
				}else if(carFrame == 4){ way = 2;
				}

			}else{
				// Second speed table for this branch. Example: rapid_ 9 gives div 4, so frame_ 24
				// yields body 24/8 = 3.
				div = 7;
				if(human.rapid_ >= 10f){
					div = 3;
				}else if(human.rapid_ >= 8f){
			    	div = 4;
			    }else if(human.rapid_ >= 6f){
			    	div = 5;
			    }else if(human.rapid_ >= 3f){
			    	div = 6;
			    }
			    body = human.frame_/(div*2);
			    way = (int)human.GetH();
				// A non-zero way from GetH drops the body frame back to 0.
				if(way > 0){
					body = 0;
				}
				// Car id 60 uses div 1 only after body has been computed from the larger divisor.
				if(carData.id_ == 60){
					div = 1;
				}
			}
			// paintChara stays at its defaults when the Human has no driver_.
			PaintChara paintChara = PaintChara.New();
			if(human.driver_ != null){
				paintChara.Chara = human.driver_;
				paintChara.HeadDir = human.headDir_;
				paintChara.Flag = flag;
			}
			PaintCar paintCar;
			if(human.car_ != null){
				paintCar = new PaintCar(human.car_, dir, human.frame_/div, body, way);
			}else{
				paintCar = new PaintCar(carData_[human.characterIndex_ % 1000], dir, human.color_, -1, false, 0, human.frame_/div, body, way);
			}
			if(human.lamp_){
				paintCar.Lamp = true;
			}
			if(human.brakeLamp_){
				paintCar.BrakeLamp = true;
			}
			paintCar.Kers = human.kersFrame_;
			// The velocity is the movement since the position stored at the last paint.
			paintCar.OldVX = human.x_ - human.oldPaintX_;
			paintCar.OldVY = human.y_ - human.oldPaintY_;
			if(human.startFrames_ > 0){
				paintCar.EffectFrame = human.startFrames_ - 1;
			}
			if(human.IsTransform()){
				paintCar.Transform = true;
			}
			paintCar.Shots = human.shots_;
			// Car id 60 gets the full value with the form loop counter as its frame. Other cars
			// pass 0, the full value, 20 and downForce_ to Graph.Easing, and use startFrames_ as
			// the frame.
			if(human.downForce_ > 0){
				if(carData.id_ == 60){
					paintCar.DownForce = EVENT_FIRST_RACE_CHAMP;
				    paintCar.DownForceFrame = FormManager.GetInstance().loopCounter_;
				}else{
					paintCar.DownForce = Graph.Easing(0, EVENT_FIRST_RACE_CHAMP, 20, human.downForce_);
				    paintCar.DownForceFrame = human.startFrames_;
				}
			}
			DrawCar(g, x, y, paintCar, paintChara, 0);
		}

		/// <summary>
		/// Flag bits checked with BitUtil.Check: 2 mirrors the whole character, 16 skips the aura,
		/// 8 ignores the chosen aura override, and 32 suppresses caps. A global flip set for flag 2
		/// is cleared again at the end.
		/// </summary>
		public void DrawChara(Graphics g, float x, float y, int sebId, int frame, data.Character chara, int flag = 0, int headDir = -1) {
			if (BitUtil.Check(flag, 2)) {
				g.SetFlipMode(1);
			}
			
			bool isLocalMatrix = g.CheckLocalMatrix();
			// A character with talk_ set is drawn by DrawResident, except for seb ids 5 and 2. Id
			// 1 becomes 0 and every other id becomes 1.
			if (chara.talk_ != -1 && sebId != 5 && sebId != 2) {
				if (sebId == 1) {
					sebId = 0;
				} else {
					sebId = 1;
				}
				DrawResident(g, x, y, sebId, frame, chara);
			} else {
				int color = chara.GetColor();
				
				data.Character c = chara;
				// Remaps seb ids 0, 1, 3 and 4 to 16, 8, 10 and 11. The tests run in sequence, but
				// no new id matches a later test, so each id is remapped at most once.
				if(c.Check(8L)){
					if(sebId == 0){
						sebId = 16;
					}
					if(sebId == 1){
						sebId = 8;
					}
					if(sebId == 3){
						sebId = 10;
					}
					if(sebId == 4){
						sebId = 11;
					}
				}
				//女クロール対応
				if(sebId == 42 && c.gender_ == 1){
					sebId = 43;
				}
				int[][] drawParams = resBody_.seb[sebId].GetSprites(frame);
				if(!BitUtil.Check(flag, 16)){
					//オーラ
					int auraLevel = c.auraLevel_;
					if(!BitUtil.Check(flag, 8) && c.useAuraType_ != -1){
						auraLevel = c.useAuraLevel_;
					}
					// The aura frame alternates every two loop counts between auraLevel*2 and
					// auraLevel*2 + 1. Example: level 1 shows frame 2 at counter 5 and frame 3 at
					// counter 6. Seb ids 2 and 5 add 10 to that frame.
					if(auraLevel != -1){
						if (sebId != 0 && sebId != 25 && sebId != 22) {
							FormManager formManager = FormManager.GetInstance();
							int addX = 0;
							int addY = 0;
							if (sebId == 2 || sebId == 5) {
								addX = 15;
								addY = 22;
								if (frame == 4 || frame == 5 || frame == 6) {
									addX++;
								}
								if (frame == 7) {
									addY--;
								}
								// The aura is anchored to the first sprite with part id 1 or
								// lower, the head, at offset 15, 22, with one-pixel tweaks for
								// frames 4 to 7.
								for (int i = 0; i < drawParams.Length; i++) {
									if (drawParams[i][1] > 1) {//顔より上にオーラを描く
										continue;
									}
									resCom_.DrawSeb(g, x + drawParams[i][6] + addX, y + drawParams[i][7] + addY, 61, 
											10 + auraLevel * 2 + (formManager.loopCounter_ / 2) % 2);
									break;
								}
							} else {
								if (sebId == 19) {
									addX = 7;
								}
								resCom_.DrawSeb(g, x + addX, y + addY, 61, 
										auraLevel * 2 + (formManager.loopCounter_ / 2) % 2);
							}
						}
					}
				}
				// Parts are drawn in sprite order. Ids 1 and below are the head, ids 10 and above
				// are the body, and any other id is read directly from resBody_.
				for (int i = 0; i < drawParams.Length; i++) {
					int[] drawParam = drawParams[i];
					int grpW = drawParam[2];
					int grpH = drawParam[3];
					int addX = drawParam[6];
					int addY = drawParam[7];
					int partId = drawParam[1];
					if (partId < 0) {
						continue;
					}
					bool isBody = partId >= 10;
					bool isHead = partId <= 1;
					Image img = null;
					if (isHead) {
						partId = chara.head_;
						//一時的に色違いで８枚にしておく
						partId = 0 + partId;
						img = resHead_.img[partId];
						// When BODY_PARAMS gives a base seb id, the head source comes from part 0
						// of seb base plus headDir. Otherwise a cell smaller than 128 pixels moves
						// its source x to headDir*32; for example, headDir 2 reads from x 64.
						if (headDir != -1) {
							int originalSebId = BODY_PARAMS[sebId][2];
							if (originalSebId != -1) {
								int[][] headParams = resBody_.seb[originalSebId + headDir].GetSprites(frame);
								for (int j = 0; j < headParams.Length; j++) {
									if (headParams[j][1] == 0) {
										drawParam = headParams[j];
										grpW = drawParam[2];
										grpH = drawParam[3];
										break;
									}
								}
							} else {
								if(grpW < 128 && grpH < 128){
									grpW = headDir*32;
								}
							}
						}
						//顔の高さをイベントから参照
						if(BODY_PARAMS[sebId][5] == 1){
							addY -= c.headHeight_;
						}
						//女クロール
						if(sebId == 42 && c.gender_ == 1){
							addY -= 2;
						}
					} else if (isBody && BODY_PARAMS[sebId][0] == 0) {
						partId = c.body_[0];
						int useBodyIdx = BODY_PARAMS[sebId][4];
						if (useBodyIdx != -1) {
							partId = c.body_[useBodyIdx];
						}
						if(partId < 100){
							partId = 10 + partId;
							img = resBody_.img[partId];
						}else if (partId == 200) {
							partId %= 100;
							img = imgBody_[partId][color][c.gender_];
						}else{
							img = resBody_.img[partId];
						}
					} else {
						img = resBody_.img[partId];
					}
					int capImg = -1;
					// Check(64L) is tested second, so cap image 10 overrides the colour cap when
					// both apply. A capHeight_ of -100 disables the cap.
					if(!BitUtil.Check(flag, 32)){
						if (isHead && c.Check(8L) && chara.capHeight_ != -100) {//未装着
							capImg = color;
						}
						if (isHead && c.Check(64L) && chara.capHeight_ != -100) {//フチ無し
							capImg = 10;
						}
					}
					// With a local matrix, the part offset moves into a pushed translation and is
					// zeroed. The matching pop after each part keeps the matrix stack balanced.
					if(isLocalMatrix){ //ローカルマトリックスをセットしている時
		    			g.PushMatrix(Matrix.TranslateTemporary(addX, addY));
		    			addX = addY = 0;
					}
					if(BitUtil.Check(flag, 2)){//左右反転
						// Mirrored placement measures from x leftwards by offset plus width. The
						// per-sprite flip flags are not applied in this branch.
						float area_x = x - addX - drawParam[4];
						float area_y = y + addY - chara.capHeight_;
						if(capImg != -1 && c.capCut_){
							// When cap cutting is on, the part is clipped to a 21-pixel band that
							// starts 11 pixels below the cap top. The cap is then drawn unclipped,
							// raised by capHeight_.
							g.SetImageClip(area_x, area_y + 11, drawParam[4], 21);
						}
						g.DrawImage(img, x - addX - drawParam[4], y + addY, grpW, grpH, drawParam[4], drawParam[5]);
						if(capImg != -1 && c.capCut_){
							g.ClearImageClip();
						}
						if (capImg != -1) {
							g.DrawImage(resCaps_.img[capImg], x - addX - drawParam[4], y + addY - chara.capHeight_, grpW, grpH, drawParam[4], drawParam[5]);
						}
					}else{
						// Flag 8 adds 1 and flag 9 adds 2, so 3 means both flips. The flip mode is
						// reset to 0 after the part so it does not carry into the next one.
						int flip = drawParam[8] * 1 + drawParam[9] * 2;
						if(flip != 0){
							g.SetFlipMode(flip);
						}
						float area_x = (float)(x + addX);
						float area_y = (float)(y + addY - chara.capHeight_);
						if(capImg != -1 && c.capCut_){
							g.SetImageClip(area_x, area_y + 11, drawParam[4], 21);
						}
						g.DrawImage(img, x + addX, y + addY, grpW, grpH, drawParam[4], drawParam[5]);
						if(capImg != -1 && c.capCut_){
							g.ClearImageClip();
						}
						if (capImg != -1) {
							g.DrawImage(resCaps_.img[capImg], x + addX, y + addY - chara.capHeight_, grpW, grpH, drawParam[4], drawParam[5]);
						}
						if(flip != 0){
								g.SetFlipMode(0);
						}
					}
					if(isLocalMatrix){ //ローカルマトリックスをリセット
						g.PopMatrix();
					}
				}
			}
			if (BitUtil.Check(flag, 2)) {
				g.SetFlipMode(0);
			}
		}
		
		/// <summary>
		/// Draws a car without a driver by passing a default PaintChara to the full overload.
		/// </summary>
		public void DrawCar(Graphics g, float x, float y, PaintCar car, int beginLayer = 0, int layerLength = -1) {
			DrawCar(g, x, y, car, default(PaintChara), beginLayer, layerLength);
		}
	}
}
