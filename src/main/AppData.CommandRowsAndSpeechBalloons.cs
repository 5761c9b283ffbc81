/*
 * Provides AppData's drawing and bookkeeping helpers. It draws highlighted command and selection
 * rows with an animated cursor sprite, and speech balloons tiled from sprite set 31 that bob,
 * pulse and rank by priority. It also tests night hours and point-in-polygon, adds to report
 * records, finds humans by id, splits a span into columns and appends to depth-sort lists.
 * DrawCommand, DrawSelect, DrawFukidashiWindow and GetEvenlyDivisionArea return shared scratch
 * arrays that the next call overwrites, so callers must read or copy the values first. The z-sort
 * lists are reset with ClearZSortObjects, filled through InsertGameObject and then drawn with
 * DrawZSortObjects.
 */
using System;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.graphics;
using java.util;
using java.lang;
using game;
//------------------------------------------------------------------------------
namespace main
{
public partial class AppData : SaveRecorder
{
    /// <summary>
    /// Measures the string, anchors it and, when active on the top form, fills a box padded by
    /// margin on each side. It returns that box as x, y, w, h: with w=40, h=12, margin=4 and an
    /// anchored origin of (10,20), the result is (6,19,48,14).
    /// </summary>
    public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor)
    {
        Font font = g.GetFont();
        int w = font.StringWidth(str);
        int h = font.GetHeight();
        int[] xy = Graphics.GetAnchorPosition(x, y, w, h, anchor);
        int col = g.GetColor();
        if(active && IsTopForm(form))
        {
            g.SetColor(COLOR_COMMAND_BG);
            g.FillRect(xy[0] - margin, xy[1] - 1, w + margin * 2, h + 2);
            // Text already drawn in grey 128,128,128 keeps that colour even when highlighted; any
            // other colour switches to selectTextColor.
            if(col != Graphics.GetColorOfRGB(128, 128, 128)) col = selectTextColor;
        }
        g.SetColor(col);
        g.DrawString(str, xy[0], xy[1]);
        if(cursor && IsTopForm(form))
        {
            // The cursor sits 7 px right of the padded box, and frame modulo the sprite's frame
            // count loops its animation.
            resCom_.DrawSeb(g, xy[0] + w + margin + 7, xy[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
        }

        // The returned array is the shared drawCommand_tmp buffer.
        drawCommand_tmp[0] = xy[0] - margin;
        drawCommand_tmp[1] = xy[1] - 1;
        drawCommand_tmp[2] = w + margin * 2;
        drawCommand_tmp[3] = h + 2;
        return drawCommand_tmp;
    }
    /// <summary>
    /// The box width is given by the caller. Anchor bits move the text inside it: 2 centres
    /// horizontally, 4 right-aligns, 32 centres vertically and 64 bottom-aligns. With x=50, w=60
    /// and anchor 2, the text is drawn at tx=80. Unlike the other overload, the highlight does not
    /// check IsTopForm.
    /// </summary>
    public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame)
    {
        Font font = g.GetFont();
        int h = font.GetHeight();
        int tx = x;
        int ty = y;
        if((anchor & 2) != 0) tx += w / 2;
        else if((anchor & 4) != 0) tx += w;
        if((anchor & 32) != 0) ty += h / 2;
        else if((anchor & 64) != 0) ty += h;
        int col = g.GetColor();
        if(active)
        {
            g.SetColor(COLOR_COMMAND_BG);
            g.FillRect(x, y - 1, w, h + 2);
            if(col != Graphics.GetColorOfRGB(128, 128, 128)) col = COLOR_COMMAND_TEXT;
        }
        g.SetColor(col);
        g.DrawString(str, tx, ty, anchor);
        if(cursor && IsTopForm(form))
        {
            int px = x + w + 7;
			int type = 0;
			// A cursor that would land left of 120 px moves to the box's left side and uses sprite
			// type 1. With x=20 and w=60, px=87 becomes 13.
			if(px < 120)
			{
                px = x - 7;
				type = 1;
            }
            resCom_.DrawSeb(g, px, y + 6, type, frame % resCom_.seb[type].GetMaxFrame());
        }

        drawCommand_tmp[0] = x;
        drawCommand_tmp[1] = ty - 1;
        drawCommand_tmp[2] = w;
        drawCommand_tmp[3] = h + 2;
        return drawCommand_tmp;
    }

    /// <summary>
    /// Uses COLOR_SELECT_TEXT as the highlighted text colour.
    /// </summary>
    public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame)
    {
        return DrawSelect(g, str, x, y, anchor, active, margin, cursor, form, frame, COLOR_SELECT_TEXT);
    }
    /// <summary>
    /// Matches the anchored DrawCommand, but uses the select colours and writes its result into the
    /// shared drawSelect_tmp buffer.
    /// </summary>
    public int[] DrawSelect(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int frame, int selectTextColor)
    {
        Font font = g.GetFont();
        int w = font.StringWidth(str);
        int h = font.GetHeight();
        int[] xy = Graphics.GetAnchorPosition(x, y, w, h, anchor);
        int col = g.GetColor();
        if(active && IsTopForm(form))
        {
            g.SetColor(COLOR_SELECT_BG);
            g.FillRect(xy[0] - margin, xy[1] - 1, w + margin * 2, h + 2);
            if(col != Graphics.GetColorOfRGB(128, 128, 128)) col = selectTextColor;
        }
        g.SetColor(col);
        g.DrawString(str, xy[0], xy[1]);
        if(cursor && IsTopForm(form))
        {
            resCom_.DrawSeb(g, xy[0] + w + margin + 7, xy[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
        }

        drawSelect_tmp[0] = xy[0] - margin;
        drawSelect_tmp[1] = xy[1] - 1;
        drawSelect_tmp[2] = w + margin * 2;
        drawSelect_tmp[3] = h + 2;
        return drawSelect_tmp;
    }
    /// <summary>
    /// Text is drawn with DrawText across the full width w, and the cursor always goes on the
    /// right.
    /// </summary>
    public int[] DrawSelect(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int frame)
    {
        Font font = g.GetFont();
        int h = font.GetHeight();
        int tx = x;
        int ty = y;
        if((anchor & 2) != 0) tx += w / 2;
        else if((anchor & 4) != 0) tx += w;
        if((anchor & 32) != 0) ty += h / 2;
        else if((anchor & 64) != 0) ty += h;
        int col = g.GetColor();
        if(active)
        {
            g.SetColor(COLOR_SELECT_BG);
            g.FillRect(x, y - 1, w, h + 2);
            if(col != Graphics.GetColorOfRGB(128, 128, 128)) col = COLOR_SELECT_TEXT;
        }
        g.SetColor(col);
        g.DrawText(str, x, y, w, anchor);
        if(cursor && IsTopForm(form))
        {
            resCom_.DrawSeb(g, x + w + 7, y + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
        }

        drawSelect_tmp[0] = x;
        drawSelect_tmp[1] = ty - 1;
        drawSelect_tmp[2] = w;
        drawSelect_tmp[3] = h + 2;
        return drawSelect_tmp;
    }


    /// <summary>
    /// Adds the same amount to cell [type][index] of every report record, so with three records
    /// each one grows by add.
    /// </summary>
    public void AddReport(int type, int index, long add)
    {
        for(int i = 0; i < recordReports_.Length; i++)
        {
            recordReports_[i][type][index] += add;
        }
    }
    
    //--------------------------------
    // Statics
    //--------------------------------
    public static void Gc()
    {
        JSystem.Gc();
    }

    /// <summary>
    /// Sorts ascending in place. Each pass bubbles the smallest remaining value down to position i:
    /// [3,1,2] becomes [1,3,2] and then [1,2,3].
    /// </summary>
    public static void Sort(int[] list)
    {
        for(int i = 0; i < list.Length - 1; i++)
        {
            for(int j = list.Length - 1; j > i; j--)
            {
                if(list[j - 1] > list[j])
                {
                    int tmp = list[j];
                    list[j] = list[j - 1];
                    list[j - 1] = tmp;
                }
            }
        }
    }
    public bool CheckNightTime()
    {
        // save_.ints[3] is the current game time.
        return CheckNightTime(save_.ints[3]);
    }
    public bool CheckNightTime(int time)
    {
        // Hours 0 to 4 and 21 upward count as night, so 22*TIME_HOUR gives true and 5*TIME_HOUR
        // gives false.
        int hour = time / TIME_HOUR;
        return hour < 5 || 21 <= hour;
    }
    /// <summary>
    /// Counts signed crossings of the point's horizontal line by each edge at or to its right: +1
    /// when the edge goes one way and -1 the other. A nonzero total means inside. The modulo index
    /// closes the polygon back to vertex 0, which must exist.
    /// </summary>
    internal bool CheckPointInPolygon(int x, int y, int[][] aPoint)
    {
        int nCross = 0;
        int[] pTemp = aPoint[0];
        bool bx1 = x <= pTemp[0];
        bool by1 = y <= pTemp[1];
        for(int i = 1; i < aPoint.Length + 1; i++)
        {
            int[] pTemp2 = aPoint[i % aPoint.Length];
            bool bx2 = x <= pTemp2[0];
            bool by2 = y <= pTemp2[1];

            // Only edges whose ends lie on different sides of y can cross. If both ends are on the
            // same side of x, the crossing is counted only when both are at or right of the point.
            // Otherwise the intersection x is interpolated with integer division.
            if(by1 != by2)
            {
                if(bx1 == bx2)
				{
                    if(bx1)
                    {
                        nCross += by1 ? -1 : 1;
                    }
                }
				else if(x <= pTemp[0] + (pTemp2[0] - pTemp[0]) * (y - pTemp[1]) / (pTemp2[1] - pTemp[1]))
                {
                    nCross += by1 ? -1 : 1;
                }
            }

            // The current end becomes the next edge's start, so each vertex is classified once.
            pTemp = pTemp2;
            bx1 = bx2;
            by1 = by2;
        }
        return 0 != nCross;
    }
	/// <summary>
	/// Draws the tail by default.
	/// </summary>
	public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width)
	{
		return DrawFukidashiWindow(g, x, y, width, true);
	}
	public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail)
	{
		// vw of 0 turns off viewport clamping.
		return DrawFukidashiWindow(g, x, y, width, tail, 0f, 0);
	}
	public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail, float vx, int vw)
	{
        // Puts the tail under the balloon's own x.
        return DrawFukidashiWindow(g, x, y, width, tail, vx, vw, x);
    }
	/// <summary>
	/// With a local matrix active, the origin is translated to (x,y) and drawing uses 0,0.
	/// </summary>
	public int[] DrawFukidashiWindow(Graphics g, float x, float y, int width, bool tail, float vx, int vw, float fukiX)
	{
        if(g.CheckLocalMatrix())
        {
            g.PushMatrix(Matrix.Translate(x, y));
            x = y = 0;
        }
        int w = width;
		// Makes the width even and adds 4, so 51 becomes 56 and 50 becomes 54.
		w += (w % 2) + 4;

		// Keeps the balloon inside the viewport inset by 6 px on each side. With vx=0, vw=240,
		// w=56 and x=20, x becomes 34 so that the left edge sits at 6.
		if(vw != 0)
        {
			vx += 6f;
            vw -= 12;
            if(x - w / 2 < vx)
            {
                x = vx + w / 2;
            }
            if(x + w / 2 > vx + vw)
            {
                x = vx + vw - w / 2;
            }
        }

		// The shared result is the text area: 15 px above y, 12 tall, w wide.
		int[] xywh = drawFukidashiWindow_result;
        xywh[0] = (int)(x - w / 2);
        xywh[1] = (int)(y - 15);
        xywh[2] = w;
        xywh[3] = 12;

		// Frames 0 and 1 of set 31 are the left and right caps, and frame 2 is tiled between them.
		resCom_.DrawSeb(g, x - w / 2, y, 31, 0);
		resCom_.DrawSeb(g, x + w / 2, y, 31, 1);
        int[] spr = resCom_.seb[31].GetSprite(2, 0);

        int margin = 0;
        while(margin < w)
        {
            int sw = spr[4];
            // The last tile is cropped to fill the remaining width exactly: w=56 with 20 px tiles
            // draws 20, 20 and 16.
            if(margin + sw > w)
            {
                sw = w - margin;
            }
            g.DrawImage(resCom_.img[spr[1]], (x - w / 2) + margin + spr[6], y + spr[7], spr[2], spr[3], sw, spr[5]);
            margin += sw;
        }

		if(tail)
		{
            resCom_.DrawSeb(g, fukiX, y, 31, 3);
		}
        if(g.CheckLocalMatrix())
        {
            g.PopMatrix();
        }
        return xywh;
	}

	/// <summary>
	/// Draws the text twice, first in a pale colour 1 px lower as a shadow, then in the warn or
	/// normal colour on top. Both are centred (anchor 2) on x+width/2.
	/// </summary>
	public void DrawFukidashiWindow2(Graphics g, int x, int y, int width, bool tail, int fukiX, string str, bool warn)
	{
        DrawFukidashiWindow2(g, x, y, width, tail, fukiX);

		g.SetColor(Graphics.GetColorOfRGB(208, 214, 192));
		
        g.DrawString(str, x + width/2, y - 15 + 1, 2);

        if(warn) g.SetColor(Graphics.GetColorOfRGB(CHIP_DESIGN_OFFICE, 55, 75));
        else     g.SetColor(Graphics.GetColorOfRGB(55, 164, 75));
        g.DrawString(str, x + width/2, y - 15    , 2);
	}
	/// <summary>
	/// Here x is the left edge, and there is no width rounding, clamping or matrix push.
	/// </summary>
	public void DrawFukidashiWindow2(Graphics g, int x, int y, int width, bool tail, int fukiX)
	{
        int w = width;

		resCom_.DrawSeb(g, x, y, 31, 0);
		resCom_.DrawSeb(g, x + w, y, 31, 1);
        int[] spr = resCom_.seb[31].GetSprite(2, 0);

        int margin = 0;
        while(margin < w)
        {
            int sw = spr[4];
            if(margin + sw > w)
            {
                sw = w - margin;
            }
            g.DrawImage(resCom_.img[spr[1]], x + margin + spr[6], y + spr[7], spr[2], spr[3], sw, spr[5]);
            margin += sw;
        }

		if(tail)
		{
            resCom_.DrawSeb(g, fukiX, y, 31, 3);
		}
	}

	/// <summary>
	/// Ids past FUKIDASHITEXT keep y. Type 1 alternates 0 and 1 px every 4 ticks only for the first
	/// 16 ticks, so times 4 to 7 give y-1. Type 4 keeps alternating. Types 2 and 3 subtract or add
	/// the same Graph.Easing value.
	/// </summary>
	public int GetFukidashiY(int y, int fukidashiId, int time)
	{
		if(fukidashiId >= FUKIDASHITEXT.Length)
		{
			return y;
		}
		int type = FUKIDASHIPARAM[fukidashiId][0];
        int ty = y;
		if(type == 1)
		{
			if(time < 16)
			{
                ty = y - time / 4 % 2;
			}
		}
		else if(type == 2)
		{
			ty = y - Graph.Easing(0, 3, 3, time, 0);
		}
        else if(type == 3)
		{
			ty = y + Graph.Easing(0, 3, 3, time, 0);
		}
        else if(type == 4)
        {
            ty = y - time / 4 % 2;
        }
        return ty;
	}

	public void DrawFukidashi(Graphics g, int x, int y, int fukidashiId, int time, float scale = 1)
	{
		// This return comes before BeginLocalCoordination, so an early exit leaves no coordinate
		// state to end.
		if(fukidashiId >= FUKIDASHITEXT.Length)
		{
			return;
		}
        g.BeginLocalCoordination(ref x, ref y);
		
        int type = FUKIDASHIPARAM[fukidashiId][0];
        int ty = GetFukidashiY(y, fukidashiId, time);

        // Id 32 draws an empty balloon whose space is 0.8 of set 56's bounding width, and the
        // callback draws set 56 scaled by 0.8 into it.
        if(fukidashiId == 32)
        {
            int[] hatubaiBoundingRect = resCom_.seb[56].GetBoundingRect();
            float hatubaiWidth = hatubaiBoundingRect[2] * 0.8f;
            Balloon b = new Balloon(string.Empty, -15972869);
            b.SetSpace((int)hatubaiWidth, 0, 0, 0, new Balloon.BalloonRender(
                (Graphics bg, float by, RectangleF bleft_, RectangleF bright_) =>
                {
                    bg.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
                    resCom_.DrawSeb(bg, bleft_.left + bleft_.Width() / 2, by+1, 56);
                    bg.PopMatrix();
                }
            ));
            b.Draw(g, x, ty);
		}
        else
        {
            string text = FUKIDASHITEXT[fukidashiId];
            // Ids with null text are plain sprites from set 30, using the id as the frame.
            if(null == text)
            {
                if (39 == fukidashiId)
                {
                    // Id 39 pulses alpha from 0 to 128 on a 20-frame loop driven by the app's
                    // total frame count.
                    int alpha = Util.Easing2(0, 128, 20, IApplication.GetCurrentApp().GetTotalFrames() % 20, 0);
                    g.PushBlendMode(1,  EVENT_FIRST_RACE_CHAMP,  EVENT_FIRST_RACE_CHAMP,  EVENT_FIRST_RACE_CHAMP, alpha);
                    resCom_.DrawSeb(g, x, ty, 30, fukidashiId);
                    g.PopBlendMode();
                }
                else
                {
                    resCom_.DrawSeb(g, x, ty, 30, fukidashiId);
                }
            }
		    else
            {
                Balloon w = new Balloon(text, -15972869);
				w.Scale = scale;
    	        // A second parameter of 1 selects the alternate text colour.
    	        if(1 == FUKIDASHIPARAM[fukidashiId][1])
        	    {
            	    w.TextColor = -51144;
        	    }
                // Ids 33 and 34 reserve space for frame 0 or 1 of set 51.
                if ( fukidashiId == 33 )
                {
			w.SetSpace(null, 0, resCom_.seb[51], 0, 0, 0, null);
                }
                else if ( fukidashiId == 34 )
                {
			w.SetSpace(null, 0, resCom_.seb[51], 1, 0, 0, null);
                }
	            w.Draw(g, x, ty);
            }
        }
        // Pairs with BeginLocalCoordination on every path past the id check.
        g.EndLocalCoordination();
	}
	/// <summary>
	/// Ties go to src, so an equal-priority balloon may replace the current one. Because -1 ranks
	/// lowest, any balloon replaces none.
	/// </summary>
	public bool CheckFukidashiPriority(int src, int dest)
	{
		return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
	}
	public int GetFukidashiPriority(int fukidashi)
	{
        // -1 means no balloon. Listed ids rank 100 or 1, and everything else ranks 0.
        if(-1 == fukidashi) { return -1; }

		if(fukidashi == 6)
		{
			return 100;
		}
		else if(fukidashi == 14)
		{
			return 100;
		}
		else if(fukidashi == 15)
		{
			return 100;
		}
		else if(fukidashi == 16)
		{
			return 100;
		}
		else if(fukidashi == 17)
		{
			return 100;
		}
		else if(fukidashi == 18)
		{
			return 100;
		}
		else if(fukidashi == 19)
		{
			return 100;
		}
		else if(fukidashi == 36)
		{
			return 100;
		}
		else if(fukidashi == 37)
		{
			return 100;
		}
		else if(fukidashi == 38)
		{
			return 100;
		}
		else if(fukidashi == 23)
		{
            return 1;
		}
		else if(fukidashi == 46)
		{
			return 1;
		}
		else if(fukidashi == 33 || fukidashi == 34)
		{
            return 1;
		}
		else if(fukidashi == 57 || fukidashi == 58)
		{
            return 1;
		}
		return 0;
	}
    public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max, bool center = true)
	{
        // A single centred slot takes the middle half: left=0 and right=200 give [50,150,100].
        if(max == 1 && center)
        {
			int width = (right - left);
			int center_ = left + width / 2;
			getEvenlyDivisionArea_tmp_[0] = center_ - width / 4;
			getEvenlyDivisionArea_tmp_[1] = center_ + width / 4;
			getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
            return getEvenlyDivisionArea_tmp_;
        }
        // Padding is removed and the rest is split evenly. With 0..200, padding 10 and max 3, each
        // slot is 60 wide and index 2 gives [140,200,170]. Element [2] is always the slot centre,
        // and the array is shared.
        int width_ = (right - left - padding * (max - 1)) / max;
        getEvenlyDivisionArea_tmp_[0] = left + index * (width_ + padding);
        getEvenlyDivisionArea_tmp_[1] = left + index * (width_ + padding) + width_;
        getEvenlyDivisionArea_tmp_[2] = getEvenlyDivisionArea_tmp_[0] + (getEvenlyDivisionArea_tmp_[1] - getEvenlyDivisionArea_tmp_[0]) / 2;
        return getEvenlyDivisionArea_tmp_;
    }
	//-------------------------------------------------------------------------
    public game.Human SearchHumanId(int id)
    {
        // A linear scan that returns the first human with a matching id_, or null.
        for(int i = 0; i < allHumans_.Size(); i++)
        {
            game.Human f = (game.Human)allHumans_.ElementAt(i);
            if(f.id_ == id)
            {
                return f;
            }
        }
        return null;
    }
    /// <summary>
    /// Sorts descending, the reverse of Sort.
    /// </summary>
    public void BubbleSort(int[] list)
    {
        for(int i = 0; i < list.Length - 1; i++)
        {
            for(int j = list.Length - 1; j > i; j--)
            {
                if(list[j - 1] < list[j])
                {
                    int tmp = list[j];
                    list[j] = list[j - 1];
                    list[j - 1] = tmp;
                }
            }
        }
    }
    //-------------------------------------------------------------------------
    public void ClearZSortObjects()
	{
		// Only the counts for both lists are reset; the row arrays stay allocated for reuse.
		for(int i = 0; i < 2; i++)
		{
			gameObjectSize_[i] = 0;
			gameObjectColorSize_[i] = 0;
		}
	}
	public int[] InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag = 0, int layer = -1, int alpha = -1, int[] vertexColos = null)
	{
		int[][] list = gameObjects_[zlist];
		int size = gameObjectSize_[zlist];
		// A full list grows by 100 preallocated 12-int rows. Existing rows are kept by reference.
		if(list.Length <= size)
		{
			int[][] tmp = new int[list.Length + 100][];
			for(int i = 0; i < list.Length; i++)
			{
				tmp[i] = list[i];
			}
			for(int i = list.Length; i < tmp.Length; i++)
			{
				tmp[i] = new int[12];
			}

			list = tmp;
			gameObjects_[zlist] = tmp;
		}

		// Rows are reused, so every field is overwritten; slots 10 and 11 start at -1.
		int[] d = list[size];
        d[0] = type;
        d[1] = id;
        d[2] = depth;
        d[3] = seb;
        d[4] = frame;
        d[5] = x;
        d[6] = y;
		d[7] = flag;
		d[8] = layer;
		d[9] = alpha;
		d[10] = -1;
		d[11] = -1;

		// Vertex colours go into a separate pool with its own counter. Copying uses the pooled
		// length of 4, so vertexColos needs at least 4 entries.
		if(vertexColos != null)
		{
			if(gameObjectColorSize_[zlist] >= gameObjectColors_[zlist].Count)
			{
				gameObjectColors_[zlist].Add(new int[4]);
			}
			int[] vertexColor_ = gameObjectColors_[zlist][gameObjectColorSize_[zlist]];
			Array.Copy(vertexColos, vertexColor_, vertexColor_.Length);
			gameObjectColorSize_[zlist]++;
		}

		gameObjectSize_[zlist]++;
		// Returns the live row, so a caller's later edits show up when the list is drawn.
		return d;
	}
	public void DrawZSortObjects(Graphics g, int zlist)
	{
        // Passes -1 as the third argument.
        DrawZSortObjects(g, zlist, -1);
	}
}
}
